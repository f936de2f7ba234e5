// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core.Online, the online manager's interfaces.
using System;
using System.IO;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
	public delegate void AfterApplicationLoginEventHandler(object sender, OnlineEventArgs e);
	public delegate void AfterApplicationDownloadEventHandler(object sender, OnlineEventArgs e);
	public delegate void OnlineVarRefEventHandler(IOnlineVarRef varRef);

	public interface IOnlineManager
	{
		event AfterApplicationLoginEventHandler AfterApplicationLogin;
		/// <summary>The online side of an application, or null if the guid is no application.</summary>
		IOnlineApplication GetApplication(Guid applicationGuid);
		/// <summary>The online side of a device, or null if the guid is no device.</summary>
		object GetOnlineDevice(Guid deviceGuid);
	}

	public interface IOnlineManager13 : IOnlineManager
	{
		event AfterApplicationDownloadEventHandler AfterApplicationDownload2;
	}

	public interface IOnlineApplication
	{
		Guid ApplicationGuid { get; }
		bool IsLoggedIn { get; }
	}

	/// <summary>What an online view shows: the application it is logged in to, and the instance path.</summary>
	public struct OnlineState
	{
		public Guid OnlineApplication;
		public string InstancePath;
	}

	public class OnlineEventArgs : EventArgs
	{
		public OnlineEventArgs(Guid guidObject)
		{
			GuidObject = guidObject;
		}

		public Guid GuidObject { get; private set; }
	}

	public enum KindOfDownloadCommand
	{
		Download,
		OnlineChange
	}

	public class OnlineDownloadEventArgs : OnlineEventArgs
	{
		public OnlineDownloadEventArgs(Guid guidObject, KindOfDownloadCommand kindOf)
			: base(guidObject)
		{
			KindOf = kindOf;
		}

		public KindOfDownloadCommand KindOf { get; private set; }
	}

	public enum VarRefState
	{
		Valid,
		NotAccessible
	}

	/// <summary>A monitored expression of a logged-in application.</summary>
	public interface IOnlineVarRef
	{
		IExpression Expression { get; }
		VarRefState State { get; }
		object Value { get; }
		bool Forced { get; }
		string GetStateMessage();
		event OnlineVarRefEventHandler Changed;
	}

	public interface IOnlineDevice3
	{
		IDirectoryFunctionService CreateDirFunctionService();
		object CreateFileUpload(Stream hostFile, string stRemoteFileName);
		void SharedConnect(object service);
		void SharedDisconnect(object service);
	}

	/// <summary>An entry of a device directory; Flag 0 is a file.</summary>
	public class DirectoryEntry
	{
		public string Name { get; set; }
		public DirectoryEntryFlag Flag { get; set; }
	}

	public enum DirectoryEntryFlag
	{
		File = 0,
		Directory = 1
	}

	public interface IDirectoryFunctionService
	{
		IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bWithFiles);
		DirectoryEntry[] EndGetDirectoryInfo(IAsyncResult asyncResult);
		void CancelGetDirectoryInfo(IAsyncResult asyncResult);
	}

	public enum UploadProgress
	{
		ReadingFileInfo,
		Initialize,
		Upload,
		Final
	}

	public interface IFileUpload2
	{
		IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state);
		void GetProgress(IAsyncResult asyncResult, out UploadProgress progress, out long lLength, out long lTotalLength);
		void EndUpload(IAsyncResult asyncResult);
	}

	public interface IFileUpload3 : IFileUpload2
	{
		void SetHostPath(string stHostPath);
	}

	public class OnlineManagerException : Exception
	{
		public OnlineManagerException(string stMessage)
			: base(stMessage)
		{
		}
	}
}
