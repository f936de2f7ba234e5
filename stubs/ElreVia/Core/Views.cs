// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Views.
using System;

namespace PELTELOR.ElreVia.Core.Views
{
	public interface IEditorView
	{
	}

	public interface IEditorViewFactory
	{
	}

	public interface IModelessEditorViewFactory
	{
	}

	public enum DockingPosition
	{
	}

	public interface INotifyOnVisibilityChanged
	{
	}

	public interface IHasOnlineMode
	{
	}

	public interface IHasOnlineMode2
	{
	}

}
