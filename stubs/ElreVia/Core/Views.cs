// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Views, the views the host shows and the factories it finds.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.OnlineUI;

namespace PELTELOR.ElreVia.Core.Views
{
	[Flags]
	public enum DockingPosition
	{
		None = 0,
		Document = 1,
		Float = 2
	}

	/// <summary>A window content of the host.</summary>
	public interface IView
	{
		Control Control { get; }
		Control[] Panes { get; }
		string Caption { get; }
		string Description { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		DockingPosition DefaultDockingPosition { get; }
		DockingPosition PossibleDockingPositions { get; }
	}

	/// <summary>A view that edits an object; the host runs the standard edit commands on it.</summary>
	public interface IEditorView : IView
	{
		IEditor Editor { get; }
		bool CanExecuteStandardCommand(Guid commandGuid);
		void ExecuteStandardCommand(Guid commandGuid);
	}

	public interface IEditorViewFactory
	{
		string Name { get; }
		string Description { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
		IEditorView Create();
	}

	public interface IModelessEditorViewFactory : IEditorViewFactory
	{
	}

	/// <summary>A view that the host tells when it is shown or hidden.</summary>
	public interface INotifyOnVisibilityChanged
	{
		void EnableVisibilityChangeNotification();
		void OnVisibilityChanged(bool bVisible);
	}

	/// <summary>A view that can be online: the host sets its OnlineState on login and logout.</summary>
	public interface IHasOnlineMode
	{
		OnlineState OnlineState { get; set; }
		bool SelectOnlineState(IOnlineUIServices uiServices, out OnlineState onlineState);
	}

	public interface IHasOnlineMode2 : IHasOnlineMode
	{
		bool NotifyOnly();
	}
}
