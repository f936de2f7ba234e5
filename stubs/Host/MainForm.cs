// Stand-in of the ElreVia IDE: the host's main window. A project tree, the open views in tabs, a message
// list, and menus with the plug-in's commands, the standard edit commands, online login and logout, and
// project compare.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Host
{
	public class MainForm : Form
	{
		/// <summary>The standard edit commands by their guids (src/Guids.cs of the plug-in).</summary>
		static readonly KeyValuePair<string, Guid>[] EditCommands = new[]
		{
			new KeyValuePair<string, Guid>("Undo", new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}")),
			new KeyValuePair<string, Guid>("Redo", new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}")),
			new KeyValuePair<string, Guid>("Cut", new Guid("{586FB001-60CA-4dd1-A2F9-F9319EE13C95}")),
			new KeyValuePair<string, Guid>("Copy", new Guid("{E76B8E0B-9247-41e7-93D5-80FE36AF9449}")),
			new KeyValuePair<string, Guid>("Paste", new Guid("{73A7678B-2707-44f6-963B-8A4B3C05A331}")),
			new KeyValuePair<string, Guid>("Delete", new Guid("{C5AAECF0-F55A-4864-871E-4584D1CCC9AF}")),
			new KeyValuePair<string, Guid>("Select All", new Guid("{1C36CA5E-E26D-4edc-9AB7-C7D87690C328}")),
		};

		readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
		readonly ListView _messages = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
		readonly MenuStrip _menu = new MenuStrip();
		readonly ContextMenuStrip _contextMenu = new ContextMenuStrip();

		public MainForm(string stProjectPath)
		{
			Text = "ElreVia host";
			Size = new Size(1200, 800);
			Session = new HostSession(stProjectPath, this, false);

			SplitContainer vertical = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, FixedPanel = FixedPanel.Panel2 };
			SplitContainer horizontal = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
			Load += (s, e) => { vertical.SplitterDistance = vertical.Height - 160; horizontal.SplitterDistance = 220; };
			horizontal.Panel1.Controls.Add(_tree);
			horizontal.Panel2.Controls.Add(_tabs);
			vertical.Panel1.Controls.Add(horizontal);
			vertical.Panel2.Controls.Add(_messages);
			Controls.Add(vertical);
			Controls.Add(_menu);
			MainMenuStrip = _menu;
			_messages.Columns.Add("Category", 160);
			_messages.Columns.Add("Message", 900);

			BuildMenus();
			FillTree();
			_tree.NodeMouseDoubleClick += (s, e) => Open((Guid)e.Node.Tag);
			_tabs.SelectedIndexChanged += (s, e) => { if (_tabs.SelectedTab != null) Session.BringToFront((IView)_tabs.SelectedTab.Tag); };
			Session.ViewOpened += (s, e) => AddTab(e.View);
			Session.Frame.CaptionChanged += (s, e) => { TabPage page = PageOf(e.View); if (page != null) page.Text = e.View.Caption; };
			Session.Frame.ContextMenuRequested += (s, e) => ShowContextMenu(e.Control, e.Location);
			Session.Messages.Changed += (s, e) => BeginInvoke(new Action(FillMessages));
		}

		public HostSession Session { get; private set; }

		void FillTree()
		{
			foreach (Guid root in ObjectManager.Instance.GetRootObjects(Session.ProjectHandle))
				_tree.Nodes.Add(TreeNodeOf(root));
			_tree.ExpandAll();
		}

		TreeNode TreeNodeOf(Guid guid)
		{
			IMetaObjectStub stub = ObjectManager.Instance.GetMetaObjectStub(Session.ProjectHandle, guid);
			TreeNode node = new TreeNode(stub.Name) { Tag = guid };
			foreach (Guid child in stub.SubObjectGuids)
				node.Nodes.Add(TreeNodeOf(child));
			return node;
		}

		void FillMessages()
		{
			_messages.Items.Clear();
			foreach (KeyValuePair<IMessageCategory, IMessage> message in Session.Messages.Messages)
				_messages.Items.Add(new ListViewItem(new[] { message.Key.Text, message.Value.Text }));
		}

		public void Open(Guid objectGuid)
		{
			Guard(() =>
			{
				TabPage page = PageOf(Session.Open(objectGuid));
				if (page != null)
					_tabs.SelectedTab = page;
			});
		}

		void AddTab(IView view)
		{
			TabPage page = new TabPage(view.Caption) { Tag = view };
			view.Control.Dock = DockStyle.Fill;
			page.Controls.Add(view.Control);
			_tabs.TabPages.Add(page);
			_tabs.SelectedTab = page;
		}

		TabPage PageOf(IView view)
		{
			return _tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == view);
		}

		IEditorView Front
		{
			get { return Session.Frame.EditorViewInFront; }
		}

		/// <summary>Runs an action, showing an error it throws as the IDE does.</summary>
		static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				MessageService.Instance.Error(e.Message);
			}
		}

		void BuildMenus()
		{
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add(new ToolStripMenuItem("&Save", null, (s, e) => Guard(() => { if (Front != null) Front.Editor.Save(true); }), Keys.Control | Keys.S));
			file.DropDownItems.Add(new ToolStripMenuItem("&Close editor", null, (s, e) => Guard(CloseFront), Keys.Control | Keys.F4));
			file.DropDownItems.Add(new ToolStripMenuItem("Co&mpare with project...", null, (s, e) => Guard(Compare)));
			file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()));
			_menu.Items.Add(file);

			ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
			foreach (KeyValuePair<string, Guid> command in EditCommands)
			{
				Guid guid = command.Value;
				ToolStripMenuItem item = new ToolStripMenuItem(command.Key, null, (s, e) => Guard(() => { if (Front != null && Front.CanExecuteStandardCommand(guid)) Front.ExecuteStandardCommand(guid); }));
				item.Tag = guid;
				edit.DropDownItems.Add(item);
			}
			edit.DropDownOpening += (s, e) =>
			{
				foreach (ToolStripItem item in edit.DropDownItems)
					item.Enabled = Front != null && Front.CanExecuteStandardCommand((Guid)item.Tag);
			};
			_menu.Items.Add(edit);

			foreach (IGrouping<Guid, ICommand> category in Session.Commands.GroupBy(c => c.Category))
			{
				Type categoryType = Session.Components.FirstOrDefault(t => typeof(ICommandCategory).IsAssignableFrom(t)
					&& ((TypeGuidAttribute)t.GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid == category.Key);
				ICommandCategory categoryObject = categoryType == null ? null : (ICommandCategory)Activator.CreateInstance(categoryType);
				ToolStripMenuItem menu = new ToolStripMenuItem(categoryObject != null ? categoryObject.Text : "Commands");
				menu.DropDownItems.Add(new ToolStripSeparator());
				menu.DropDownOpening += (s, e) => FillCommands(menu.DropDownItems, category, false);
				_menu.Items.Add(menu);
			}

			ToolStripMenuItem online = new ToolStripMenuItem("&Online");
			online.DropDownItems.Add(new ToolStripMenuItem("&Login", null, (s, e) => Guard(Session.Login)));
			online.DropDownItems.Add(new ToolStripMenuItem("Log&out", null, (s, e) => Guard(Session.Logout)));
			online.DropDownOpening += (s, e) =>
			{
				online.DropDownItems[0].Enabled = !Session.IsOnline;
				online.DropDownItems[1].Enabled = Session.IsOnline;
			};
			_menu.Items.Add(online);
		}

		/// <summary>Lists the visible commands, enabled as they say; a list command gets a sub entry per subcommand.</summary>
		void FillCommands(ToolStripItemCollection items, IEnumerable<ICommand> commands, bool bContextMenu)
		{
			items.Clear();
			foreach (ICommand command in commands)
			{
				if (!command.IsVisible(bContextMenu))
					continue;
				ToolStripMenuItem item = new ToolStripMenuItem(command.Name) { ToolTipText = command.ToolTipText, Enabled = command.Enabled };
				IListCommand list = command as IListCommand;
				if (list != null)
				{
					string[] subcommands = list.Subcommands;
					for (int i = 0; i < subcommands.Length; i++)
					{
						int nIndex = i;
						item.DropDownItems.Add(subcommands[i], null, (s, e) => Guard(() => Session.Run(list, nIndex)));
					}
					item.Enabled &= subcommands.Length > 0;
				}
				else
				{
					IStandardCommand standard = (IStandardCommand)command;
					item.Click += (s, e) => Guard(() => Session.Run(standard));
				}
				items.Add(item);
			}
			if (items.Count == 0)
				items.Add(new ToolStripMenuItem("(none)") { Enabled = false });
		}

		void ShowContextMenu(Control control, Point location)
		{
			FillCommands(_contextMenu.Items, Session.Commands, true);
			_contextMenu.Show(control, location);
		}

		void CloseFront()
		{
			IEditorView view = Front;
			if (view == null)
				return;
			TabPage page = PageOf(view);
			Session.Close(view);
			if (page != null)
				_tabs.TabPages.Remove(page);
		}

		/// <summary>Compares the open project with another project file: a list of the objects that differ, and the diff view of the one picked.</summary>
		void Compare()
		{
			string stPath;
			using (OpenFileDialog dialog = new OpenFileDialog { Title = "Compare with project", Filter = "Project files (*.xml)|*.xml|All files|*.*" })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				stPath = dialog.FileName;
			}
			int nOther = Session.LoadOtherProject(stPath);
			Form form = new Form { Text = "Compare with " + stPath, Size = new Size(1100, 650) };
			ListBox objects = new ListBox { Dock = DockStyle.Left, Width = 220 };
			Panel viewerPanel = new Panel { Dock = DockStyle.Fill };
			foreach (Guid guid in Session.CompareWith(nOther))
				objects.Items.Add(new KeyValuePair<string, Guid>(ObjectManager.Instance.GetFullName(Session.ProjectHandle, guid), guid));
			objects.DisplayMember = "Key";
			objects.SelectedIndexChanged += (s, e) => Guard(() =>
			{
				viewerPanel.Controls.Clear();
				ProjectCompare.IEmbeddedDiffViewer viewer = Session.CreateDiffViewer(((KeyValuePair<string, Guid>)objects.SelectedItem).Value, nOther);
				if (viewer != null)
				{
					viewer.Control.Dock = DockStyle.Fill;
					viewerPanel.Controls.Add(viewer.Control);
				}
			});
			form.Controls.Add(viewerPanel);
			form.Controls.Add(objects);
			form.FormClosed += (s, e) => ObjectManager.Instance.CloseProject(nOther);
			form.Show(this);
		}
	}
}
