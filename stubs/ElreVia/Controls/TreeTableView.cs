// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.Controls, the owner-drawn tree-table view and its nodes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	public class TreeTableViewEventArgs : EventArgs
	{
		public TreeTableViewEventArgs(TreeTableViewNode node)
		{
			Node = node;
		}

		public TreeTableViewNode Node { get; private set; }
	}

	public class TreeTableViewDragEventArgs : EventArgs
	{
		public TreeTableViewDragEventArgs(TreeTableViewNode node, MouseButtons button)
		{
			Node = node;
			Button = button;
		}

		/// <summary>The node the drag started on; it is selected.</summary>
		public TreeTableViewNode Node { get; private set; }
		public MouseButtons Button { get; private set; }
	}

	public class TreeTableViewNodeCollection : ReadOnlyCollection<TreeTableViewNode>
	{
		internal TreeTableViewNodeCollection(IList<TreeTableViewNode> list)
			: base(list)
		{
		}
	}

	/// <summary>
	/// The selected nodes at the time of the call, in the order they are shown.
	/// </summary>
	public class SelectedTreeTableViewNodeCollection : ReadOnlyCollection<TreeTableViewNode>
	{
		internal SelectedTreeTableViewNodeCollection(IList<TreeTableViewNode> list)
			: base(list)
		{
		}
	}

	public class TreeTableViewColumn
	{
		readonly TreeTableView _view;
		int _nWidth = 100;

		internal TreeTableViewColumn(TreeTableView view)
		{
			_view = view;
		}

		public string Text { get; internal set; }
		public HorizontalAlignment TextAlign { get; internal set; }

		/// <summary>Setting it raises the view's ColumnWidthChanged.</summary>
		public int Width
		{
			get { return _nWidth; }
			set
			{
				value = Math.Max(0, value);
				if (value == _nWidth)
					return;
				_nWidth = value;
				_view.OnColumnWidthChanged();
			}
		}
	}

	/// <summary>
	/// The values of a node's cells, read from the model node.
	/// </summary>
	public class TreeTableViewCellValues
	{
		readonly ITreeTableNode _node;

		internal TreeTableViewCellValues(ITreeTableNode node)
		{
			_node = node;
		}

		public object this[int nColumnIndex] { get { return _node.GetValue(nColumnIndex); } }
	}

	/// <summary>
	/// The view's side of a model node: its place in the tree and its expanded, selected and
	/// focused state.
	/// </summary>
	public class TreeTableViewNode
	{
		readonly TreeTableView _view;
		internal readonly ITreeTableNode ModelNode;
		internal readonly List<TreeTableViewNode> Children = new List<TreeTableViewNode>();
		readonly TreeTableViewNodeCollection _nodes;
		internal TreeTableViewNode ParentNode;
		internal int IndexInParent, Depth, Row = -1;
		internal bool IsExpanded, IsSelected;

		internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode)
		{
			_view = view;
			ModelNode = modelNode;
			_nodes = new TreeTableViewNodeCollection(Children);
		}

		public TreeTableView View { get { return _view; } }

		/// <summary>The parent node, null for a root node.</summary>
		public TreeTableViewNode Parent { get { _view.EnsureBuilt(); return ParentNode; } }
		public TreeTableViewNodeCollection Nodes { get { _view.EnsureBuilt(); return _nodes; } }
		public int Index { get { _view.EnsureBuilt(); return IndexInParent; } }
		public TreeTableViewCellValues CellValues { get { return new TreeTableViewCellValues(ModelNode); } }

		public bool Expanded
		{
			get { return IsExpanded; }
			set { _view.SetExpanded(this, value); }
		}

		/// <summary>Setting it leaves the other nodes' selection alone (unless the view is single-select).</summary>
		public bool Selected
		{
			get { return IsSelected; }
			set { _view.SetSelected(this, value); }
		}

		/// <summary>Whether the node's row is in the scrolled area of the view.</summary>
		public bool Displayed { get { return _view.IsDisplayed(this); } }

		/// <summary>The node of the next row, null for the last row or a hidden node.</summary>
		public TreeTableViewNode NextVisibleNode
		{
			get
			{
				int nRow = _view.GetRowOfNode(this);
				return nRow >= 0 ? _view.GetNodeOfRow(nRow + 1) : null;
			}
		}

		public void Expand()
		{
			_view.SetExpanded(this, true);
		}

		public void Collapse()
		{
			_view.SetExpanded(this, false);
		}

		/// <summary>Makes this node's cell the focused one; the selection is left alone.</summary>
		public void Focus(int nColumnIndex)
		{
			_view.SetFocusedCell(this, nColumnIndex, false);
		}

		public void Focus(int nColumnIndex, bool bEnsureVisible)
		{
			_view.SetFocusedCell(this, nColumnIndex, bEnsureVisible);
		}

		public bool BeginEdit(int nColumnIndex)
		{
			return _view.BeginEdit(this, nColumnIndex, '\0');
		}

		public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion)
		{
			return _view.GetCellBounds(this, nColumnIndex, portion);
		}
	}

	/// <summary>
	/// An owner-drawn tree table: a header with the model's columns, one row per shown node, a tree
	/// in the first column, selection, cell focus and cell editing with the columns' editors. The
	/// view mirrors the model's tree and rebuilds the mirror lazily after the model reports
	/// inserted, removed or restructured nodes.
	/// </summary>
	public class TreeTableView : Control
	{
		sealed class ReferenceComparer : IEqualityComparer<ITreeTableNode>
		{
			public bool Equals(ITreeTableNode a, ITreeTableNode b) { return ReferenceEquals(a, b); }
			public int GetHashCode(ITreeTableNode node) { return RuntimeHelpers.GetHashCode(node); }
		}

		const int PlusMinusSize = 9;

		ITreeTableModel _model;
		readonly List<TreeTableViewColumn> _columns = new List<TreeTableViewColumn>();
		readonly ReadOnlyCollection<TreeTableViewColumn> _columnsView;
		readonly List<TreeTableViewNode> _roots = new List<TreeTableViewNode>();
		readonly List<TreeTableViewNode> _rows = new List<TreeTableViewNode>();
		readonly TreeTableViewNodeCollection _rootCollection;
		Dictionary<ITreeTableNode, TreeTableViewNode> _viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>(new ReferenceComparer());
		bool _bDirty;
		int _nUpdateCount;
		int _nTopRow, _nHOffset;
		Rectangle _rowsArea;
		readonly VScrollBar _vScroll = new VScrollBar();
		readonly HScrollBar _hScroll = new HScrollBar();
		BorderStyle _borderStyle = BorderStyle.Fixed3D;
		SolidBrush _backBrush;

		TreeTableViewNode _focused, _anchor;
		int _nFocusedColumn = -1;

		Control _editControl;
		TreeTableViewNode _editNode;
		int _nEditColumn;
		ITreeTableViewEditor _editor;

		TreeTableViewNode _downNode;
		Point _ptDown;
		bool _bDragRaised, _bSelectOnUp;
		int _nResizeColumn = -1, _nResizeStartX, _nResizeStartWidth;

		public TreeTableView()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_rootCollection = new TreeTableViewNodeCollection(_roots);
			_columnsView = _columns.AsReadOnly();
			BackColor = SystemColors.Window;
			AllowDrop = true;
			_vScroll.Visible = _hScroll.Visible = false;
			_vScroll.TabStop = _hScroll.TabStop = false;
			_vScroll.Scroll += delegate { AcceptEdit(); };
			_hScroll.Scroll += delegate { AcceptEdit(); };
			_vScroll.ValueChanged += delegate { SetTopRow(_vScroll.Value); };
			_hScroll.ValueChanged += delegate { SetHOffset(_hScroll.Value); };
			Controls.Add(_vScroll);
			Controls.Add(_hScroll);
		}

		#region Settings

		public bool GridLines { get; set; }
		/// <summary>None hides the header; the header never sorts.</summary>
		public ColumnHeaderStyle HeaderStyle { get; set; } = ColumnHeaderStyle.Clickable;
		public bool ImmediateEdit { get; set; }
		public int Indent { get; set; } = 16;
		public bool MultiSelect { get; set; }
		public bool OpenEditOnDblClk { get; set; }
		public bool ReadOnly { get; set; }
		public bool Scrollable { get; set; } = true;
		public bool ShowPlusMinus { get; set; } = true;
		/// <summary>Whether root nodes get a plus/minus box, i.e. are indented one level.</summary>
		public bool ShowRootLines { get; set; } = true;
		public bool ToggleOnDblClk { get; set; }

		// Settings this plain view takes but does not act upon: it draws no tree lines, keeps the
		// columns in their order and widths, and has no incremental search.
		public bool AllowColumnReorder { get; set; }
		public bool AutoRestoreSelection { get; set; }
		public bool DoNotShrinkColumnsAutomatically { get; set; }
		public bool ForceFocusOnClick { get; set; }
		public bool KeepColumnWidthsAdjusted { get; set; }
		public bool NoSearchStrings { get; set; }
		public bool OnlyWhenFocused { get; set; }
		public bool ShowLines { get; set; }

		public BorderStyle BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; UpdateLayout(); Invalidate(); }
		}

		#endregion

		public event EventHandler ColumnWidthChanged;
		/// <summary>The user drags selected nodes with the left button.</summary>
		public event EventHandler<TreeTableViewDragEventArgs> NodeDrag;
		public event EventHandler<TreeTableViewEventArgs> AfterExpand;
		public event EventHandler<TreeTableViewEventArgs> AfterCollapse;
		/// <summary>The first shown row or the horizontal offset changed.</summary>
		public event EventHandler Scroll;

		public ITreeTableModel Model
		{
			get { return _model; }
			set
			{
				if (_model == value)
					return;
				CancelEdit();
				if (_model != null)
				{
					_model.Changed -= OnModelChanged;
					_model.Inserted -= OnModelInsertedOrRemoved;
					_model.Removed -= OnModelInsertedOrRemoved;
					_model.StructureChanged -= OnModelStructureChanged;
				}
				_model = value;
				if (_model != null)
				{
					_model.Changed += OnModelChanged;
					_model.Inserted += OnModelInsertedOrRemoved;
					_model.Removed += OnModelInsertedOrRemoved;
					_model.StructureChanged += OnModelStructureChanged;
				}
				_viewNodes.Clear();
				_focused = _anchor = null;
				_nTopRow = 0;
				OnModelStructureChanged(this, EventArgs.Empty);
			}
		}

		public IList<TreeTableViewColumn> Columns { get { return _columnsView; } }
		/// <summary>The same columns as <see cref="Columns"/>.</summary>
		public IList<TreeTableViewColumn> Columns2 { get { return Columns; } }

		/// <summary>The root nodes.</summary>
		public TreeTableViewNodeCollection Nodes { get { EnsureBuilt(); return _rootCollection; } }

		public SelectedTreeTableViewNodeCollection SelectedNodes
		{
			get
			{
				List<TreeTableViewNode> list = new List<TreeTableViewNode>();
				foreach (TreeTableViewNode node in AllNodes())
				{
					if (node.IsSelected)
						list.Add(node);
				}
				return new SelectedTreeTableViewNodeCollection(list);
			}
		}

		/// <summary>The number of rows, i.e. of nodes whose ancestors are all expanded.</summary>
		public int VisibleRowCount { get { EnsureBuilt(); return _rows.Count; } }

		/// <summary>The node of the first row in the scrolled area.</summary>
		public TreeTableViewNode TopNode { get { EnsureBuilt(); return GetNodeOfRow(_nTopRow); } }

		/// <summary>The control of the running edit, null if none.</summary>
		public Control EditControl { get { return _editControl; } }

		internal Brush BackBrush
		{
			get
			{
				if (_backBrush == null || _backBrush.Color != BackColor)
				{
					if (_backBrush != null)
						_backBrush.Dispose();
					_backBrush = new SolidBrush(BackColor);
				}
				return _backBrush;
			}
		}

		int RowHeight { get { return Font.Height + 6; } }
		int HeaderHeight { get { return HeaderStyle == ColumnHeaderStyle.None ? 0 : Font.Height + 8; } }
		int FullRowsShown { get { return Math.Max(1, _rowsArea.Height / RowHeight); } }

		public void BeginUpdate()
		{
			++_nUpdateCount;
		}

		public void EndUpdate()
		{
			_nUpdateCount = Math.Max(0, _nUpdateCount - 1);
			if (_nUpdateCount == 0)
			{
				EnsureBuilt();
				Invalidate();
			}
		}

		public ITreeTableNode GetModelNode(TreeTableViewNode node)
		{
			return node != null ? node.ModelNode : null;
		}

		/// <summary>The view node of a model node, also of one below collapsed nodes; null if it is not in the tree.</summary>
		public TreeTableViewNode GetViewNode(ITreeTableNode modelNode)
		{
			EnsureBuilt();
			TreeTableViewNode node;
			return modelNode != null && _viewNodes.TryGetValue(modelNode, out node) ? node : null;
		}

		/// <summary>The node of the row at a point in client coordinates, or null.</summary>
		public TreeTableViewNode GetNodeAt(int x, int y)
		{
			int nColumn;
			return HitTest(new Point(x, y), out nColumn);
		}

		public TreeTableViewNode GetFocusedNode(out int nColumnIndex)
		{
			EnsureBuilt();
			nColumnIndex = _focused != null ? _nFocusedColumn : -1;
			return _focused;
		}

		public int GetNodeCount(bool bIncludeSubTrees)
		{
			EnsureBuilt();
			if (!bIncludeSubTrees)
				return _roots.Count;
			int n = 0;
			foreach (TreeTableViewNode node in AllNodes())
				n++;
			return n;
		}

		/// <summary>The row of a node, -1 if a collapsed ancestor hides it.</summary>
		public int GetRowOfNode(TreeTableViewNode node)
		{
			EnsureBuilt();
			return node.Row;
		}

		public TreeTableViewNode GetNodeOfRow(int nRow)
		{
			EnsureBuilt();
			return nRow >= 0 && nRow < _rows.Count ? _rows[nRow] : null;
		}

		public void DeselectAll()
		{
			foreach (TreeTableViewNode node in AllNodes())
				node.IsSelected = false;
			Invalidate();
		}

		#region Editing

		/// <summary>
		/// Starts editing a cell with its column's editor, unless the view is read-only or the
		/// column or the model node's cell is not editable.
		/// </summary>
		public bool BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate)
		{
			AcceptEdit();
			EnsureBuilt();
			if (node == null || GetViewNode(node.ModelNode) != node || _model == null || ReadOnly
				|| nColumnIndex < 0 || nColumnIndex >= _columns.Count
				|| !_model.IsColumnEditable(nColumnIndex) || !node.ModelNode.IsEditable(nColumnIndex))
				return false;
			ITreeTableViewEditor editor = _model.GetColumnEditor(nColumnIndex);
			if (editor == null)
				return false;
			SetFocusedCell(node, nColumnIndex, true);
			bool bComplete = false;
			Control control = editor.BeginEdit(node, nColumnIndex, cImmediate, ref bComplete);
			if (control == null)
				return false;
			_editControl = control;
			_editNode = node;
			_nEditColumn = nColumnIndex;
			_editor = editor;
			Controls.Add(control);
			control.BringToFront();
			control.Focus();
			if (!control.ContainsFocus)
				control.SelectNextControl(null, true, true, true, true);
			control.Leave += OnEditControlLeave;
			if (bComplete)
				AcceptEdit();
			return true;
		}

		/// <summary>
		/// Ends the running edit and writes the editor's value to the model node if it differs from
		/// the cell's value.
		/// </summary>
		public void AcceptEdit()
		{
			if (_editControl == null)
				return;
			TreeTableViewNode node = _editNode;
			int nColumn = _nEditColumn;
			object value = _editor.AcceptEdit(node, _editControl);
			EndEdit();
			if (value != null && Convert.ToString(value) != Convert.ToString(node.ModelNode.GetValue(nColumn)))
				node.ModelNode.SetValue(nColumn, value);
		}

		public void CancelEdit()
		{
			if (_editControl != null)
				EndEdit();
		}

		void EndEdit()
		{
			Control control = _editControl;
			bool bHadFocus = control.ContainsFocus;
			_editControl = null;
			_editNode = null;
			_editor = null;
			control.Leave -= OnEditControlLeave;
			Controls.Remove(control);
			control.Dispose();
			if (bHadFocus)
				Focus();
			Invalidate();
		}

		void OnEditControlLeave(object sender, EventArgs e)
		{
			if (sender == _editControl)
				AcceptEdit();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_editControl != null && _editControl.ContainsFocus)
			{
				if (keyData == Keys.Enter || keyData == Keys.Tab)
				{
					AcceptEdit();
					return true;
				}
				if (keyData == Keys.Escape)
				{
					CancelEdit();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion

		#region Node state

		internal void SetSelected(TreeTableViewNode node, bool bSelected)
		{
			if (bSelected && !MultiSelect)
				DeselectAll();
			// As in a framework tree view, a selected node is shown: its ancestors expand.
			if (bSelected)
				ExpandAncestors(node);
			node.IsSelected = bSelected;
			Invalidate();
		}

		internal void SetFocusedCell(TreeTableViewNode node, int nColumnIndex, bool bEnsureVisible)
		{
			if (_editControl != null && (_editNode != node || _nEditColumn != nColumnIndex))
				AcceptEdit();
			_focused = _anchor = node;
			_nFocusedColumn = nColumnIndex;
			if (bEnsureVisible)
				EnsureVisible(node, nColumnIndex);
			Invalidate();
		}

		internal void SetExpanded(TreeTableViewNode node, bool bExpand)
		{
			EnsureBuilt();
			if (node.IsExpanded == bExpand)
				return;
			AcceptEdit();
			node.IsExpanded = bExpand;
			if (!bExpand)
			{
				foreach (TreeTableViewNode child in AllNodes(node.Children))
				{
					child.IsSelected = false;
					if (child == _focused)
						_focused = _anchor = node;
				}
			}
			RebuildRows();
			Invalidate();
			EventHandler<TreeTableViewEventArgs> handler = bExpand ? AfterExpand : AfterCollapse;
			if (handler != null)
				handler(this, new TreeTableViewEventArgs(node));
		}

		void ExpandAncestors(TreeTableViewNode node)
		{
			for (TreeTableViewNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
				SetExpanded(parent, true);
		}

		internal void EnsureVisible(TreeTableViewNode node, int nColumnIndex)
		{
			EnsureBuilt();
			ExpandAncestors(node);
			if (node.Row < 0)
				return;
			if (node.Row < _nTopRow)
				SetTopRow(node.Row);
			else if (node.Row >= _nTopRow + FullRowsShown)
				SetTopRow(node.Row - FullRowsShown + 1);
			if (nColumnIndex >= 0 && nColumnIndex < _columns.Count)
			{
				int nLeft = ColumnLeft(nColumnIndex);
				int nRight = nLeft + _columns[nColumnIndex].Width;
				if (nRight - _nHOffset > _rowsArea.Width)
					SetHOffset(nRight - _rowsArea.Width);
				if (nLeft < _nHOffset)
					SetHOffset(nLeft);
			}
		}

		internal bool IsDisplayed(TreeTableViewNode node)
		{
			EnsureBuilt();
			return node.Row >= _nTopRow && (node.Row - _nTopRow) * RowHeight < _rowsArea.Height;
		}

		internal Rectangle GetCellBounds(TreeTableViewNode node, int nColumnIndex, CellBoundsPortion portion)
		{
			EnsureBuilt();
			if (node.Row < 0 || nColumnIndex < 0 || nColumnIndex >= _columns.Count)
				return Rectangle.Empty;
			Rectangle r = new Rectangle(_rowsArea.Left - _nHOffset + ColumnLeft(nColumnIndex),
				_rowsArea.Top + (node.Row - _nTopRow) * RowHeight, _columns[nColumnIndex].Width, RowHeight);
			if (portion == CellBoundsPortion.ContentArea)
			{
				int nIndent = nColumnIndex == 0 ? Math.Min(TreeIndent(node), r.Width) : 0;
				r = new Rectangle(r.X + nIndent, r.Y, Math.Max(0, r.Width - nIndent - 1), r.Height - 1);
			}
			return r;
		}

		internal void OnColumnWidthChanged()
		{
			AcceptEdit();
			UpdateLayout();
			Invalidate();
			if (ColumnWidthChanged != null)
				ColumnWidthChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Mirror of the model

		void OnModelStructureChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnModelStructureChanged), sender, e);
				return;
			}
			int nCount = _model != null ? _model.ColumnCount : 0;
			if (_columns.Count > nCount)
				_columns.RemoveRange(nCount, _columns.Count - nCount);
			while (_columns.Count < nCount)
				_columns.Add(new TreeTableViewColumn(this));
			for (int i = 0; i < nCount; i++)
			{
				_columns[i].Text = _model.GetColumnName(i);
				_columns[i].TextAlign = _model.GetColumnAlignment(i);
			}
			ModelTreeChanged();
		}

		void OnModelInsertedOrRemoved(object sender, TreeTableModelEventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new EventHandler<TreeTableModelEventArgs>(OnModelInsertedOrRemoved), sender, e);
			else
				ModelTreeChanged();
		}

		void OnModelChanged(object sender, TreeTableModelEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<TreeTableModelEventArgs>(OnModelChanged), sender, e);
				return;
			}
			// A node may have got or lost children without telling.
			TreeTableViewNode node;
			if (e.Child != null && _viewNodes.TryGetValue(e.Child, out node) && node.Children.Count != e.Child.ChildCount)
				_bDirty = true;
			if (_nUpdateCount == 0)
				Invalidate();
		}

		void ModelTreeChanged()
		{
			_bDirty = true;
			if (_nUpdateCount == 0)
				Invalidate();
		}

		/// <summary>
		/// Rebuilds the mirror of the model's tree if the model reported changes. View nodes of model
		/// nodes still in the tree are kept with their state; the others are dropped.
		/// </summary>
		internal void EnsureBuilt()
		{
			if (!_bDirty)
				return;
			_bDirty = false;
			Dictionary<ITreeTableNode, TreeTableViewNode> old = _viewNodes;
			_viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>(old.Comparer);
			if (_model != null)
				Build(null, _model.Sentinel, _roots, old);
			else
				_roots.Clear();
			if (_focused != null && GetViewNode(_focused.ModelNode) != _focused)
				_focused = null;
			if (_anchor != null && GetViewNode(_anchor.ModelNode) != _anchor)
				_anchor = null;
			RebuildRows();
		}

		void Build(TreeTableViewNode parent, ITreeTableNode modelParent, List<TreeTableViewNode> list, Dictionary<ITreeTableNode, TreeTableViewNode> old)
		{
			list.Clear();
			int nCount = modelParent.ChildCount;
			for (int i = 0; i < nCount; i++)
			{
				ITreeTableNode modelNode = modelParent.GetChild(i);
				TreeTableViewNode node;
				if (modelNode == null || _viewNodes.ContainsKey(modelNode))
					continue;
				if (!old.TryGetValue(modelNode, out node))
					node = new TreeTableViewNode(this, modelNode);
				node.ParentNode = parent;
				node.IndexInParent = list.Count;
				node.Depth = parent != null ? parent.Depth + 1 : 0;
				node.Row = -1;
				_viewNodes[modelNode] = node;
				list.Add(node);
				Build(node, modelNode, node.Children, old);
			}
		}

		void RebuildRows()
		{
			foreach (TreeTableViewNode node in _rows)
				node.Row = -1;
			_rows.Clear();
			AddRows(_roots);
			UpdateLayout();
			PositionEditControl();
		}

		void PositionEditControl()
		{
			if (_editControl == null)
				return;
			if (GetViewNode(_editNode.ModelNode) != _editNode || _editNode.Row < 0)
				CancelEdit();
			else
				_editControl.Location = GetCellBounds(_editNode, _nEditColumn, CellBoundsPortion.ContentArea).Location;
		}

		void AddRows(List<TreeTableViewNode> nodes)
		{
			foreach (TreeTableViewNode node in nodes)
			{
				node.Row = _rows.Count;
				_rows.Add(node);
				if (node.IsExpanded)
					AddRows(node.Children);
			}
		}

		IEnumerable<TreeTableViewNode> AllNodes()
		{
			EnsureBuilt();
			return AllNodes(_roots);
		}

		static IEnumerable<TreeTableViewNode> AllNodes(List<TreeTableViewNode> nodes)
		{
			foreach (TreeTableViewNode node in nodes)
			{
				yield return node;
				foreach (TreeTableViewNode child in AllNodes(node.Children))
					yield return child;
			}
		}

		#endregion

		#region Layout and scrolling

		Rectangle InnerRect
		{
			get
			{
				int nBorder = _borderStyle == BorderStyle.Fixed3D ? 2 : _borderStyle == BorderStyle.FixedSingle ? 1 : 0;
				Rectangle r = ClientRectangle;
				r.Inflate(-nBorder, -nBorder);
				return r;
			}
		}

		int TotalColumnWidth { get { return ColumnLeft(_columns.Count); } }

		int ColumnLeft(int nColumnIndex)
		{
			int x = 0;
			for (int i = 0; i < nColumnIndex; i++)
				x += _columns[i].Width;
			return x;
		}

		int TreeIndent(TreeTableViewNode node)
		{
			return (node.Depth + (ShowRootLines ? 1 : 0)) * Indent;
		}

		void UpdateLayout()
		{
			Rectangle inner = InnerRect;
			int nHeader = HeaderHeight, nVWidth = SystemInformation.VerticalScrollBarWidth, nHHeight = SystemInformation.HorizontalScrollBarHeight;
			bool bV = false, bH = false;
			for (int i = 0; i < 2; i++)
			{
				bV = Scrollable && _rows.Count * RowHeight > inner.Height - nHeader - (bH ? nHHeight : 0);
				bH = Scrollable && TotalColumnWidth > inner.Width - (bV ? nVWidth : 0);
			}
			_rowsArea = new Rectangle(inner.Left, inner.Top + nHeader, Math.Max(0, inner.Width - (bV ? nVWidth : 0)),
				Math.Max(0, inner.Height - nHeader - (bH ? nHHeight : 0)));
			_vScroll.Visible = bV;
			_hScroll.Visible = bH;
			if (bV)
			{
				_vScroll.Bounds = new Rectangle(inner.Right - nVWidth, inner.Top, nVWidth, inner.Height - (bH ? nHHeight : 0));
				_vScroll.Maximum = Math.Max(0, _rows.Count - 1);
				_vScroll.LargeChange = FullRowsShown;
			}
			if (bH)
			{
				_hScroll.Bounds = new Rectangle(inner.Left, inner.Bottom - nHHeight, _rowsArea.Width, nHHeight);
				_hScroll.Maximum = Math.Max(0, TotalColumnWidth - 1);
				_hScroll.LargeChange = Math.Max(1, _rowsArea.Width);
				_hScroll.SmallChange = 20;
			}
			SetTopRow(_nTopRow);
			SetHOffset(_nHOffset);
		}

		void SetTopRow(int nRow)
		{
			nRow = Math.Max(0, Math.Min(nRow, _rows.Count - FullRowsShown));
			if (_vScroll.Visible && _vScroll.Value != nRow)
				_vScroll.Value = nRow;
			if (nRow == _nTopRow)
				return;
			_nTopRow = nRow;
			PositionEditControl();
			Invalidate();
			if (Scroll != null)
				Scroll(this, EventArgs.Empty);
		}

		void SetHOffset(int nOffset)
		{
			nOffset = Math.Max(0, Math.Min(nOffset, TotalColumnWidth - _rowsArea.Width));
			if (_hScroll.Visible && _hScroll.Value != nOffset)
				_hScroll.Value = nOffset;
			if (nOffset == _nHOffset)
				return;
			_nHOffset = nOffset;
			PositionEditControl();
			Invalidate();
			if (Scroll != null)
				Scroll(this, EventArgs.Empty);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateLayout();
			base.OnSizeChanged(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			UpdateLayout();
			base.OnFontChanged(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
			base.OnLostFocus(e);
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureBuilt();
			Graphics g = e.Graphics;
			g.FillRectangle(BackBrush, ClientRectangle);
			if (_borderStyle == BorderStyle.Fixed3D)
				ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
			else if (_borderStyle == BorderStyle.FixedSingle)
				ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
			if (_vScroll.Visible && _hScroll.Visible)
				g.FillRectangle(SystemBrushes.Control, _vScroll.Left, _hScroll.Top, _vScroll.Width, _hScroll.Height);

			int nHeader = HeaderHeight;
			if (nHeader > 0)
			{
				Rectangle header = new Rectangle(_rowsArea.Left, _rowsArea.Top - nHeader, _rowsArea.Width, nHeader);
				g.SetClip(header);
				g.FillRectangle(SystemBrushes.Control, header);
				int x = header.Left - _nHOffset;
				foreach (TreeTableViewColumn column in _columns)
				{
					Rectangle r = new Rectangle(x, header.Top, column.Width, nHeader);
					g.DrawLine(SystemPens.ControlDark, r.Right - 1, r.Top + 2, r.Right - 1, r.Bottom - 3);
					TextRenderer.DrawText(g, column.Text, Font, Rectangle.Inflate(r, -3, 0), ForeColor,
						AlignmentFlags(column.TextAlign) | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
					x += column.Width;
				}
				g.DrawLine(SystemPens.ControlDark, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);
			}

			g.SetClip(_rowsArea);
			int nRowHeight = RowHeight;
			for (int nRow = _nTopRow, y = _rowsArea.Top; nRow < _rows.Count && y < _rowsArea.Bottom; nRow++, y += nRowHeight)
				DrawRow(g, _rows[nRow], y, nRowHeight);
			g.ResetClip();
		}

		void DrawRow(Graphics g, TreeTableViewNode node, int y, int nRowHeight)
		{
			int x = _rowsArea.Left - _nHOffset;
			for (int nColumn = 0; nColumn < _columns.Count; x += _columns[nColumn].Width, nColumn++)
			{
				Rectangle cell = new Rectangle(x, y, _columns[nColumn].Width, nRowHeight);
				if (cell.Right < _rowsArea.Left || cell.Left > _rowsArea.Right || cell.Width == 0)
					continue;
				Rectangle content = GetCellBounds(node, nColumn, CellBoundsPortion.ContentArea);
				if (nColumn == 0)
					DrawTree(g, node, cell);
				object value;
				try
				{
					value = node.ModelNode.GetValue(nColumn);
				}
				catch (Exception ex)
				{
					value = "<" + ex.Message + ">";
				}
				ITreeTableViewRenderer renderer = _model.GetColumnRenderer(nColumn) ?? LabelTreeTableViewRenderer.NormalString;
				if (content.Width > 0)
					renderer.DrawCell(g, content, node, nColumn, value);
				if (GridLines)
				{
					g.DrawLine(SystemPens.ControlLight, cell.Right - 1, cell.Top, cell.Right - 1, cell.Bottom - 1);
					g.DrawLine(SystemPens.ControlLight, cell.Left, cell.Bottom - 1, cell.Right - 1, cell.Bottom - 1);
				}
				if (node == _focused && nColumn == _nFocusedColumn && Focused)
					ControlPaint.DrawFocusRectangle(g, content);
			}
		}

		void DrawTree(Graphics g, TreeTableViewNode node, Rectangle cell)
		{
			int nIndent = TreeIndent(node);
			g.FillRectangle(BackBrush, cell.Left, cell.Top, Math.Min(nIndent, cell.Width), cell.Height);
			Rectangle box = PlusMinusBox(node, cell);
			if (box.IsEmpty)
				return;
			g.FillRectangle(SystemBrushes.Window, box);
			g.DrawRectangle(SystemPens.ControlDark, box);
			int nMidY = box.Top + box.Height / 2, nMidX = box.Left + box.Width / 2;
			g.DrawLine(SystemPens.ControlText, box.Left + 2, nMidY, box.Right - 2, nMidY);
			if (!node.IsExpanded)
				g.DrawLine(SystemPens.ControlText, nMidX, box.Top + 2, nMidX, box.Bottom - 2);
		}

		Rectangle PlusMinusBox(TreeTableViewNode node, Rectangle cell)
		{
			if (!ShowPlusMinus || node.Children.Count == 0 || (node.Depth == 0 && !ShowRootLines))
				return Rectangle.Empty;
			int nCenterX = cell.Left + TreeIndent(node) - Indent / 2;
			int nCenterY = cell.Top + cell.Height / 2;
			return new Rectangle(nCenterX - PlusMinusSize / 2, nCenterY - PlusMinusSize / 2, PlusMinusSize - 1, PlusMinusSize - 1);
		}

		internal static TextFormatFlags AlignmentFlags(HorizontalAlignment align)
		{
			return align == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
				: align == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
		}

		#endregion

		#region Mouse and keyboard

		TreeTableViewNode HitTest(Point pt, out int nColumn)
		{
			EnsureBuilt();
			nColumn = -1;
			if (!_rowsArea.Contains(pt))
				return null;
			int x = pt.X - _rowsArea.Left + _nHOffset;
			for (int i = 0, nLeft = 0; i < _columns.Count; nLeft += _columns[i].Width, i++)
			{
				if (x >= nLeft && x < nLeft + _columns[i].Width)
					nColumn = i;
			}
			return GetNodeOfRow(_nTopRow + (pt.Y - _rowsArea.Top) / RowHeight);
		}

		bool IsOnPlusMinus(TreeTableViewNode node, Point pt)
		{
			if (_columns.Count == 0)
				return false;
			Rectangle cell = GetCellBounds(node, 0, CellBoundsPortion.Entire);
			Rectangle box = PlusMinusBox(node, cell);
			return !box.IsEmpty && pt.X >= box.Left - 3 && pt.X <= box.Right + 3 && pt.Y >= cell.Top && pt.Y < cell.Bottom;
		}

		int ColumnEdgeAt(Point pt)
		{
			if (pt.Y < _rowsArea.Top - HeaderHeight || pt.Y >= _rowsArea.Top)
				return -1;
			int x = _rowsArea.Left - _nHOffset;
			for (int i = 0; i < _columns.Count; i++)
			{
				x += _columns[i].Width;
				if (Math.Abs(pt.X - x) <= 3)
					return i;
			}
			return -1;
		}

		void SelectOnly(TreeTableViewNode node)
		{
			foreach (TreeTableViewNode other in AllNodes())
				other.IsSelected = other == node;
			Invalidate();
		}

		void SelectRange(TreeTableViewNode from, TreeTableViewNode to)
		{
			int nFrom = Math.Min(from.Row, to.Row), nTo = Math.Max(from.Row, to.Row);
			foreach (TreeTableViewNode node in AllNodes())
				node.IsSelected = node.Row >= nFrom && node.Row <= nTo && node.Row >= 0;
			Invalidate();
		}

		/// <summary>Clicks and keys move the focus and the selection together.</summary>
		void MoveFocus(TreeTableViewNode node, int nColumn, Keys modifiers)
		{
			TreeTableViewNode anchor = _anchor;
			bool bShift = MultiSelect && (modifiers & Keys.Shift) != 0 && anchor != null && anchor.Row >= 0;
			bool bControl = MultiSelect && (modifiers & Keys.Control) != 0;
			SetFocusedCell(node, nColumn, true);
			if (bShift)
			{
				SelectRange(anchor, node);
				_anchor = anchor;
			}
			else if (!bControl)
				SelectOnly(node);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			AcceptEdit();
			if (!Focused)
				Focus();
			base.OnMouseDown(e);
			_downNode = null;
			int nColumn = ColumnEdgeAt(e.Location);
			if (e.Button == MouseButtons.Left && nColumn >= 0)
			{
				_nResizeColumn = nColumn;
				_nResizeStartX = e.X;
				_nResizeStartWidth = _columns[nColumn].Width;
				return;
			}
			TreeTableViewNode node = HitTest(e.Location, out nColumn);
			if (node == null)
				return;
			if (nColumn < 0)
				nColumn = _columns.Count - 1;
			if (e.Button == MouseButtons.Left && IsOnPlusMinus(node, e.Location))
			{
				SetExpanded(node, !node.IsExpanded);
				return;
			}
			bool bWasFocusedCell = node == _focused && nColumn == _nFocusedColumn && node.IsSelected;
			if (e.Button == MouseButtons.Right)
			{
				if (!node.IsSelected)
					SelectOnly(node);
				SetFocusedCell(node, nColumn, false);
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;
			_downNode = node;
			_ptDown = e.Location;
			_bDragRaised = false;
			_bSelectOnUp = false;
			if (MultiSelect && (ModifierKeys & Keys.Control) != 0)
			{
				SetFocusedCell(node, nColumn, true);
				node.IsSelected = !node.IsSelected;
			}
			else if (node.IsSelected && ModifierKeys == Keys.None && SelectedNodes.Count > 1)
			{
				// Keep the selection for a drag; a plain click selects the node alone on release.
				SetFocusedCell(node, nColumn, true);
				_bSelectOnUp = true;
			}
			else
				MoveFocus(node, nColumn, ModifierKeys);
			if (bWasFocusedCell && ModifierKeys == Keys.None && _model.GetColumnEditor(nColumn) != null
				&& _model.GetColumnEditor(nColumn).OneClickEdit(node, nColumn))
				BeginEdit(node, nColumn, '\0');
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_nResizeColumn >= 0)
			{
				_columns[_nResizeColumn].Width = Math.Max(8, _nResizeStartWidth + e.X - _nResizeStartX);
				return;
			}
			Cursor = ColumnEdgeAt(e.Location) >= 0 ? Cursors.VSplit : Cursors.Default;
			Size drag = SystemInformation.DragSize;
			if (e.Button == MouseButtons.Left && _downNode != null && !_bDragRaised && _downNode.IsSelected
				&& (Math.Abs(e.X - _ptDown.X) > drag.Width / 2 || Math.Abs(e.Y - _ptDown.Y) > drag.Height / 2))
			{
				_bDragRaised = true;
				_bSelectOnUp = false;
				TreeTableViewNode node = _downNode;
				_downNode = null;
				if (NodeDrag != null)
					NodeDrag(this, new TreeTableViewDragEventArgs(node, e.Button));
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_nResizeColumn >= 0)
				_nResizeColumn = -1;
			else if (_bSelectOnUp && _downNode != null)
				SelectOnly(_downNode);
			_downNode = null;
			_bSelectOnUp = false;
			base.OnMouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			int nColumn;
			TreeTableViewNode node = HitTest(e.Location, out nColumn);
			if (e.Button != MouseButtons.Left || node == null || nColumn < 0 || IsOnPlusMinus(node, e.Location))
				return;
			if (OpenEditOnDblClk && BeginEdit(node, nColumn, '\0'))
				return;
			if (ToggleOnDblClk && node.Children.Count > 0)
				SetExpanded(node, !node.IsExpanded);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			AcceptEdit();
			SetTopRow(_nTopRow - e.Delta / 120 * 3);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			EnsureBuilt();
			if (e.Handled || _rows.Count == 0)
				return;
			TreeTableViewNode node = _focused != null && _focused.Row >= 0 ? _focused : null;
			int nRow = node != null ? node.Row : -1;
			int nColumn = Math.Max(0, Math.Min(_nFocusedColumn, _columns.Count - 1));
			switch (e.KeyCode)
			{
				case Keys.Up:
					nRow--;
					break;
				case Keys.Down:
					nRow++;
					break;
				case Keys.PageUp:
					nRow -= FullRowsShown;
					break;
				case Keys.PageDown:
					nRow += FullRowsShown;
					break;
				case Keys.Home:
					nRow = 0;
					break;
				case Keys.End:
					nRow = _rows.Count - 1;
					break;
				case Keys.Left:
					if (node != null && nColumn == 0 && node.IsExpanded && node.Children.Count > 0)
					{
						SetExpanded(node, false);
						e.Handled = true;
						return;
					}
					if (node != null && nColumn == 0 && node.ParentNode != null)
						nRow = node.ParentNode.Row;
					else
						nColumn--;
					break;
				case Keys.Right:
					if (node != null && nColumn == 0 && !node.IsExpanded && node.Children.Count > 0)
					{
						SetExpanded(node, true);
						e.Handled = true;
						return;
					}
					nColumn++;
					break;
				case Keys.Add:
				case Keys.Subtract:
					if (node != null)
						SetExpanded(node, e.KeyCode == Keys.Add);
					e.Handled = true;
					return;
				case Keys.F2:
					if (node != null)
						BeginEdit(node, nColumn, '\0');
					e.Handled = true;
					return;
				default:
					return;
			}
			e.Handled = true;
			nRow = Math.Max(0, Math.Min(nRow, _rows.Count - 1));
			nColumn = Math.Max(0, Math.Min(nColumn, _columns.Count - 1));
			MoveFocus(_rows[nRow], nColumn, e.Modifiers);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled && ImmediateEdit && _focused != null && !char.IsControl(e.KeyChar)
				&& BeginEdit(_focused, Math.Max(0, _nFocusedColumn), e.KeyChar))
				e.Handled = true;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Model = null;
				if (_backBrush != null)
					_backBrush.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
