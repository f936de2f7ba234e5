// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.Controls.
using System;

namespace PELTELOR.ElreVia.Controls.Controls
{
	public class TreeTableView
	{
	}

	public class TreeTableViewNode
	{
	}

	public class TreeTableViewNodeCollection
	{
	}

	public interface ITreeTableModel
	{
	}

	public interface ITreeTableNode
	{
	}

	public class AbstractTreeTableModel
	{
	}

	public class DefaultTreeTableModel
	{
	}

	public class TreeTableModelEventArgs : EventArgs
	{
	}

	public interface ITreeTableViewEditor
	{
	}

	public interface ITreeTableViewEditor2
	{
	}

	public class TextBoxTreeTableViewEditor
	{
	}

	public class LabelTreeTableViewRenderer
	{
		protected virtual System.Drawing.Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return null;
		}
	}

	public class TreeTableViewDragEventArgs : EventArgs
	{
	}

}
