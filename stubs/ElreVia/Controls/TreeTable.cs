// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.Controls, the tree-table model side.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	public interface ITreeTableNode
	{
		ITreeTableNode Parent { get; }
		int ChildCount { get; }
		ITreeTableNode GetChild(int nIndex);
		int GetIndex(ITreeTableNode node);
		object GetValue(int nColumnIndex);
		bool IsEditable(int nColumnIndex);
		void SetValue(int nColumnIndex, object value);
	}

	/// <summary>
	/// The columns and nodes a <see cref="TreeTableView"/> shows. The sentinel is the invisible
	/// parent of the root nodes. An event whose Parent is null or the sentinel concerns a root node.
	/// </summary>
	public interface ITreeTableModel
	{
		ITreeTableNode Sentinel { get; }
		int ColumnCount { get; }
		string GetColumnName(int nColumnIndex);
		HorizontalAlignment GetColumnAlignment(int nColumnIndex);
		ITreeTableViewRenderer GetColumnRenderer(int nColumnIndex);
		ITreeTableViewEditor GetColumnEditor(int nColumnIndex);
		bool IsColumnEditable(int nColumnIndex);

		event EventHandler<TreeTableModelEventArgs> Changed;
		event EventHandler<TreeTableModelEventArgs> Inserted;
		event EventHandler<TreeTableModelEventArgs> Removed;
		/// <summary>Columns changed or the root nodes were cleared.</summary>
		event EventHandler StructureChanged;
	}

	public class TreeTableModelEventArgs : EventArgs
	{
		public TreeTableModelEventArgs(ITreeTableNode parent, int nChildIndex, ITreeTableNode child)
		{
			Parent = parent;
			ChildIndex = nChildIndex;
			Child = child;
		}

		public ITreeTableNode Parent { get; private set; }
		public int ChildIndex { get; private set; }
		public ITreeTableNode Child { get; private set; }
	}

	/// <summary>
	/// A model holding its columns and root nodes in lists; the nodes below the roots are the
	/// nodes' own business, which raise <see cref="RaiseInserted"/> and the like for them.
	/// </summary>
	public class DefaultTreeTableModel : ITreeTableModel
	{
		class Column
		{
			public string Name;
			public HorizontalAlignment Alignment;
			public ITreeTableViewRenderer Renderer;
			public ITreeTableViewEditor Editor;
			public bool Editable;
		}

		class SentinelNode : ITreeTableNode
		{
			public readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();

			public ITreeTableNode Parent { get { return null; } }
			public int ChildCount { get { return Children.Count; } }
			public ITreeTableNode GetChild(int nIndex) { return Children[nIndex]; }
			public int GetIndex(ITreeTableNode node) { return Children.IndexOf(node); }
			public object GetValue(int nColumnIndex) { return null; }
			public bool IsEditable(int nColumnIndex) { return false; }
			public void SetValue(int nColumnIndex, object value) { }
		}

		readonly List<Column> _columns = new List<Column>();
		readonly SentinelNode _sentinel = new SentinelNode();

		public event EventHandler<TreeTableModelEventArgs> Changed;
		public event EventHandler<TreeTableModelEventArgs> Inserted;
		public event EventHandler<TreeTableModelEventArgs> Removed;
		public event EventHandler StructureChanged;

		public ITreeTableNode Sentinel { get { return _sentinel; } }
		public int ColumnCount { get { return _columns.Count; } }
		public string GetColumnName(int nColumnIndex) { return _columns[nColumnIndex].Name; }
		public HorizontalAlignment GetColumnAlignment(int nColumnIndex) { return _columns[nColumnIndex].Alignment; }
		public ITreeTableViewRenderer GetColumnRenderer(int nColumnIndex) { return _columns[nColumnIndex].Renderer; }
		public ITreeTableViewEditor GetColumnEditor(int nColumnIndex) { return _columns[nColumnIndex].Editor; }
		public bool IsColumnEditable(int nColumnIndex) { return _columns[nColumnIndex].Editable; }

		public void AddColumn(string stName, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			_columns.Add(new Column { Name = stName, Alignment = alignment, Renderer = renderer, Editor = editor, Editable = bEditable });
			RaiseStructureChanged();
		}

		public void RemoveColumn(int nColumnIndex)
		{
			_columns.RemoveAt(nColumnIndex);
			RaiseStructureChanged();
		}

		public void AddRootNode(ITreeTableNode node)
		{
			InsertRootNode(_sentinel.Children.Count, node);
		}

		public void InsertRootNode(int nIndex, ITreeTableNode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			_sentinel.Children.Insert(nIndex, node);
			RaiseInserted(new TreeTableModelEventArgs(_sentinel, nIndex, node));
		}

		public void RemoveRootNode(ITreeTableNode node)
		{
			int nIndex = _sentinel.Children.IndexOf(node);
			if (nIndex >= 0)
				RemoveRootNode(nIndex);
		}

		public void RemoveRootNode(int nIndex)
		{
			ITreeTableNode node = _sentinel.Children[nIndex];
			_sentinel.Children.RemoveAt(nIndex);
			RaiseRemoved(new TreeTableModelEventArgs(_sentinel, nIndex, node));
		}

		public void ClearRootNodes()
		{
			_sentinel.Children.Clear();
			RaiseStructureChanged();
		}

		public void RaiseChanged(TreeTableModelEventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		public void RaiseInserted(TreeTableModelEventArgs e)
		{
			if (Inserted != null)
				Inserted(this, e);
		}

		public void RaiseRemoved(TreeTableModelEventArgs e)
		{
			if (Removed != null)
				Removed(this, e);
		}

		public void RaiseStructureChanged()
		{
			if (StructureChanged != null)
				StructureChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Base of models that keep their columns and root nodes in a <see cref="DefaultTreeTableModel"/>.
	/// </summary>
	public abstract class AbstractTreeTableModel : ITreeTableModel
	{
		readonly DefaultTreeTableModel _underlying = new DefaultTreeTableModel();

		protected DefaultTreeTableModel UnderlyingModel { get { return _underlying; } }

		public ITreeTableNode Sentinel { get { return _underlying.Sentinel; } }
		public int ColumnCount { get { return _underlying.ColumnCount; } }
		public string GetColumnName(int nColumnIndex) { return _underlying.GetColumnName(nColumnIndex); }
		public HorizontalAlignment GetColumnAlignment(int nColumnIndex) { return _underlying.GetColumnAlignment(nColumnIndex); }
		public ITreeTableViewRenderer GetColumnRenderer(int nColumnIndex) { return _underlying.GetColumnRenderer(nColumnIndex); }
		public ITreeTableViewEditor GetColumnEditor(int nColumnIndex) { return _underlying.GetColumnEditor(nColumnIndex); }
		public bool IsColumnEditable(int nColumnIndex) { return _underlying.IsColumnEditable(nColumnIndex); }

		public event EventHandler<TreeTableModelEventArgs> Changed { add { _underlying.Changed += value; } remove { _underlying.Changed -= value; } }
		public event EventHandler<TreeTableModelEventArgs> Inserted { add { _underlying.Inserted += value; } remove { _underlying.Inserted -= value; } }
		public event EventHandler<TreeTableModelEventArgs> Removed { add { _underlying.Removed += value; } remove { _underlying.Removed -= value; } }
		public event EventHandler StructureChanged { add { _underlying.StructureChanged += value; } remove { _underlying.StructureChanged -= value; } }

		public void RaiseChanged(TreeTableModelEventArgs e) { _underlying.RaiseChanged(e); }
		public void RaiseInserted(TreeTableModelEventArgs e) { _underlying.RaiseInserted(e); }
		public void RaiseRemoved(TreeTableModelEventArgs e) { _underlying.RaiseRemoved(e); }
	}
}
