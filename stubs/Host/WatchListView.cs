// Stand-in of the ElreVia IDE: the view of a global variable list or program, a watch list of its variables
// with their current values while online. Its expressions are the variable names; the plug-in's command that
// adds watched variables to a recipe definition prefixes them with the object's name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.WatchList;

namespace PELTELOR.ElreVia.Host
{
	public class WatchListView : UserControl, IEditorView, IEditor, IHasOnlineMode, IWatchListView8
	{
		readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
		readonly Timer _refresh = new Timer { Interval = 500 };
		readonly Guid _applicationGuid;
		OnlineState _onlineState;

		public WatchListView(HostSession session, Guid objectGuid)
		{
			_applicationGuid = session.ApplicationOf(objectGuid);
			_list.Columns.Add("Expression", 200);
			_list.Columns.Add("Type", 160);
			_list.Columns.Add("Value", 160);
			_list.Columns.Add("Comment", 240);
			Controls.Add(_list);
			_list.MouseUp += (s, e) =>
			{
				if (e.Button == MouseButtons.Right)
					IdeEngine.Instance.Frame.DisplayContextMenu(Guid.Empty, null, null, _list, e.Location);
			};
			_refresh.Tick += (s, e) => ShowValues();
			_refresh.Start();
		}

		/// <summary>The list control, so the host and tests can select and focus its items.</summary>
		public ListView List
		{
			get { return _list; }
		}

		public int ProjectHandle { get; private set; }
		public Guid ObjectGuid { get; private set; }

		public Guid ApplicationGuid
		{
			get { return _applicationGuid; }
		}

		public IEnumerable<string> GetSelectedExpressions(bool bIncludeChildren, out bool bIecConform)
		{
			bIecConform = true;
			return _list.SelectedItems.Cast<ListViewItem>().Select(i => i.Text).ToArray();
		}

		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
		}

		public void Reload()
		{
			_list.Items.Clear();
			PouObject pou = (PouObject)GetObjectToRead().Object;
			foreach (VariableXml variable in pou.Declaration.Variables)
				_list.Items.Add(new ListViewItem(new[] { variable.Name, variable.Type, string.Empty, variable.Comment ?? string.Empty }));
			ShowValues();
		}

		void ShowValues()
		{
			string stPou = GetObjectToRead().Name;
			foreach (ListViewItem item in _list.Items)
			{
				string stValue = _onlineState.OnlineApplication == Guid.Empty ? null : SimulatedController.Instance.Read(_applicationGuid, stPou + "." + item.Text);
				item.SubItems[2].Text = stValue ?? string.Empty;
			}
		}

		public void Save(bool bCommit)
		{
		}

		public IMetaObject GetObjectToRead()
		{
			return ObjectManager.Instance.GetObjectToRead(ProjectHandle, ObjectGuid);
		}

		public IMetaObject GetObjectToModify()
		{
			return null;
		}

		public OnlineState OnlineState
		{
			get { return _onlineState; }
			set
			{
				_onlineState = value;
				if (value.OnlineApplication != Guid.Empty)
				{
					IMetaObjectStub app = ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, value.OnlineApplication);
					IMetaObjectStub logic = ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, app.ParentObjectGuid);
					_onlineState.InstancePath = ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, logic.ParentObjectGuid).Name + "." + app.Name;
				}
				ShowValues();
			}
		}

		public bool SelectOnlineState(IOnlineUIServices uiServices, out OnlineState onlineState)
		{
			onlineState = new OnlineState();
			if (SimulatedController.Instance.IsLoggedIn(_applicationGuid))
				onlineState.OnlineApplication = _applicationGuid;
			return true;
		}

		public IEditor Editor { get { return this; } }
		public Control Control { get { return this; } }
		public Control[] Panes { get { return null; } }
		public string Caption { get { return GetObjectToRead().Name; } }
		public string Description { get { return "Watch list"; } }
		public Icon SmallIcon { get { return null; } }
		public Icon LargeIcon { get { return null; } }
		public DockingPosition DefaultDockingPosition { get { return DockingPosition.Document; } }
		public DockingPosition PossibleDockingPositions { get { return DockingPosition.Document; } }

		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return false;
		}

		public void ExecuteStandardCommand(Guid commandGuid)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_refresh.Dispose();
			base.Dispose(disposing);
		}
	}
}
