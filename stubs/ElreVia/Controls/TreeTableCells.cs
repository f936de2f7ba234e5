// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Controls.Controls, the cell renderers and editors of the tree-table view.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
	public enum CellBoundsPortion
	{
		/// <summary>The whole cell, in view client coordinates.</summary>
		Entire,
		/// <summary>The cell without the tree indentation of the first column and the grid lines.</summary>
		ContentArea
	}

	public interface ITreeTableViewRenderer
	{
		/// <summary>Draws a cell's content, background included, into <paramref name="bounds"/>.</summary>
		void DrawCell(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, object value);
	}

	/// <summary>
	/// Edits a cell: <see cref="BeginEdit"/> returns the control the view places over the cell,
	/// <see cref="AcceptEdit"/> returns the value the view writes back to the model node.
	/// </summary>
	public interface ITreeTableViewEditor
	{
		/// <param name="cImmediate">The typed character that started the edit, or '\0'.</param>
		/// <param name="bEditComplete">Set to true when nothing is left to edit; the view then accepts at once.</param>
		Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete);
		object AcceptEdit(TreeTableViewNode node, Control control);
		/// <summary>Whether a click into the focused cell of the selected node starts editing.</summary>
		bool OneClickEdit(TreeTableViewNode node, int nColumnIndex);
	}

	/// <summary>
	/// An editor that keeps a caret position in its control; the view needs nothing more of it.
	/// </summary>
	public interface ITreeTableViewEditor2 : ITreeTableViewEditor
	{
	}

	public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();

		public virtual Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox();
			box.BorderStyle = BorderStyle.FixedSingle;
			box.Font = node.View.Font;
			box.Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.ContentArea);
			box.TextAlign = node.View.Columns[nColumnIndex].TextAlign;
			box.Text = cImmediate != '\0' ? cImmediate.ToString() : Convert.ToString(node.CellValues[nColumnIndex]);
			if (cImmediate == '\0')
				box.SelectAll();
			else
				box.Select(box.Text.Length, 0);
			return box;
		}

		public virtual object AcceptEdit(TreeTableViewNode node, Control control)
		{
			return control.Text;
		}

		public virtual bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			return false;
		}
	}

	/// <summary>
	/// Draws a cell's value as one line of text.
	/// </summary>
	public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
	{
		public static readonly LabelTreeTableViewRenderer NormalString = new LabelTreeTableViewRenderer(false);

		readonly bool _bPathEllipsis;

		/// <param name="bPathEllipsis">Shorten text that does not fit in its middle rather than at its end.</param>
		public LabelTreeTableViewRenderer(bool bPathEllipsis)
		{
			_bPathEllipsis = bPathEllipsis;
		}

		public virtual void DrawCell(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, object value)
		{
			g.FillRectangle(GetBackColorBrush(node, nColumnIndex), bounds);
			Rectangle text = Rectangle.Inflate(bounds, -2, 0);
			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix
				| (_bPathEllipsis ? TextFormatFlags.PathEllipsis : TextFormatFlags.EndEllipsis)
				| TreeTableView.AlignmentFlags(node.View.Columns[nColumnIndex].TextAlign);
			TextRenderer.DrawText(g, GetText(value), node.View.Font, text, node.Selected ? SystemColors.HighlightText : node.View.ForeColor, flags);
		}

		protected virtual string GetText(object value)
		{
			return Convert.ToString(value);
		}

		/// <summary>
		/// The brush the cell is filled with; the caller does not dispose it.
		/// </summary>
		protected virtual Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return node.Selected ? SystemBrushes.Highlight : node.View.BackBrush;
		}
	}
}
