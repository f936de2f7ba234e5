using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// Class saves and restores the column widths of a TreeTableView,
	/// if the columns in the TreeTableView does not change.
	/// </summary>
	class ColumnWidthPreservingTreeTableView : TreeTableView
	{
		/// <summary>
		/// Option sub key under the user root that holds the widths. Views given the same sub key
		/// share one stored width list.
		/// </summary>
		private string _SUB_KEY;
		private const string TTV_COLUMN_WIDTHS = "TTVColumnWidths";

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ColumnWidthPreservingTreeTableView"/> class.
		/// </summary>
		public ColumnWidthPreservingTreeTableView(string SUB_KEY)
		{
			_SUB_KEY = SUB_KEY;
			this.KeepColumnWidthsAdjusted = false;
			this.ColumnWidthChanged += new EventHandler(OnTreeTableViewColumnWidthChanged);
		}

		public void SetSubKey(string SUB_KEY)
		{
			_SUB_KEY = SUB_KEY;
		}

		private void OnTreeTableViewColumnWidthChanged(object sender, EventArgs e)
		{
			// mouse button is pressed, when fully dragged
			if ((Control.MouseButtons & MouseButtons.Left) != 0)
			{
				// Only reached while the left button is down. Widths set from code, as in
				// UpdateColumnWidths, are therefore not written back.
				int[] iWidth = new int[this.Columns.Count];
				for (int col = 0; col < iWidth.Length; col++)
				{
					iWidth[col] = this.Columns[col].Width;
				}

				TTVColumnWidths = iWidth;
			}
		}

		/// <summary>
		/// Gets or sets the TreeTableView's column widths fom/to the option storage.
		/// </summary>
		public int[] TTVColumnWidths
		{
			get
			{
				// A missing value, or one stored with another type, gives an empty array, which
				// callers read as nothing stored.
				if (this.OptionKeyUser.HasValue(TTV_COLUMN_WIDTHS, typeof(int[])))
				{
					return (int[])this.OptionKeyUser[TTV_COLUMN_WIDTHS];
				}
				return new int[] { };
			}
			set
			{
				// Null is ignored. An empty array would be stored, and later read back as nothing
				// stored.
				if (value != null)
				{
					this.OptionKeyUser[TTV_COLUMN_WIDTHS] = value;
				}
			}
		}

		/// <summary>
		/// Updates the column widths.
		/// </summary>
		public void UpdateColumnWidths()
		{
			int[] iColumnWidths = this.TTVColumnWidths;

			// column widths is available in option storage
			if (iColumnWidths.Length != 0)
			{
				// Stored widths are applied by position. With 3 stored widths and 5 columns, only
				// the first 3 columns change, and extra stored widths are ignored.
				for (int iCntr = 0; iCntr < this.Columns2.Count; iCntr++)
				{
					// internal msg: Columns2 has fewer columns than were saved earlier
					if (iColumnWidths.Length <= iCntr)
					{
						break;
					}
					this.Columns2[iCntr].Width = iColumnWidths[iCntr];
				}
			}
		}

		/// <summary>
		/// Gets the sub key from the option root user.
		/// </summary>
		IOptionKey OptionKeyUser
		{
			get
			{
				// The key is resolved on every access, so a SetSubKey call affects the very next
				// read or write.
				return APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(_SUB_KEY);
			}
		}
	}
}
