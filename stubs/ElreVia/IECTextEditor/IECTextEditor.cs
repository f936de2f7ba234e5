// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.IECTextEditor, a one-line text editor for IEC expressions
// with an IntelliSense list: after "." the members of what precedes it, on Ctrl+Space the names there.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.IECTextEditor
{
	public delegate void IntelliSenseItemsCallback(string stAccessPath, out Icon[] icons, out string[] texts, out string[] descriptions, out bool bIncludeKeywordsIfAppropriate);

	public interface ISingleLineIECTextEditor
	{
		Control Control { get; }
		string Text { get; set; }
		Color BackColor { get; set; }
		Color ForeColor { get; set; }
		Font Font { get; set; }
		Rectangle Bounds { get; set; }
		int SelectionStart { get; }
		int SelectionLength { get; }
		IInputAssistantCategory[] InputAssistantCategories { get; set; }
		void Select(int nStart, int nLength);
		void SelectAll();
		void SetIntelliSenseItemsCallback(IntelliSenseItemsCallback callback);
	}

	public class SingleLineIECTextEditor : ISingleLineIECTextEditor
	{
		readonly EditBox _textBox = new EditBox { BorderStyle = BorderStyle.None };
		readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		PopupForm _popup;
		IntelliSenseItemsCallback _callback;
		int _nWordStart;

		/// <summary>Takes Enter, Tab and Escape for an open list before the view that holds the box does.</summary>
		class EditBox : TextBox
		{
			public Func<Keys, bool> PopupKey;

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				return PopupKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
			}
		}

		class PopupForm : Form
		{
			protected override bool ShowWithoutActivation => true;

			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x08000080; // WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW
					return cp;
				}
			}
		}

		public SingleLineIECTextEditor()
		{
			_textBox.KeyDown += OnKeyDown;
			_textBox.PopupKey = OnPopupKey;
			_textBox.KeyPress += OnKeyPress;
			_textBox.TextChanged += (sender, e) => { if (PopupVisible) ShowItems(); };
			_textBox.LostFocus += (sender, e) => _textBox.BeginInvoke(new Action(() => { if (!_textBox.Focused && (_popup == null || !_popup.ContainsFocus)) ClosePopup(); }));
			_textBox.Disposed += (sender, e) => { if (_popup != null) _popup.Dispose(); };
			_list.MouseClick += (sender, e) => Accept();
		}

		public Control Control => _textBox;
		public IInputAssistantCategory[] InputAssistantCategories { get; set; }
		public int SelectionStart => _textBox.SelectionStart;
		public int SelectionLength => _textBox.SelectionLength;
		bool PopupVisible => _popup != null && _popup.Visible;

		public string Text
		{
			get { return _textBox.Text; }
			set { _textBox.Text = value; }
		}

		public Color BackColor
		{
			get { return _textBox.BackColor; }
			set { _textBox.BackColor = value; }
		}

		public Color ForeColor
		{
			get { return _textBox.ForeColor; }
			set { _textBox.ForeColor = value; }
		}

		public Font Font
		{
			get { return _textBox.Font; }
			set { _textBox.Font = value; }
		}

		public Rectangle Bounds
		{
			get { return _textBox.Bounds; }
			set { _textBox.Bounds = value; }
		}

		public void Select(int nStart, int nLength)
		{
			_textBox.Select(nStart, nLength);
		}

		public void SelectAll()
		{
			_textBox.SelectAll();
		}

		public void SetIntelliSenseItemsCallback(IntelliSenseItemsCallback callback)
		{
			_callback = callback;
		}

		void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar != '.' || _callback == null)
				return;
			// An open list is refreshed by the TextChanged handler, which setting SelectedText raises at once.
			bool bWasVisible = PopupVisible;
			_textBox.SelectedText = ".";
			e.Handled = true;
			if (!bWasVisible)
				ShowItems();
		}

		void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space && e.Control && _callback != null)
			{
				ShowItems();
				e.Handled = e.SuppressKeyPress = true;
			}
			else if (PopupVisible && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && _list.Items.Count > 0)
			{
				_list.SelectedIndex = Math.Max(0, Math.Min(_list.Items.Count - 1, _list.SelectedIndex + (e.KeyCode == Keys.Up ? -1 : 1)));
				e.Handled = e.SuppressKeyPress = true;
			}
		}

		bool OnPopupKey(Keys keyData)
		{
			if (!PopupVisible || (keyData != Keys.Enter && keyData != Keys.Tab && keyData != Keys.Escape))
				return false;
			if (keyData == Keys.Escape)
				ClosePopup();
			else
				Accept();
			return true;
		}

		/// <summary>Lists the names the callback gives for the access path before the word at the caret that start with that word.</summary>
		void ShowItems()
		{
			string stText = _textBox.Text;
			int nCaret = _textBox.SelectionStart;
			_nWordStart = nCaret;
			while (_nWordStart > 0 && (char.IsLetterOrDigit(stText[_nWordStart - 1]) || stText[_nWordStart - 1] == '_'))
				_nWordStart--;
			int nPathStart = _nWordStart;
			while (nPathStart > 0 && (char.IsLetterOrDigit(stText[nPathStart - 1]) || "_.[], ".IndexOf(stText[nPathStart - 1]) >= 0))
				nPathStart--;
			string stPath = stText.Substring(nPathStart, _nWordStart - nPathStart).Trim();
			stPath = stPath.EndsWith(".") ? stPath.Substring(0, stPath.Length - 1) : string.Empty;
			string stWord = stText.Substring(_nWordStart, nCaret - _nWordStart);
			Icon[] icons;
			string[] texts, descriptions;
			bool bKeywords;
			_callback(stPath, out icons, out texts, out descriptions, out bKeywords);
			string[] matches = (texts ?? new string[0]).Where(t => t.StartsWith(stWord, StringComparison.OrdinalIgnoreCase)).ToArray();
			if (matches.Length == 0)
			{
				ClosePopup();
				return;
			}
			if (_popup == null)
			{
				_popup = new PopupForm { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, TopMost = true };
				_popup.Controls.Add(_list);
			}
			_list.Items.Clear();
			_list.Items.AddRange(matches);
			_list.SelectedIndex = 0;
			_popup.Bounds = new Rectangle(_textBox.PointToScreen(new Point(0, _textBox.Height)), new Size(Math.Max(200, _textBox.Width), Math.Min(10, matches.Length) * _list.ItemHeight + 6));
			if (!_popup.Visible)
			{
				_popup.Show(_textBox.FindForm());
				_textBox.Focus();
			}
		}

		void Accept()
		{
			string stItem = (string)_list.SelectedItem;
			ClosePopup();
			if (stItem != null)
			{
				_textBox.Select(_nWordStart, Math.Max(0, _textBox.SelectionStart - _nWordStart));
				_textBox.SelectedText = stItem;
			}
			_textBox.Focus();
		}

		void ClosePopup()
		{
			if (_popup != null)
				_popup.Hide();
		}
	}
}
