/*
 * Draws current-value cells of a tree-table view: the text comes from ValueData.Text, and when the
 * force indicator is on and the value is forced, a red square with a white "F" is drawn at the
 * cell's left with the text shifted to its right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Draws a ValueData cell of the current value column: its text, and with the force indicator
    /// a red "F" before a forced value.
    /// </summary>
    internal class ValueDataRenderer : LabelTreeTableViewRenderer
    {
        /// <summary>
        /// Shared instance with the indicator on.
        /// </summary>
        public static readonly ValueDataRenderer WithForceIndicator = new ValueDataRenderer(true);

        private readonly bool _bForceIndicator;

        public ValueDataRenderer(bool bForceIndicator)
            : base(false)
        {
            _bForceIndicator = bForceIndicator;
        }

        public override void DrawCell(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, object value)
        {
            ValueData valueData = value as ValueData;
            if (!_bForceIndicator || valueData == null || !valueData.Forced)
            {
                base.DrawCell(g, bounds, node, nColumnIndex, value);
                return;
            }
            // The mark is a square whose side is the smaller of the cell height and the font
            // height, centred vertically 1 pixel from the left; e.g. a 20-pixel cell with a
            // 15-pixel font gives a 15 by 15 mark 2 pixels below the top.
            int nSize = Math.Min(bounds.Height, node.View.Font.Height);
            Rectangle mark = new Rectangle(bounds.Left + 1, bounds.Top + (bounds.Height - nSize) / 2, nSize, nSize);
            // The text is drawn first, into the part of the cell right of the mark, with the width
            // held at 0 or more for narrow cells; the strip left of it is then filled with the
            // cell's back colour, the 1-pixel gap included, and the mark drawn on top.
            base.DrawCell(g, new Rectangle(mark.Right, bounds.Top, Math.Max(0, bounds.Right - mark.Right), bounds.Height), node, nColumnIndex, value);
            g.FillRectangle(GetBackColorBrush(node, nColumnIndex), new Rectangle(bounds.Left, bounds.Top, mark.Right - bounds.Left, bounds.Height));
            g.FillRectangle(Brushes.Red, mark);
            TextRenderer.DrawText(g, "F", node.View.Font, mark, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        protected override string GetText(object value)
        {
            ValueData valueData = value as ValueData;
            // Values that are not ValueData fall back to their plain string form.
            return valueData != null ? valueData.Text : Convert.ToString(value);
        }
    }
}
