using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Utilities;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Object;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Impementation of a model for a tree table. It holds all <see cref="IRecipeVariableList"/>.
	/// </summary>
	internal class BaseRecipeDefinitionModel : AbstractTreeTableModel, IRecipeDefinitionModel, IDisposable
	{
		#region Fields

		/// <summary>
		/// Counter to disable UI updates because of changes made by my user himself.
		/// </summary>
		private int m_nUpdateCount;

		/// <summary>
		/// Converter to display binary values.
		/// </summary>
		internal static readonly IConverterToIEC s_binaryConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Binary);

		/// <summary>
		/// Converter to display decimal values.
		/// </summary>
		internal static readonly IConverterToIEC s_decimalConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);

		/// <summary>
		/// Converter to display hexadecimal values.
		/// </summary>
		internal static readonly IConverterToIEC s_hexadecimalConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

		/// <summary>
		/// Access to the online values of the recipe definition.
		/// </summary>
		private IRecipeDefinitionOnlineAccess m_onlineAccess;

		/// <summary>
		/// Fast lookup table from variable id to its node.
		/// </summary>
		private Dictionary<int, ITreeTableNode> m_cachedId2Node;

		/// <summary>
		/// The editor displaying this model.
		/// </summary>
		private RecipeDefinitionEditor m_parentEditor;

		/// <summary>
		/// The nodes currently being monitored.
		/// </summary>
		private HorizontalRecipeDefinitionNode[] m_currentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

		/// <summary>
		/// Editor *with* constants available.
		/// </summary>
		private ITreeTableViewEditor m_intellisenseEditorWithConstants;

		/// <summary>
		/// Editor *without* constants available.
		/// </summary>
		private ITreeTableViewEditor m_intellisenseEditorWithoutConstants;

		/// <summary>
		/// The converter to use for displaying values.
		/// </summary>
		private IConverterToIEC m_currentConverter;

		/// <summary>
		/// Defines, if <see cref="Dispose"/> has been called.
		/// </summary>
		private bool m_bDisposed;
		#endregion

		#region Construction

		/// <summary>
		/// Constructor, initializing all fields.
		/// </summary>
		public BaseRecipeDefinitionModel(int nProjectHandle, Guid objectGuid, RecipeDefinitionEditor parentEditor)
		{
			// The Variable column uses the editor without constants, while the MinVal and MaxVal
			// columns use the one with constants.
			m_intellisenseEditorWithConstants =
				new InputAssistantTextBoxTreeTableViewEditor(nProjectHandle, objectGuid, true);
			m_intellisenseEditorWithoutConstants =
				new InputAssistantTextBoxTreeTableViewEditor(nProjectHandle, objectGuid, false);
			m_parentEditor = parentEditor;

			// This subscription is removed only in Dispose(true), so the option storage keeps this
			// model reachable until Dispose is called.
			APEnvironment.OptionStorage.OptionChanged += OnOptionChanged;

			// Create the view columns
			UnderlyingModel.AddColumn(Strings.Variable, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, m_intellisenseEditorWithoutConstants, true);
			// The seven fixed columns come first. ClearRecipeColumns treats every column from
			// index 7 onward as a recipe column, so adding or removing a fixed column means
			// changing BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE as well.
			UnderlyingModel.AddColumn(Strings.Type, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
			UnderlyingModel.AddColumn(Strings.Name, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
			UnderlyingModel.AddColumn(Strings.Comment, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
			UnderlyingModel.AddColumn(Strings.MinVal, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, m_intellisenseEditorWithConstants, true);
			UnderlyingModel.AddColumn(Strings.MaxVal, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, m_intellisenseEditorWithConstants, true);
			UnderlyingModel.AddColumn(Strings.CurVal, HorizontalAlignment.Left, ValueDataRenderer.WithForceIndicator, TextBoxTreeTableViewEditor.TextBox, false);
			// This sets m_currentConverter before any node exists. No rows exist yet, so no change
			// events are raised. The update count is 0 here, so EnsureEmptyNode appends the first
			// empty row.
			AdaptGlobalDisplayMode();
			EnsureEmptyNode();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Fast lookup table from variable id to its node.
		/// </summary>
		internal Dictionary<int, ITreeTableNode> CachedIdToNode
		{
			get
			{
				return m_cachedId2Node;
			}
			set
			{
				m_cachedId2Node = value;
			}
		}

		/// <summary>
		/// The editor displaying this model.
		/// </summary>
		internal RecipeDefinitionEditor ParentEditor
		{
			get
			{
				return m_parentEditor;
			}
		}

		/// <summary>
		/// Access to the online values of the recipe definition.
		/// </summary>
		internal IRecipeDefinitionOnlineAccess OnlineAccess
		{
			get
			{
				return m_onlineAccess;
			}
			set
			{
				m_onlineAccess = value;
			}
		}

		/// <summary>
		/// The nodes currently being monitored.
		/// </summary>
		internal HorizontalRecipeDefinitionNode[] CurrentMonitoringNodes
		{
			set
			{
				m_currentMonitoringNodes = value;
			}
		}

		/// <summary>
		/// The underlying tree table model.
		/// </summary>
		internal DefaultTreeTableModel GetUnderlyingModel
		{
			get
			{
				return UnderlyingModel;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adapts the display mode when the global number format option changes.
		/// </summary>
		private void OnOptionChanged(object sender, OptionEventArgs e)
		{
			// Changes are ignored after disposal. Only the option key with this exact name and the
			// value "DisplayMode" switch the converter.
			if (!m_bDisposed &&
				e.OptionKey != null &&
				e.OptionKey.Name == GlobalOptionsHelper.DISPLAY_MODE_SUB_KEY &&
				e.Value == GlobalOptionsHelper.DISPLAY_MODE)
			{
				AdaptGlobalDisplayMode();
			}
		}

		/// <summary>
		/// Load and UpdateOnlineMode set this to true whenever online access is present, and to
		/// false when it is absent.
		/// </summary>
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Disables the UI updates because of own changes.
		/// </summary>
		public void BeginUpdate()
		{
			// Calls nest, so every BeginUpdate must be paired with one EndUpdate, as the
			// try/finally blocks below do.
			++m_nUpdateCount;
		}

		/// <summary>
		/// Enables the UI updates again.
		/// </summary>
		public void EndUpdate()
		{
			// The count is clamped at 0, so an extra EndUpdate cannot make it negative. Only the
			// outermost call refreshes: Begin, Begin, End leaves 1 and does nothing; the next End
			// reaches 0, raises AllValuesChanged and then ensures the empty row.
			m_nUpdateCount = Math.Max(0, m_nUpdateCount - 1);
			if (m_nUpdateCount == 0)
			{
				// Force re-rendering of all cells.
				OnAllValuesChanged(EventArgs.Empty);
				EnsureEmptyNode();
			}
		}

		/// <summary>
		/// Removes the node referring to <see cref="IRecipeVariable"/> <paramref name="id"/>.
		/// </summary>
		/// <param name="id">Id of the <see cref="IRecipeVariable"/> whose node to remove.</param>
		public void RemoveVariableNode(int id)
		{
			// If the id table is null, this rebuilds it from the current root nodes.
			ITreeTableNode node = FindNodeById(id);
			if (node != null)
			{
				// Update UI
				UnderlyingModel.RemoveRootNode(node);
			}

			// Remove dictionary entry if existing.
			if (m_cachedId2Node != null)
			{
				// The entry is removed even when no node was found in the tree.
				m_cachedId2Node.Remove(id);
			}

			// If the removed node was the trailing empty row, this appends a new one.
			EnsureEmptyNode();
		}

		/// <summary>
		/// Inserts a node for <paramref name="var"/> into this model at position <paramref name="iIndex"/>,
		/// or at the end if <paramref name="iIndex"/> is negative or too large.
		/// </summary>
		/// <param name="var">Variable the new node is to refer to.</param>
		/// <param name="varList">The list containing the variable.</param>
		/// <param name="recipes">The recipes.</param>
		/// <param name="iIndex">Position of the new node.</param>
		public void AddVariableNode(IRecipeVariable3 var,IRecipeVariableList varList, IRecipeList recipes, int iIndex)
		{
			HorizontalRecipeDefinitionNode node = new HorizontalRecipeDefinitionNode(UnderlyingModel.Sentinel, this, var, varList, recipes, null);
			// A negative index puts the node in front of the trailing empty row, if there is one; a too
			// large index appends.
			int iPos = (iIndex >= 0) ? iIndex : UnderlyingModel.Sentinel.ChildCount;
			if (iIndex < 0 && iPos > 0 && ((HorizontalRecipeDefinitionNode)UnderlyingModel.Sentinel.GetChild(iPos - 1)).IsEmptyNode)
				iPos--;
			if (iPos > UnderlyingModel.Sentinel.ChildCount)
				iPos = UnderlyingModel.Sentinel.ChildCount;
			UnderlyingModel.InsertRootNode(iPos, node);
			// The id table is updated only if it already exists; otherwise it is built lazily on
			// the next lookup.
			UpdateNodeId(node);
			EnsureEmptyNode();
		}

		/// <summary>
		/// Updates the <see cref="ITreeTableNode"/> corresponding to <see cref="IRecipeVariable"/>
		/// <paramref name="variable"/>.
		/// </summary>
		/// <param name="variable">Variable whose node is to be updated.</param>
		public void UpdateRecipeVariable(
			IRecipeVariable3 variable, IRecipeVariableList varList, IRecipeList recipes)
		{
			Debug.Assert(variable != null);

			HorizontalRecipeDefinitionNode node =
				FindNodeById(variable.Id) as HorizontalRecipeDefinitionNode;
			// Callers must pass only variables that already have a node; a missing node fails at
			// the next line.
			Debug.Assert(node != null);

			node.UpdateFromVariable(variable, varList, recipes);
		}

		/// <summary>
		/// Updates the fast lookup table id2>node for <param name="node"/>.
		/// </summary>
		/// <param name="node"></param>
		public void UpdateNodeId(HorizontalRecipeDefinitionNode node)
		{
			Debug.Assert(node != null);

			if (m_cachedId2Node != null)
			{
				// An existing entry with the same id is overwritten.
				m_cachedId2Node[node.VariableId] = node;
			}
		}

		/// <summary>
		/// Updates the fast lookup table id2>node for the display in structured view for <param name="node"/>.
		/// </summary>
		/// <param name="node"></param>
		public void UpdateNodeIdStructuredView(HorizontalRecipeDefinitionNode node)
		{
			// Unlike UpdateNodeId, this creates the table when absent. Once the table exists,
			// FindNodeById no longer rebuilds it from the rows, so each node must be registered
			// through here.
			Debug.Assert(node != null);
			if (m_cachedId2Node != null)
			{
				m_cachedId2Node[node.VariableId] = node;
			}
			else
			{
				m_cachedId2Node = new Dictionary<int, ITreeTableNode>();
				m_cachedId2Node[node.VariableId] = node;
			}
		}

		/// <summary>
		/// Finds the node corresponding to the variable with <paramref name="id"/>.
		/// </summary>
		/// <param name="id">Id of the node looked for.</param>
		/// <returns>Node which corresponds to variable with <paramref name="id"/> or
		/// <see langword="null"/> if no node with this id is in model.</returns>
		private ITreeTableNode FindNodeById(int id)
		{
			ITreeTableNode node;

			// The table is rebuilt lazily from the root rows. Every row is expected to be a
			// HorizontalRecipeDefinitionNode, and a later row with the same id replaces an earlier
			// one.
			if (m_cachedId2Node == null)
			{
				m_cachedId2Node = new Dictionary<int, ITreeTableNode>();

				for (int i = 0; i < Sentinel.ChildCount; i++)
				{
					HorizontalRecipeDefinitionNode child = Sentinel.GetChild(i) as HorizontalRecipeDefinitionNode;
					m_cachedId2Node[child.VariableId] = child;
				}
			}

			if (m_cachedId2Node.TryGetValue(id, out node))
			{
				return node;
			}

			// Returns null when the id is not in the table.
			return null;
		}

		/// <summary>
		/// This works directly on the underlying model and keeps neither the id table nor the empty
		/// row current; the caller must do that.
		/// </summary>
		internal void Remove(int nIndex)
		{
			UnderlyingModel.RemoveRootNode(nIndex);
		}

		internal void Insert(int nIndex, ITreeTableNode node)
		{
			UnderlyingModel.InsertRootNode(nIndex, node);
		}

		private delegate void SelectNodeAndSetFocus(ITreeTableNode modelNode);

		/// <summary>
		/// The selection is passed to the engine to run on the primary thread rather than calling
		/// the editor directly.
		/// </summary>
		internal void SelectAndFocusNode(ITreeTableNode node)
		{
			APEnvironment.Engine.InvokeInPrimaryThread(
				new SelectNodeAndSetFocus(ParentEditor.SelectSingleNodeAndSetFocus),
				new object[] { node },
				true);
		}

		internal void SelectAndFocusNodeAndKeepOtherSelection(ITreeTableNode node)
		{
			APEnvironment.Engine.InvokeInPrimaryThread(
				new SelectNodeAndSetFocus(ParentEditor.SelectSingleNodeAndSetFocusAndKeepOtherSelection),
				new object[] { node },
				true);
		}

		/// <summary>
		/// Unlike the methods above, this calls the editor directly without going through the
		/// engine.
		/// </summary>
		internal void SelectSingleNode(ITreeTableNode node)
		{
			ParentEditor.SelectSingleNode(node);
		}

		/// <summary>
		/// Invokes the view's deselect.
		/// </summary>
		internal void DeselectAllNodes()
		{
			ParentEditor.DeselectAllNodes();
		}

		private delegate void SelectNodesAndFocusOne(ITreeTableNode[] modelNode);

		internal void SelectNodesAndFocusFirst(ITreeTableNode[] nodes)
		{
			APEnvironment.Engine.InvokeInPrimaryThread(
				new SelectNodesAndFocusOne(ParentEditor.SelectNodesAndSetFocus),
				new object[] { nodes },
				true);
		}

		/// <summary>
		/// Loads <see cref="RecipeDefinitionObject"/> <paramref name="theDefinition"/> into
		/// this model. Makes the model Variableless.
		/// </summary>
		/// <param name="theDefinition">Source <see cref="IRecipeDefinitionObject"/>.</param>
		public void Load(
			IRecipeDefinitionObject definition,
			IRecipeDefinitionOnlineAccess onlineAccess)
		{
			// This throws before BeginUpdate, so the update count is left unchanged.
			if (definition == null)
			{
				throw new ArgumentNullException("definition");
			}

			try
			{
				// BeginUpdate runs inside try so that the finally block's EndUpdate always
				// balances it.
				BeginUpdate();

				// Adopt new input/output access
				m_onlineAccess = onlineAccess;

				// We need a new monitoring node array corresponding to the new variable nodes
				m_currentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

				// Clear the model
				UnderlyingModel.ClearRootNodes();
				// The tree is already empty at this point. Nulling the id table makes the next
				// lookup rebuild it from the new rows.
				InvalidateCaches();

				// Get all recipe columns
				RebuildRecipeColumns(definition.Recipes);

				// Create nodes for all variables
				IRecipeVariableList vars = definition.Variables;
				// Each node receives its list position i.
				for (int i = 0; i < vars.Count; i++)
				{
					UnderlyingModel.InsertRootNode(
											i,
											new HorizontalRecipeDefinitionNode(
																	UnderlyingModel.Sentinel,
																	this,									
																	vars[i],
																	vars,
																	definition.Recipes,
																	i
																));
				}
				
				if (onlineAccess == null)
				{
					EnsureEmptyNode();
				}

				// With online access the rows become read-only; offline they are editable.
				ReadOnly = m_onlineAccess != null;
			}
			finally
			{
				// When the count reaches 0, this raises AllValuesChanged once and appends the
				// empty row.
				EndUpdate();
			}
		}

		/// <summary>
		/// Enables variable monitoring for all nodes in <param name="newlyEnabledNodes"/>.
		/// </summary>
		/// <param name="newlyEnabledNodes">Monitoring nodes to replace the current ones with.</param>
		public void EnableMonitoring(ICollection<ITreeTableNode> newlyEnabledNodes)
		{
			if (newlyEnabledNodes == null)
			{
				throw new ArgumentNullException("newlyEnabledNodes");
			}

			// The dictionaries act as sets; the values stay null. Duplicate entries in the input
			// collapse into one.
			Dictionary<HorizontalRecipeDefinitionNode, object> currentNodes =
				new Dictionary<HorizontalRecipeDefinitionNode, object>();

			Dictionary<HorizontalRecipeDefinitionNode, object> newNodes =
				new Dictionary<HorizontalRecipeDefinitionNode, object>();

			// Evaluate all nodes to be disabled
			foreach (HorizontalRecipeDefinitionNode child in m_currentMonitoringNodes)
			{
				// Add node to currently enabled debug variable nodes
				currentNodes[child] = null;
			}

			// Evaluate all nodes to be enabled
			foreach (ITreeTableNode child in newlyEnabledNodes)
			{
				// Entries that are not HorizontalRecipeDefinitionNode are ignored.
				HorizontalRecipeDefinitionNode varDecNode = child as HorizontalRecipeDefinitionNode;
				if (varDecNode != null)
				{
					// Add new node to be debugged
					newNodes[varDecNode] = null;
				}
			}

			// Disable monitoring for all no longer debugged nodes
			foreach (HorizontalRecipeDefinitionNode child in currentNodes.Keys)
			{
				// Only nodes whose state actually changes are toggled. With current {A, B} and new
				// {B, C}, A is disabled, C is enabled and B is left untouched. An empty input
				// disables every current node.
				if (!newNodes.ContainsKey(child))
				{
					child.MonitoringEnabled = false;
				}
			}

			// Enable monitoring for all new debugged nodes
			foreach (HorizontalRecipeDefinitionNode child in newNodes.Keys)
			{
				if (!currentNodes.ContainsKey(child))
				{
					child.MonitoringEnabled = true;
				}
			}

			// Refresh cached currently debugged nodes
			m_currentMonitoringNodes = new HorizontalRecipeDefinitionNode[newNodes.Count];
			// The stored order follows the dictionary's key order, not the order of the input.
			newNodes.Keys.CopyTo(m_currentMonitoringNodes, 0);
		}

		/// <summary>
		/// Event occurs after a whole new variable model has been loaded.
		/// </summary>
		public event EventHandler AllValuesChanged;		

		/// <summary>
		/// A value has been changed.
		/// </summary>
		public event EventHandler VariableChanged;

		/// <summary>
		/// A recipe has been changed.
		/// </summary>
		public event EventHandler RecipeChanged;

		/// <summary>
		/// A variable has been added.
		/// </summary>
		public event EventHandler VariableAdded;

		/// <summary>
		/// <see cref="VariableRemoved"/> event has been triggered.
		/// </summary>
		public event EventHandler VariableRemoved;

		/// <summary>
		/// Invokes the <see cref="AllValuesChanged"/> event.
		/// </summary>
		/// <param name="e">Redundant argument.</param>
		private void OnAllValuesChanged(EventArgs e)
		{
			// This is suppressed while updating; EndUpdate raises it once when the count returns
			// to 0.
			if (m_nUpdateCount == 0 &&
				AllValuesChanged != null)
			{
				AllValuesChanged(this, e);
			}
		}
		

		/// <summary>
		/// Rebuilds all columns for all current recipes.
		/// </summary>
		/// <param name="recipes">The recipes.</param>
		internal void RebuildRecipeColumns(IRecipeList recipes)
		{
			ClearRecipeColumns();
			AddRecipeColumns(recipes);
		}

		/// <summary>
		/// Adds all recipe columns to the column model.
		/// </summary>
		/// <param name="recipes">The recipes to add columns for.</param>
		private void AddRecipeColumns(IRecipeList recipes)
		{
			Debug.Assert(recipes != null);

			foreach (IRecipe recipe in recipes)
			{
				// Recipe columns are added one per recipe, in list order, headed by the recipe
				// name.
				UnderlyingModel.AddColumn(recipe.Name, HorizontalAlignment.Left,
					ColoredLabelTreeTableViewRenderer.Singleton,
					TextBoxTreeTableViewEditor.TextBox, true);
			}
		}

		/// <summary>
		/// Removes all recipe columns
		/// </summary>
		private void ClearRecipeColumns()
		{
			// Removing index 7 repeatedly strips every recipe column and keeps the seven fixed
			// ones.
			while (UnderlyingModel.ColumnCount > BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE)
			{
				UnderlyingModel.RemoveColumn(BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE);
			}
		}

		/// <summary>
		/// Used to ensure an empty node is always added to the last position of variables.
		/// </summary>
		public virtual void EnsureEmptyNode()
		{
			// This is skipped while updating; EndUpdate calls it again once the count reaches 0.
			if (m_nUpdateCount == 0)
			{
				bool bContinue = true;

				// Ensure there is always an empty node at the end.
				if (Sentinel.ChildCount > 0)
				{
					HorizontalRecipeDefinitionNode lastNode = Sentinel.GetChild(Sentinel.ChildCount - 1) as HorizontalRecipeDefinitionNode;
					Debug.Assert(lastNode != null);
					// A row is added only when the tree is empty or the last row is not empty, so
					// at most one row is appended per call.
					bContinue = !lastNode.IsEmptyNode;
				}
				if (bContinue)
				{
					HorizontalRecipeDefinitionNode emptyNode = new HorizontalRecipeDefinitionNode(this.Sentinel, this);
					UnderlyingModel.InsertRootNode(Sentinel.ChildCount, emptyNode);
					// The empty row is registered in the id table only if the table exists.
					UpdateNodeId(emptyNode);
				}
			}
		}

		/// <summary>
		/// Every root row is cast to HorizontalRecipeDefinitionNode, so any other row type throws
		/// here.
		/// </summary>
		internal void InvalidateCaches()
		{
			// Update cached node index.

			for (int i = 0; i < Sentinel.ChildCount; i++)
			{
				((HorizontalRecipeDefinitionNode)Sentinel.GetChild(i)).InvalidateCachedIndex();
			}
			m_cachedId2Node = null;
		}


		/// <summary>
		/// Raise <see cref="VariableChanged"/> event explicitly.
		/// </summary>
		/// <param name="e"><see cref="TreeTableModelEventArgs"/> defining the change.</param>
		public void RaiseVariableChanged(TreeTableModelEventArgs e)
		{
			if (VariableChanged != null)
			{
				VariableChanged(this, e);
			}
			// The empty row is ensured after the handlers have run, so rows they add or remove are
			// taken into account.
			EnsureEmptyNode();
		}

		/// <summary>
		/// Raise <see cref="RecipeChanged"/> event explicitly.
		/// </summary>
		/// <param name="e"><see cref="TreeTableModelEventArgs"/> defining the change.</param>
		public void RaiseRecipeChanged(TreeTableModelEventArgs e)
		{
			// Unlike the variable events, this is not followed by EnsureEmptyNode.
			if (RecipeChanged != null)
			{
				RecipeChanged(this, e);
			}
		}

		/// <summary>
		/// Raise <see cref="VariableAdded"/> event explicitly.
		/// </summary>
		/// <param name="e"><see cref="TreeTableModelEventArgs"/> defining the change.</param>
		public void RaiseVariableAdded(TreeTableModelEventArgs e)
		{
			if (VariableAdded != null)
			{
				VariableAdded(this, e);
			}
			EnsureEmptyNode();
		}

		/// <summary>
		/// Raise <see cref="VariableRemoved"/> event explicitly.
		/// </summary>
		/// <param name="e"><see cref="TreeTableModelEventArgs"/> defining the change.</param>
		public void RaiseVariableRemoved(TreeTableModelEventArgs e)
		{
			if (VariableRemoved != null)
			{
				VariableRemoved(this, e);
			}
			EnsureEmptyNode();
		}

		#region Misc. Methods

		/// <summary>
		/// The converter which is currently used by <see cref="BaseRecipeDefinitionModel"/>.
		/// </summary>
		public IConverterToIEC Converter
		{
			get
			{
				return m_currentConverter;
			}
		}

		/// <summary>
		/// Raises the <see cref="TreeTableModelEvent"/> <paramref name="parent"/> with child
		/// <param name="child"/> and all its childs recursively.
		/// </summary>
		/// <param name="parent">The parent of <param name="child"/>.</param>
		/// <param name="child">The child to raise the <see cref="TreeTableModelEvent"/> for.</param>
		private void RaiseChangedRecursive(ITreeTableNode parent, int nChildIndex, ITreeTableNode child)
		{
			// Events are raised depth-first, with the parent before its children.
			RaiseChanged(new TreeTableModelEventArgs(parent, nChildIndex, child));

			for (int i = 0; i < child.ChildCount; i++)
			{
				RaiseChangedRecursive(child, i, child.GetChild(i));
			}
		}

		/// <summary>
		/// Selects the converter for the global display mode and raises the
		/// <see cref="TreeTableModelEvent"/> for all childs recursively.
		/// </summary>
		private void AdaptGlobalDisplayMode()
		{
			// The mapping is 0 to binary and 2 to hexadecimal; every other value, including
			// unknown ones, falls back to decimal.
			int numberSys = GlobalOptionsHelper.DisplayMode;
			if (numberSys == GlobalOptionsHelper.DISPLAYMODE_BINARY)
			{
				m_currentConverter = s_binaryConverter;
			}
			else if (numberSys == GlobalOptionsHelper.DISPLAYMODE_HEXADECIMAL)
			{
				m_currentConverter = s_hexadecimalConverter;
			}
			else
			{
				m_currentConverter = s_decimalConverter;
			}

			// A change event is raised for every row and its descendants so that cells re-render
			// with the new converter.
			for (int i = 0; i < Sentinel.ChildCount; i++)
			{
				RaiseChangedRecursive(Sentinel, i, Sentinel.GetChild(i));
			}
		}

		#endregion

		#region Destructing

		/// <summary>
		/// Destructor.
		/// </summary>
		~BaseRecipeDefinitionModel()
		{
			// With false, Dispose(bool) does nothing, so the finalizer touches neither the option
			// storage nor the rows.
			Dispose(false);
		}

		/// <summary>
		/// Destructor behavior.
		/// </summary>
		/// <param name="bDisposing"><b>true</b> iff called from <see cref="Dispose()"/>.</param>
		private void Dispose(bool bDisposing)
		{
			// This runs once; after m_bDisposed is set, further calls do nothing.
			if (!m_bDisposed & bDisposing)
			{
				APEnvironment.OptionStorage.OptionChanged -= OnOptionChanged;

				// Only root rows that implement IDisposable are disposed here.
				for (int i = 0; i < Sentinel.ChildCount; i++)
				{
					IDisposable disposableChild = Sentinel.GetChild(i) as IDisposable;
					if (disposableChild != null)
					{
						disposableChild.Dispose();
					}
				}
				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Disposes managed and unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization prevents the finalizer from running after an explicit
			// Dispose.
			Dispose(true);

			// To call the destructor only if the user hasn't been sufficient enough!
			GC.SuppressFinalize(this);
		}
		#endregion
		#endregion

		/// <summary>
		/// Unlike Load, this keeps the existing rows and columns; it swaps the online access and
		/// lets the subclass refresh the rows.
		/// </summary>
		public void UpdateOnlineMode(IRecipeDefinitionObject definition, IRecipeDefinitionOnlineAccess onlineAccess)
		{
			try
			{
				BeginUpdate();

				if (ParentEditor != null)
				{
					// The finally block restores the default cursor even if refreshing throws.
					ParentEditor.Cursor = Cursors.WaitCursor;
				}

				// Adopt new input/output access
				OnlineAccess = onlineAccess;

				// We need a new monitoring node array corresponding to the new variable nodes
				CurrentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

				// This does nothing in the base class; subclasses refresh the rows here.
				UpdateNodesOnlineMode();

				if (onlineAccess == null)
				{
					EnsureEmptyNode();
				}

				ReadOnly = OnlineAccess != null;
			}
			finally
			{
				EndUpdate();

				if (ParentEditor != null)
				{
					ParentEditor.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// This is a hook for subclasses, called from UpdateOnlineMode inside the update bracket.
		/// </summary>
		protected virtual void UpdateNodesOnlineMode()
		{
		}

	}
}
