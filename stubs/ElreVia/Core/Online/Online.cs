// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Online.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
	public interface IOnlineManager
	{
	}

	public interface IOnlineManager13
	{
	}

	public enum OnlineState
	{
	}

	public class OnlineEventArgs : EventArgs
	{
	}

	public class OnlineDownloadEventArgs : EventArgs
	{
	}

	public interface IOnlineVarRef
	{
	}

	public enum VarRefState
	{
	}

	public interface IOnlineDevice3
	{
	}

	public interface IOnlineApplication
	{
	}

	public interface IDirectoryFunctionService
	{
	}

	public interface IFileUpload2
	{
	}

	public interface IFileUpload3
	{
	}

	public class OnlineManagerException : Exception
	{
	}

}
