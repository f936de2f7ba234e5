#region Using directives
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.RecipeManObject;
using System;
using System.Collections.Generic;
#endregion

namespace PELTELOR.ElreVia.RecipeManEditor {

	/// <summary><para>A tree model for recipe definition editing.</para></summary>
	/// <remarks>
	/// <para>A project system, writes guarantee the following conditions:
	///		<ul>
	///			<li>No empty recipe names</li>
	///			<li>No duplicate recipe names (case-insensitive)</li>
	///			<li>No empty variable names</li>
	///			<li>No duplicate variable names (case-insensitive)</li>
	///		</ul>
	/// </para>
	/// <para>A <see cref="HoizontalRecipeDefinitionModel"/> guarantees the following:
	///		<ul>
	///			<li>There is always an empty node in it ( <see cref="HorizontalRecipeDefinitionNode.IsEmpty"/>). This is always
	///			the last child of the sentinel node.</li>
	///			<li>The methods <see cref="AddVariableNode"/>, <see cref="RemoveVariableNode"/>, and <see cref="UpdateRecipeVariable"/>
	///			keep the above guaranteed conditions of a project system.</li>
	///		</ul>
	/// </para>
	/// </remarks>
	internal class HoizontalRecipeDefinitionModel : AbstractTreeTableModel, IRecipeDefinitionModel {
		private int _nUpdateCount;
		private bool _bReadOnly;
		private ITreeTableViewEditor _intellisenseEditorWithConstants;
		private ITreeTableViewEditor _intellisenseEditorWithoutConstants;
		private IConverterToIEC _currentConverter;
		private bool _bDisposed;
		private IRecipeDefinitionOnlineAccess _onlineAccess;
		private HorizontalRecipeDefinitionNode[] _currentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

		/// <summary>
		/// The three converters are created once per type and shared by all model instances.
		/// Switching display modes only swaps the reference and never builds a new converter.
		/// </summary>
		internal static readonly IConverterToIEC s_binaryConverter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Binary);
		internal static readonly IConverterToIEC s_decimalConverter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
		internal static readonly IConverterToIEC s_hexadecimalConverter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

