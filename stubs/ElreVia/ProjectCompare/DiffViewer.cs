// Stand-in of the ElreVia IDE: the generic diff viewer of project compare.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ProjectCompare
{
	/// <summary>
	/// Shows the left and right trees side by side in one list (left | marker | right), differing lines coloured and marked.
	/// Double-click or the arrow keys expand and collapse. Accept takes the selected difference over through the content
	/// provider (block accept if it can, else single accept); Apply finishes the provider, which writes the accepted changes
	/// into the left object, and compares again.
	/// </summary>
	public class DiffViewer : UserControl, IDiffGenericViewer
	{
		const int MarkerWidth = 90;

		readonly ListView _list = new ListView();
		readonly Button _acceptButton = new Button();
		readonly Button _applyButton = new Button();
		readonly Label _summary = new Label();
		readonly ImageList _images = new ImageList();
		readonly Dictionary<Icon, int> _imageOfIcon = new Dictionary<Icon, int>();
		readonly HashSet<DiffNodePair> _expanded = new HashSet<DiffNodePair>();
		IDiffGenericContentProvider _provider;
		DiffTree _tree;

		public DiffViewer()
		{
			_list.View = View.Details;
			_list.FullRowSelect = true;
			_list.HideSelection = false;
			_list.MultiSelect = false;
			_list.Dock = DockStyle.Fill;
			_list.SmallImageList = _images;
			_list.Columns.Add("");
			_list.Columns.Add("", MarkerWidth);
			_list.Columns.Add("");
			_list.DoubleClick += delegate { Toggle(SelectedPair, null); };
			_list.KeyDown += OnListKeyDown;
			_list.SelectedIndexChanged += delegate { UpdateButtons(); };
			_list.Resize += delegate { SizeColumns(); };

			FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
			_acceptButton.Text = "Accept";
			_acceptButton.Click += delegate { Accept(SelectedPair); };
			_applyButton.Text = "Apply";
			_applyButton.Click += delegate { Finish(true); };
			_summary.AutoSize = true;
			_summary.Margin = new Padding(8, 8, 0, 0);
			bar.Controls.AddRange(new Control[] { _acceptButton, _applyButton, _summary });
			Controls.Add(_list);
			Controls.Add(bar);
			Size = new Size(700, 400);
		}

		public Control Control
		{
			get { return this; }
		}

		public DiffNodePair SelectedPair
		{
			get { return _list.SelectedItems.Count > 0 ? (DiffNodePair)_list.SelectedItems[0].Tag : null; }
			set
			{
				foreach (ListViewItem item in _list.Items)
				{
					item.Selected = item.Tag == value;
					if (item.Selected)
						item.EnsureVisible();
				}
			}
		}

		public void Initialize(IDiffGenericContentProvider provider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			_provider = provider;
			_provider.ParentViewer = this;
			_list.Columns[0].Text = stLeftLabel;
			_list.Columns[2].Text = stRightLabel;
			Compare();
		}

		void Compare()
		{
			_tree = new DiffTree(_provider);
			_expanded.Clear();
			ExpandDifferences(_tree.Root);
			Fill();
		}

		void ExpandDifferences(DiffNodePair pair)
		{
			foreach (DiffNodePair child in pair.Children)
			{
				if ((child.State == DiffState.Modified || child.State == DiffState.ContainsDifferences) && child.Children.Count > 0)
				{
					_expanded.Add(child);
					ExpandDifferences(child);
				}
			}
		}

		public IDiffGenericNodePair GetParentNode(IDiffGenericNode node)
		{
			DiffNodePair pair = _tree.PairOf(node);
			return pair != null ? pair.Parent : null;
		}

		public IDiffGenericNodePair GetParentNode(IDiffGenericNodePair pair)
		{
			return ((DiffNodePair)pair).Parent;
		}

		public IEnumerable<IDiffGenericNodePair> GetChildren(IDiffGenericNodePair pair)
		{
			return ((DiffNodePair)pair).Children;
		}

		/// <summary>The pairs that differ and are not accepted yet, in tree order.</summary>
		public IList<IDiffGenericNodePair> Differences
		{
			get { return _tree.Differences(false).ToList<IDiffGenericNodePair>(); }
		}

		public bool CanAccept(IDiffGenericNodePair pair)
		{
			DiffNodePair diffPair = pair as DiffNodePair;
			if (diffPair == null || diffPair.Accepted || !diffPair.IsDifference)
				return false;
			IDiffGenericContentProviderBlockAccept block = _provider as IDiffGenericContentProviderBlockAccept;
			IDiffGenericContentProviderSingleAccept single = _provider as IDiffGenericContentProviderSingleAccept;
			return block != null && block.CanAcceptBlock(pair) || single != null && single.CanAcceptSingle(pair);
		}

		/// <summary>Records the difference as accepted; the left object changes on Finish(true) (the Apply button).</summary>
		public bool Accept(IDiffGenericNodePair pair)
		{
			if (!CanAccept(pair))
				return false;
			IDiffGenericContentProviderBlockAccept block = _provider as IDiffGenericContentProviderBlockAccept;
			if (block != null && block.CanAcceptBlock(pair))
			{
				foreach (KeyValuePair<IDiffGenericNodePair, bool> accepted in block.AcceptBlock(pair))
				{
					if (accepted.Value)
						MarkAccepted((DiffNodePair)accepted.Key);
				}
			}
			else if (((IDiffGenericContentProviderSingleAccept)_provider).AcceptSingle(pair))
				MarkAccepted((DiffNodePair)pair);
			else
				return false;
			_tree.UpdateStates();
			Fill();
			return true;
		}

		/// <summary>A one-sided pair is taken over with its whole subtree.</summary>
		static void MarkAccepted(DiffNodePair pair)
		{
			pair.Accepted = true;
			if (pair.Left == null || pair.Right == null)
				pair.Children.ForEach(MarkAccepted);
		}

		/// <summary>Finishes the provider's accepting: with bCommit it writes the accepted changes into the left object.</summary>
		public void Finish(bool bCommit)
		{
			IDiffGenericContentProviderFinishAccept finish = _provider as IDiffGenericContentProviderFinishAccept;
			if (finish != null)
				finish.Finish(bCommit);
			if (bCommit)
				Compare();
		}

		void OnListKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Left)
			{
				Toggle(SelectedPair, e.KeyCode == Keys.Right);
				e.Handled = true;
			}
		}

		void Toggle(DiffNodePair pair, bool? bExpand)
		{
			if (pair == null || pair.Children.Count == 0)
				return;
			if (bExpand ?? !_expanded.Contains(pair))
				_expanded.Add(pair);
			else
				_expanded.Remove(pair);
			Fill();
		}

		void Fill()
		{
			DiffNodePair selected = SelectedPair;
			_list.BeginUpdate();
			_list.Items.Clear();
			AddItems(_tree.Root);
			_list.EndUpdate();
			SelectedPair = selected;
			UpdateSummary();
			UpdateButtons();
		}

		void AddItems(DiffNodePair parent)
		{
			foreach (DiffNodePair pair in parent.Children)
			{
				string stIndent = new string(' ', 4 * pair.Depth) + (pair.Children.Count == 0 ? "   " : _expanded.Contains(pair) ? "- " : "+ ");
				ListViewItem item = new ListViewItem(pair.Left != null ? stIndent + pair.Left.GetString() : "");
				item.SubItems.Add(pair.Accepted ? "accepted" : Marker(pair.State));
				item.SubItems.Add(pair.Right != null ? stIndent + pair.Right.GetString() : "");
				item.BackColor = pair.Accepted ? Color.LightSkyBlue : Colour(pair.State);
				item.ImageIndex = ImageOf((pair.Left ?? pair.Right).Icon);
				item.Tag = pair;
				_list.Items.Add(item);
				if (_expanded.Contains(pair))
					AddItems(pair);
			}
		}

		static string Marker(DiffState state)
		{
			switch (state)
			{
				case DiffState.Modified: return "modified";
				case DiffState.Inserted: return "right only";
				case DiffState.Deleted: return "left only";
				case DiffState.ContainsDifferences: return "*";
				default: return "";
			}
		}

		static Color Colour(DiffState state)
		{
			switch (state)
			{
				case DiffState.Modified: return Color.Khaki;
				case DiffState.Inserted: return Color.PaleGreen;
				case DiffState.Deleted: return Color.LightPink;
				default: return SystemColors.Window;
			}
		}

		int ImageOf(Icon icon)
		{
			if (icon == null)
				return -1;
			int index;
			if (!_imageOfIcon.TryGetValue(icon, out index))
			{
				index = _images.Images.Count;
				_images.Images.Add(icon.ToBitmap());
				_imageOfIcon.Add(icon, index);
			}
			return index;
		}

		void UpdateSummary()
		{
			DiffGenericComparisonResult result = DiffGenericComparisonService.Count(_tree.Differences(false));
			_summary.Text = string.Format("{0} modified, {1} right only, {2} left only", result.Modifications, result.Insertions, result.Deletions);
		}

		void UpdateButtons()
		{
			_acceptButton.Enabled = CanAccept(SelectedPair);
			IDiffGenericContentProviderFinishAccept finish = _provider as IDiffGenericContentProviderFinishAccept;
			_applyButton.Enabled = finish != null && finish.IsDirty();
		}

		void SizeColumns()
		{
			int width = Math.Max(50, (_list.ClientSize.Width - MarkerWidth) / 2);
			_list.Columns[0].Width = width;
			_list.Columns[2].Width = width;
		}
	}
}
