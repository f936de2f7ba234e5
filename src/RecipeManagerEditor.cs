using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Edits one recipe manager object in tabs. It caches one meta object, which is either a read
	/// copy or a copy to modify.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_obj_recipe_manager.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/core_recipemanager_editor_home.htm")]
	[AssociatedOnlineHelpTopic("core.RecipeManager.Editor.chm::/home.htm")]
	[TypeGuid("{B34B3CC6-C895-42e6-BDFA-129CBF00E9A8}")]
	public class RecipeManagerEditor : UserControl, IEditor, IEditorView
	{
		/// <summary>
		/// Null, a read copy or a copy to modify. A successful Save and a Reload both set it back
		/// to null.
		/// </summary>
		private IMetaObject _metaObject;
		private int _nProjectHandle;
		private Guid _objectGuid;
		/// <summary>
		/// True while Save runs. Any Reload arriving in that time is ignored.
		/// </summary>
		private bool _bDuringSave;
		/// <summary>
		/// Last committed RecipesInPlc value. Save compares against it to decide whether to add or
		/// remove the code model entries.
		/// </summary>
		private bool _oldRecipesInPlc;		// recipes in PLC, imported from DeviceOptions in Reload(), needed for Save()

		#region DesignerFields
		private TabControl _tabControl;
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// Class RecipeManagerEditor<br></br>
		/// implements the RecipeManager editor (main view) in ElreVia<br></br>
		/// IEditor<br></br>
		/// IEditorView
		/// </summary>
		public RecipeManagerEditor()
		{
			InitializeComponent();
			// Tabs appear in call order, so the storage tab comes first.
			AddTab(new RecipeManagerStorageEditor(this));
			AddTab(new RecipeManagerGeneralEditor(this));
		}

		/// <summary>
		/// Adds a tab for the specified RecipeManagerEditorBase object.
		/// </summary>
		/// <param name="page"></param>
		private void AddTab(IRecipeManagerEditorPage page)
		{
			Debug.Assert(page != null);

			TabPage newPage = new TabPage();
			newPage.Text = page.PageName;
			newPage.Controls.Add(page.Control);
			// The page is kept in the tab's Tag, so Reload and tab switching can find it.
			newPage.Tag = page;
			page.Control.Dock = DockStyle.Fill;

			_tabControl.TabPages.Add(newPage);
		}

		#region IEditor Members
		/// <summary>
		/// <see cref="IEditor.ProjectHandle"/>
		/// </summary>
		public int ProjectHandle
		{
			get
			{
				return this._nProjectHandle;
			}
		}

		/// <summary>
		/// <see cref="IEditor.ObjectGuid"/>
		/// </summary>
		public Guid ObjectGuid
		{
			get
			{
				return this._objectGuid;
			}
		}

		/// <summary>
		/// <see cref="IEditor.SetObject"/>
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <param name="objectGuid"></param>
		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			// Dropping the cache makes the next read fetch the object for the new handle and guid.
			this._metaObject = null;
			this._nProjectHandle = nProjectHandle;
			this._objectGuid = objectGuid;
		}

		/// <summary>
		/// <see cref="IEditor.Reload"/>
		/// </summary>
		public void Reload()
		{
			if (this._bDuringSave)
			{
				return;
			}
			// A cached read copy is only dropped here, so the next GetObjectToRead fetches fresh
			// data. The assert requires that no modify copy is pending, since its edits would be
			// lost.
			if (this._metaObject != null)
			{
				Debug.Assert(!this._metaObject.IsToModify);
				this._metaObject = null;
			}
			else
			{
				// With nothing cached, the object is read now, which also resets _oldRecipesInPlc.
				this.GetObjectToRead();
			}

			// Reload all tabs
			foreach (TabPage page in _tabControl.TabPages)
			{
				IRecipeManagerEditorPage editorPage = page.Tag as IRecipeManagerEditorPage;

				if (editorPage != null)
				{
					editorPage.Reload();
				}
			}
		}

		/// <summary>
		/// <see cref="IEditor.Save"/>
		/// </summary>
		public void Save(bool bCommit)
		{
			// 4.4.2.8.12 -> introducing LanguageModel<---->OnlineOption connection, we need to add or remove the LanguageModel, if saveOption is changed!

			try
			{
				// Set before writing and cleared in finally, even when SetObject throws.
				this._bDuringSave = true;
				// Nothing is written unless a modify copy is held. A held read copy stays cached.
				if (this._metaObject != null && this._metaObject.IsToModify)
				{
					IRecipeManObject3 rmo = this._metaObject.Object as IRecipeManObject3;
					
					// At most one of these becomes true, and only on a commit where RecipesInPlc
					// differs from the last committed value.
					bool removeLanguageModel = false;
					bool addLanguageModel = false;
	
					//4.4.2.8.12 -> add/remove languageModel => call CreateLanguageModel, or RemoveLanguageModel
					if (bCommit && rmo != null && rmo.RecipesInPlc != _oldRecipesInPlc)
					{	//RecipeInPlc is changed - get operation and set "new master"
						removeLanguageModel = !rmo.RecipesInPlc;	// false -> remove from language model
						addLanguageModel = rmo.RecipesInPlc;	// true -> add to language model
					}
					
					//set the new object first, then call Remove/UpdateLanguageModel
					APEnvironment.ObjectMgr.SetObject(
						this._metaObject,			// object
						bCommit,					// commit only if we want to save
						this								// sender
						);
					// The new baseline is set only once the object is stored, so a save that
					// failed still sees the change when it is retried.
					if (removeLanguageModel || addLanguageModel)
					{
						_oldRecipesInPlc = rmo.RecipesInPlc;
					}

					// Runs after SetObject, so the code model is changed only once the object has
					// been stored.
					if (removeLanguageModel)
					{	//online option was un-checked => remove languageModel
						RemoveLanguageModel(this._metaObject);
					}

					if (addLanguageModel)
					{	//online option was checked => add languageModel
						AddLanguageModel(this._metaObject);
					}

					// Only reached when SetObject does not throw. Otherwise the modify copy stays
					// cached.
					this._metaObject = null;
				}
			}
			finally
			{
				this._bDuringSave = false;
			}
		}

		/// updates the language model of the rmo (IF RecipesInPlc is true)
		///service methods for Save() to update languagemodel when a recipesInPlc is modified and saved
		private void AddLanguageModel(IMetaObject metaObject)
		{
			Debug.Assert(metaObject != null);
			
			(APEnvironment.Engine as IEngine2).UpdateLanguageModel(metaObject.ProjectHandle, metaObject.ObjectGuid);
			// The object itself is updated first, then each guid in SubObjectGuids.
			foreach (Guid subObjectGuid in metaObject.SubObjectGuids)
			{
				(APEnvironment.Engine as IEngine2).UpdateLanguageModel(metaObject.ProjectHandle, subObjectGuid);
			}
		}

		private void RemoveLanguageModel(IMetaObject metaObject)
		{
			Debug.Assert(metaObject != null);

			// Removes the object's entries first, then those of each guid in SubObjectGuids.
			APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(metaObject.ProjectHandle, metaObject.ObjectGuid);
			foreach (Guid subObjectGuid in metaObject.SubObjectGuids)
			{
				APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(metaObject.ProjectHandle, subObjectGuid);
			}
		}

		/// <summary>
		/// <see cref="IEditor.GetObjectToRead"/>
		/// </summary>
		/// <returns></returns>
		public IMetaObject GetObjectToRead()
		{
			if (this._metaObject == null)
			{
				// The baseline is taken only on a fresh read. If the object is not an
				// IRecipeManObject3, the previous baseline is kept.
				this._metaObject = APEnvironment.ObjectMgr.GetObjectToRead(this._nProjectHandle, this._objectGuid);
				IRecipeManObject3 rmo = this._metaObject.Object as IRecipeManObject3;
				if (rmo != null)
				{	//4.4.2.8.12: get the initial recipesInPlc for "save when recipesInPlc is changed"
					this._oldRecipesInPlc = rmo.RecipesInPlc;	
				}				
			}

			return this._metaObject;
		}

		/// <summary>
		/// <see cref="IEditor.GetObjectToModify"/>
		/// </summary>
		/// <returns></returns>
		public IMetaObject GetObjectToModify()
		{
			try
			{
				// Reuses the held modify copy, so successive edits go into one copy. A held read
				// copy is replaced.
				if (this._metaObject != null && this._metaObject.IsToModify)
				{
					return this._metaObject;
				}

				this._metaObject = APEnvironment.ObjectMgr.GetObjectToModify(this._nProjectHandle, this._objectGuid);

				return this._metaObject;
			}
			catch
			{
				// Any failure returns null and leaves the previous cache untouched. Callers must
				// treat null as not editable.
				return null;
			}
		}
		#endregion

		#region IEditorView Members
		/// <summary>
		/// <see cref="IEditorView.Editor"/>
		/// </summary>
		public IEditor Editor
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region IEditor Members
		/// <summary>
		/// <see cref="IEditor.Mark"/>
		/// </summary>
		/// <param name="nPosition"></param>
		/// <param name="nLength"></param>
		/// <param name="tag"></param>
		public void Mark(long nPosition, int nLength, object tag)
		{}

		/// <summary>
		/// <see cref="IEditor.UnmarkAll"/>
		/// </summary>
		/// <param name="tag"></param>
		public void UnmarkAll(object tag)
		{}

		/// <summary>
		/// <see cref="IEditor.Select"/>
		/// </summary>
		/// <param name="nPosition"></param>
		/// <param name="nLength"></param>
		public void Select(long nPosition, int nLength)
		{}

		/// <summary>
		/// <see cref="IEditor.GetSelection"/>
		/// </summary>
		/// <param name="nPosition"></param>
		/// <param name="nLength"></param>
		public void GetSelection(out long nPosition, out int nLength)
		{
			// This editor has no text positions, so the selection is always empty.
			nPosition = 0;
			nLength = 0;
		}

		/// <summary>
		/// <see cref="IEditor.ComparePositions"/>
		/// </summary>
		/// <param name="nPosition1"></param>
		/// <param name="nPosition2"></param>
		/// <returns></returns>
		public int ComparePositions(long nPosition1, long nPosition2)
		{
			return 0;
		}

		/// <summary>
		/// <see cref="IEditor.CanExecuteStandardCommand"/>
		/// </summary>
		/// <param name="commandGuid"></param>
		/// <returns></returns>
		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			// No standard command is ever offered.
			return false;
		}
		#endregion

		#region IEditorView Members
		/// <summary>
		/// <see cref="IEditorView.Panes"/>
		/// </summary>
		public Control[] Panes
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// <see cref="IEditorView.Control"/>
		/// </summary>
		public Control Control
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// <see cref="IEditorView.LargeIcon"/>
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeManLarge.ico");
			}
		}

		/// <summary>
		/// <see cref="IEditorView.Description"/>
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.ObjectMgr.GetFullName(this._nProjectHandle, this._objectGuid);
			}
		}

		/// <summary>
		/// <see cref="IEditorView.Caption"/>
		/// </summary>
		public string Caption
		{
			get
			{
				// Uses the project structure name when IObjectManager8 is available and the node
				// is found. Otherwise the stub name is used.
				if (APEnvironment.ObjectMgr is IObjectManager8)
				{
					IPSNode node = (APEnvironment.ObjectMgr as IObjectManager8).GetProjectStructure(this._nProjectHandle).FindNode(this._objectGuid, true);

					if (node != null)
					{
						return node.GetName(true);
					}
				}

				return APEnvironment.ObjectMgr.GetMetaObjectStub(this._nProjectHandle, this._objectGuid).Name;
			}
		}

		/// <summary>
		/// <see cref="IEditorView.DefaultDockingPosition"/>
		/// </summary>
		public DockingPosition DefaultDockingPosition
		{
			get
			{
				return DockingPosition.Document;
			}
		}

		/// <summary>
		/// <see cref="IEditorView.ExecuteStandardCommand"/>
		/// </summary>
		/// <param name="commandGuid"></param>
		public void ExecuteStandardCommand(Guid commandGuid)
		{}

		/// <summary>
		/// IEditorView.SmallIcon
		/// </summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeManSmall.ico");
			}
		}

		/// <summary>
		/// IEditorView.PossibleDockingPositions
		/// </summary>
		public DockingPosition PossibleDockingPositions
		{
			get
			{
				return DockingPosition.Document;
			}
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}
		
		/// <summary>
		/// <see cref="UserControl.Dispose"/>
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		public override bool Equals(object obj)
		{
			RecipeManagerEditor other = obj as RecipeManagerEditor;
		
			// Two editors are equal when they show the same object guid in the same project
			// handle, whatever they have cached.
			return other != null &&
				this._nProjectHandle == other._nProjectHandle &&
				this._objectGuid == other._objectGuid;
		}

		public override int GetHashCode()
		{
			// Uses the same two fields as Equals, so equal editors hash alike.
			return this._nProjectHandle.GetHashCode() ^ this._objectGuid.GetHashCode();
		}

		/// <summary>
		///  Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(RecipeManagerEditor));
			this._tabControl = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// _tabControl
			// 
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.SelectedIndexChanged += new System.EventHandler(this._tabControl_SelectedIndexChanged);
			this.Controls.Add(this._tabControl);
			resources.ApplyResources(this, "$this");
			this.Name = "RecipeManagerEditor";
			this.ResumeLayout(false);
		}
		private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each switch to a page tab reloads that page.
			if (this._tabControl.SelectedTab.Tag is IRecipeManagerEditorPage)
			{
				(this._tabControl.SelectedTab.Tag as IRecipeManagerEditorPage).Reload();
			}
		}
	}
}