		/// <summary><para>Constructs a recipe defintion model.</para></summary>
		/// <param name="nProjectHandle">The project handle</param>
		/// <param name="objectGuid">The GUID of the recipe definition object</param>
		public HoizontalRecipeDefinitionModel(int nProjectHandle, Guid objectGuid) {
			// The Variable column uses the editor without constants, while the Min and Max columns
			// use the one with constants.
			_intellisenseEditorWithConstants = new InputAssistantTextBoxTreeTableViewEditor(nProjectHandle, objectGuid, true);
			_intellisenseEditorWithoutConstants = new InputAssistantTextBoxTreeTableViewEditor(nProjectHandle, objectGuid, false);
			SystemInstances.OptionStorage.OptionChanged += new OptionEventHandler(OnOptionChanged);

			UnderlyingModel.AddColumn(Strings.Variable, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, _intellisenseEditorWithoutConstants, true);
			UnderlyingModel.AddColumn(Strings.Type, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
			UnderlyingModel.AddColumn(Strings.Name, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
			UnderlyingModel.AddColumn(Strings.Comment, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
			UnderlyingModel.AddColumn(Strings.MinVal, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, _intellisenseEditorWithConstants, true);
			UnderlyingModel.AddColumn(Strings.MaxVal, System.Windows.Forms.HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, _intellisenseEditorWithConstants, true);
			// The current value column is never editable. It shows live values with a force
			// indicator.
			UnderlyingModel.AddColumn(Strings.CurVal, System.Windows.Forms.HorizontalAlignment.Left, ValueDataRenderer.WithForceIndicator, TextBoxTreeTableViewEditor.TextBox, false);

			AdaptGlobalDisplayMode();
			EnsureEmptyNode();
		}

		private void OnOptionChanged(object sender, OptionEventArgs e) {
			// The handler ignores changes after disposal and reacts only to the display mode
			// option key, so other option changes do not repaint the table.
			if (!_bDisposed && e.OptionKey != null && e.OptionKey.Name == "{EFD5A0D8-B437-41b2-87B6-1D745A74AD55}") {
				AdaptGlobalDisplayMode();
			}
		}

		/// <summary><para>True if this model is R/O, false otherwise.</para></summary>
		public bool ReadOnly {
			get { return _bReadOnly; }
			set {
				_bReadOnly = value;
			}
		}

		/// <summary>Delays underlying changed events from being sent until the last call of <see cref="EndUpdate" />.<para />
		/// The client has to ensure a corresponding call to this && <see cref="EndUpdate" />. This method increments a counter.</summary>
		public void BeginUpdate() {
			_nUpdateCount++;
		}
		/// <summary>See also: <see cref="BeginUpdate" />.</summary>
		public void EndUpdate() {
			// The clamp keeps an unmatched EndUpdate from driving the counter negative, which
			// would otherwise suppress every later AllValuesChanged.
			_nUpdateCount = Math.Max(0, _nUpdateCount - 1);
			if (_nUpdateCount == 0) {
				OnAllValuesChanged(EventArgs.Empty);
			}
		}

		/// <summary><para>Removes a variable by its identifier.</para></summary>
		/// <param name="id">The ID</param>
		public void RemoveVariableNode(int id) {
			var nodeToRemove = FindNodeById(id);
			if (nodeToRemove != null) {
				// The node is removed first. If it was the trailing empty row, or the last
				// remaining row, EnsureEmptyNode then restores the blank last row.
				UnderlyingModel.RemoveRootNode(nodeToRemove );
			}
			EnsureEmptyNode();
		}

		/// <summary><para>Adds a recipe element in the whole model.</para></summary>
		/// <remarks>
		/// <para>Even empty recipe elements are accepted.</para>
		/// <para>If <paramref name="iIndex"/> is -1, the new node is added at the end, but before the last empty node. This
		/// results in the empty recipe field being moved to the end after the insertion.</para>
		/// </remarks>
		/// <param name="var">The variable object</param>
		/// <param name="varList">The variable list in which <paramref name="var"/> lives</param>
		/// <param name="recipes">The underlying recipes</param>
		/// <param name="iIndex">The index at which to insert the variable node or -1 to append at the end</param>
		public void AddVariableNode(IRecipeVariable3 var, IRecipeVariableList varList, IRecipeList recipes, int iIndex) {
			EnsureEmptyNode();
			HorizontalRecipeDefinitionNode nodeToInsert = new HorizontalRecipeDefinitionNode(UnderlyingModel.Sentinel, this, var, varList, recipes);
			// EnsureEmptyNode has just made the empty row the last child, so ChildCount - 1 is its
			// index. Inserting there puts the new node in front of it. For example, with 3
			// variables plus the empty row, ChildCount is 4 and the node goes in at 3, leaving the
			// empty row at 4.
			int iIndexToUse = iIndex < 0 ? this.UnderlyingModel.Sentinel.ChildCount - 1 : iIndex;
			UnderlyingModel.InsertRootNode(iIndexToUse, nodeToInsert);
		}

		/// <summary><para>Replaces all data of the recipe node represented by <paramref name="variable"/>.</para></summary>
		/// <param name="variable">The variable</param>
		/// <param name="varList">The variable list in which <paramref name="variable"/> lives</param>
		/// <param name="recipes">The underlying recipes</param>
		public void UpdateRecipeVariable(IRecipeVariable3 variable, IRecipeVariableList varList, IRecipeList recipes) {
			System.Diagnostics.Debug.Assert(variable != null);
			// The node is expected to exist for this id. The assert only checks this in debug
			// builds; in release a missing node fails at UpdateFromVariable.
			HorizontalRecipeDefinitionNode nodeToUpdate = FindNodeById(variable.Id) as HorizontalRecipeDefinitionNode;
			System.Diagnostics.Debug.Assert(nodeToUpdate != null);
			nodeToUpdate.UpdateFromVariable(variable, varList, recipes);
		}

		private ITreeTableNode FindNodeById(int id) {
			// This is a linear scan over root rows. The empty row may not match any variable id,
			// and the first match wins.
			for (int i = 0; i < Sentinel.ChildCount; ++i) {
				HorizontalRecipeDefinitionNode nodeI = Sentinel.GetChild(i) as HorizontalRecipeDefinitionNode;
				if (nodeI != null && nodeI.VariableId == id) {
					return nodeI;
				}
			}
			return null;
		}

		/// <summary>The onlineaccess interface for opening sub-windows</summary>
		public IRecipeDefinitionOnlineAccess OnlineAccess {
			get { return _onlineAccess; }
		}

		/// <summary><para>Loads <paramref name="definition"/> and updates all underlying collection.</para></summary>
		/// <remarks>
		/// <para>The order of the <see cref="AllValuesChanged" />, <see cref="VariableAdded" />,
		/// <see cref="VariableChanged" />, and <see cref="RecipeChanged" /> events is undefined.</para>
		/// </remarks>
		/// <param name="definition">The recipe definiton object</param>
		/// <param name="onlineAccess">The online access</param>
		/// <exception cref="ArgumentNullException">If <paramref name="definition"/> is null</exception>
		public void Load(IRecipeDefinitionObject definition, IRecipeDefinitionOnlineAccess onlineAccess) {
			if (definition == null) {
				throw new ArgumentNullException("definition");
			}
			try {
				// Because EndUpdate runs in finally, the counter is balanced even if loading
				// throws, and AllValuesChanged fires once at the end instead of once per inserted
				// row.
				BeginUpdate();

				_onlineAccess = onlineAccess;
				// Resets the monitored set before the tree is cleared, so a later EnableMonitoring
				// call never turns monitoring off on nodes that are no longer in the model.
				_currentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];

				UnderlyingModel.ClearRootNodes();
				RebuildRecipeColumns(definition.Recipes);

				IRecipeVariableList varList = definition.Variables;
				for (int i = 0; i < varList.Count; i++) {
					// Inserting at i keeps the rows in the same order as the variable list.
					UnderlyingModel.InsertRootNode(i, new HorizontalRecipeDefinitionNode(UnderlyingModel.Sentinel, this, varList[i], varList, definition.Recipes));
				}
				if (onlineAccess == null) {
					// Online access causes empty node to be provided at monitoring time
					// if really needed.
					// There may be no empty node in case of monitoring if no value does
					// exist in any of the underlying lists. So that the model is left
					// without an empty node.
					// Monitoring or stopping of monitoring also causes the the triggering
					// of the correct list events so that the empty node is inserted
					// if needed. But in case of no connection we do it here as
					// we do not perform any monitoring operation.
					EnsureEmptyNode();
				}

				// Any model loaded with online access is read-only. Offline models stay editable.
				ReadOnly = _onlineAccess != null;
			} finally {
				EndUpdate();
			}
		}

		/// <summary><para>Enables monitoring for all ITreeTableNodes of <paramref name="newlyEnabledNodes" />
		///  and disables it for all ITreeTableNodes that were in a newlyEnabledNodes list of earlier legal call but not in current list.</para></summary>
		/// <exception cref="ArgumentNullException">If any argument is null</exception>
		public void EnableMonitoring(ICollection<ITreeTableNode> newlyEnabledNodes) {
			if (newlyEnabledNodes == null) {
				throw new ArgumentNullException("newlyEnabledNodes");
			}
			// These dictionaries act only as sets; the values are unused. Duplicate nodes in the
			// input collapse to one entry.
			var currentNodeSet = new Dictionary<HorizontalRecipeDefinitionNode, object>();
			var newNodeSet = new Dictionary<HorizontalRecipeDefinitionNode, object>();
			foreach (HorizontalRecipeDefinitionNode node in _currentMonitoringNodes) {
				currentNodeSet[node] = null;
			}
			foreach (ITreeTableNode node in newlyEnabledNodes) {
				HorizontalRecipeDefinitionNode eNode = node as HorizontalRecipeDefinitionNode;
				// Nodes of any other type are ignored and never monitored.
				if (eNode != null) {
					newNodeSet[eNode] = null;
				}
			}
			// Only nodes that leave the set are switched off, and only new ones are switched on.
			// Nodes in both sets keep monitoring untouched, so they are not restarted.
			foreach (HorizontalRecipeDefinitionNode node in currentNodeSet.Keys) {
				if (!newNodeSet.ContainsKey(node)) {
					node.MonitoringEnabled = false;
				}
			}
			foreach (HorizontalRecipeDefinitionNode node in newNodeSet.Keys) {
				if (!currentNodeSet.ContainsKey(node)) {
					node.MonitoringEnabled = true;
				}
			}
			// A copy of the keys is kept as the baseline for the next call.
			_currentMonitoringNodes = new HorizontalRecipeDefinitionNode[newNodeSet.Count];
			newNodeSet.Keys.CopyTo(_currentMonitoringNodes, 0 );
		}

		/// <summary><para>Raised if no value update events occur but rather one single 'all values changed' event.</para></summary>
		public event EventHandler AllValuesChanged;
		/// <summary><para>Raised if the 'Local, Online (curr.), Diff.' column is changed.</para></summary>
		public event EventHandler VariableChanged;
		/// <summary><para>Raised in Recipe value(s) are changed.</para></summary>
		public event EventHandler RecipeChanged;
		/// <summary><para>Raised if a variable is added to the definition.</para></summary>
		public event EventHandler VariableAdded;
		/// <summary><para>Raised if a variable is removed from the definition.</para></summary>
		public event EventHandler VariableRemoved;

		private void OnAllValuesChanged(EventArgs e) {
			// While any BeginUpdate is still open, the event is dropped rather than queued.
			// EndUpdate raises it once the count reaches zero.
			if (_nUpdateCount == 0) {
				if (AllValuesChanged != null) {
					AllValuesChanged(this, e);
				}
			}
		}

		private void RebuildRecipeColumns(IRecipeList recipes) {
			ClearRecipeColumns();
			AddRecipeColumns(recipes);
		}

		private void AddRecipeColumns(IRecipeList recipes) {
			System.Diagnostics.Debug.Assert(recipes != null);
			foreach (IRecipe recipe in recipes) {
				UnderlyingModel.AddColumn(recipe.Name, System.Windows.Forms.HorizontalAlignment.Left, ColoredLabelTreeTableViewRenderer.Singleton, TextBoxTreeTableViewEditor.TextBox, true);
			}
		}

		private void ClearRecipeColumns() {
			// The constructor adds seven fixed columns (Variable through CurVal), so recipe
			// columns always start at index 7. Changing the fixed column set means changing this
			// number too.
			while (this.UnderlyingModel.ColumnCount > 7) {
				UnderlyingModel.RemoveColumn(7);
			}
		}

		private void EnsureEmptyNode() {
			bool bAppendEmptyNode = true;
			if (Sentinel.ChildCount > 0) {
				// at least one child for sure
				HorizontalRecipeDefinitionNode childNode = Sentinel.GetChild(Sentinel.ChildCount - 1) as HorizontalRecipeDefinitionNode;
				// Every root child is expected to be a HorizontalRecipeDefinitionNode. Another
				// node type here would fail the assert.
				System.Diagnostics.Debug.Assert(childNode != null);
				bAppendEmptyNode = !childNode.IsEmpty;
			}
			if (bAppendEmptyNode) {
				// The new empty node is appended at ChildCount, so it becomes the last child and
				// the sentinel never holds two trailing empty rows.
				UnderlyingModel.InsertRootNode(Sentinel.ChildCount, new HorizontalRecipeDefinitionNode(Sentinel, this));
			}
		}

        /// <summary><para>Descendens of <see cref="HorizontalRecipeDefinitionNode"/> must call this method when
        ///	they need to raise'VariableChanged' event.</para></summary>
        /// <param name="e">Event Data</param>
        public void RaiseVariableChanged(TreeTableModelEventArgs e) {
            if (VariableChanged != null) {
                VariableChanged(this, e);
            }
			// A variable edit can fill the trailing empty row, so a fresh empty row is appended
			// afterwards when needed.
			EnsureEmptyNode();
        }

        /// <summary><para>Descendens of <see cref="HorizontalRecipeDefinitionNode"/> must call this method when
        ///	they need to raise'RecipeChanged' event.</para></summary>
        /// <param name="e">Event Data</param>
        public void RaiseRecipeChanged(TreeTableModelEventArgs e) {
            if (RecipeChanged != null) {
                RecipeChanged(this, e);
            }
        }

        /// <summary><para>Descendens of <see cref="HorizontalRecipeDefinitionNode"/> must call this method when
        ///	they need to raise'VariableAdded' event.</para></summary>
        /// <param name="e">Event Data</param>
		public void RaiseVariableAdded(TreeTableModelEventArgs e) {
            if (VariableAdded != null) {
                VariableAdded(this, e);
            }
			// After an add, the last row may no longer be empty, so the blank entry row is
			// re-established.
			EnsureEmptyNode();
        }

        /// <summary><para>Descendens of <see cref="HorizontalRecipeDefinitionNode"/> must call this method when
        ///	they need to raise'VariableRemoved' event.</para></summary>
        /// <param name="e">Event Data</param>
		public void RaiseVariableRemoved(TreeTableModelEventArgs e) {
            if (VariableRemoved != null) {
                VariableRemoved(this, e);
            }
			// Removing a variable may take away the trailing empty row, so it is restored here.
			EnsureEmptyNode();
        }

		/// <summary><para>Number to text converter according to the 'Current display mode' global option.</para></summary>
		public IConverterToIEC Converter { get { return _currentConverter; } }

		private void AdaptGlobalDisplayMode() {
			int nGlobalDisplayMode = GlobalOptionsHelper.DisplayMode;
			// Any display mode other than binary or hexadecimal falls back to decimal.
			if (nGlobalDisplayMode == (int)DisplayMode.Binary) {
				_currentConverter = s_binaryConverter;
			} else if (nGlobalDisplayMode == (int)DisplayMode.Hexadecimal) {
				_currentConverter = s_hexadecimalConverter;
			} else {
				_currentConverter = s_decimalConverter;
			}
			// Every root row is reported as changed so cells redraw their numbers with the newly
			// selected converter.
			for (int i = 0; i < this.Sentinel.ChildCount; i++) {
				this.RaiseChanged(new TreeTableModelEventArgs(this.Sentinel, i, this.Sentinel.GetChild(i)));
			}
		}

		/// <summary>
		/// Called only when Dispose was never invoked. Passing false skips all managed cleanup,
		/// because other objects may already be finalized.
		/// </summary>
		~HoizontalRecipeDefinitionModel() {
			// A 'finalize' method is absolutely needed if 'IDiposable' 
			// is not called in a derived class.
			Dispose(false);
		}

		private void Dispose(bool bDisposing) {
			if (!_bDisposed) {
				if (bDisposing) {
					// Unsubscribing with a new delegate works because delegates compare equal by
					// target and method. Without this, the shared option storage would keep the
					// model reachable and keep calling it.
					SystemInstances.OptionStorage.OptionChanged -= new OptionEventHandler(OnOptionChanged);
					// Root nodes that implement IDisposable are disposed here, including nodes
					// with monitoring enabled.
					for (int i = 0; i < Sentinel.ChildCount; i++) {
						IDisposable nodeI = Sentinel.GetChild(i) as IDisposable;
						if (nodeI != null) {
							nodeI.Dispose();
						}
					}
					// The flag is set only on the explicit Dispose path. The finalizer path does
					// nothing and leaves it false.
					_bDisposed = true;
				}
			}
		}

		/// <summary><para>Disposes all nodes if not done already.</para></summary>
		public void Dispose() {
			Dispose(true);
			// The finalizer is suppressed because the explicit path has already run.
			System.GC.SuppressFinalize(this);
		}
	}
}
