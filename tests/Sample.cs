using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>A host session on a fresh copy of the sample project, as the host program starts it.</summary>
	static class Sample
	{
		public static string ProjectPath
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.project.xml"); }
		}

		public static HostSession Open()
		{
			MessageService.Instance.PromptHandler = null;
			return new HostSession(ProjectPath, null, false);
		}

		public static T Find<T>(Control parent, string stName) where T : Control
		{
			return (T)parent.Controls.Find(stName, true).Single();
		}

		public static RecipeDefinitionEditor OpenEditor(HostSession session, string stPath)
		{
			return (RecipeDefinitionEditor)session.Open(session.FindObject(stPath)).Control;
		}

		/// <summary>Selects rows of the definition editor's tree table and focuses the first, as clicks do.</summary>
		public static void Select(RecipeDefinitionEditor editor, params int[] rows)
		{
			TreeTableView view = Cells.View(editor);
			view.DeselectAll();
			foreach (int nRow in rows)
				view.Nodes[nRow].Selected = true;
			view.Nodes[rows[0]].Focus(0);
		}

		public static IObject Read(HostSession session, string stPath)
		{
			return ObjectManager.Instance.GetObjectToRead(session.ProjectHandle, session.FindObject(stPath)).Object;
		}

		/// <summary>Gets an object to modify, changes it and sets it back.</summary>
		public static void Modify<T>(int nProjectHandle, Guid objectGuid, Action<T> change)
		{
			IMetaObject metaObject = ObjectManager.Instance.GetObjectToModify(nProjectHandle, objectGuid);
			change((T)metaObject.Object);
			ObjectManager.Instance.SetObject(metaObject, true);
		}

		/// <summary>The variable names of a recipe definition, in its order.</summary>
		public static string[] VariableNames(IRecipeDefinitionObject definition)
		{
			return definition.Variables.Cast<IRecipeVariable>().Select(v => v.VariableName).ToArray();
		}

		/// <summary>Clicks the definition editor's tool bar button for the structured view or the flat list (an option that outlives the test).</summary>
		public static void ShowStructuredView(Control editor, bool bStructured)
		{
			Find<ToolStrip>(editor, "_toolBarRecipes").Items[bStructured ? "_btStructuredView" : "_btFlatList"].PerformClick();
		}

		/// <summary>
		/// Runs show and answers the modal dialog of type T that it opens, once it is shown, as a user would; a dialog
		/// the answer leaves open is cancelled. No answer is left waiting after show, whether a dialog opened or not.
		/// </summary>
		public static void AnswerDialog<T>(Action show, Action<T> answer) where T : Form
		{
			EventHandler idle = null;
			idle = (s, e) =>
			{
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
				if (dialog == null)
					return;
				Application.Idle -= idle;
				try
				{
					answer(dialog);
				}
				finally
				{
					if (dialog.DialogResult == DialogResult.None)
						dialog.DialogResult = DialogResult.Cancel;
				}
			};
			Application.Idle += idle;
			try
			{
				show();
			}
			finally
			{
				Application.Idle -= idle;
			}
		}
	}
}
