// Stand-in of the ElreVia IDE: the online manager over the simulated controller: login and logout of
// applications, monitoring of expressions, and the device's file system (a local folder) for file transfers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Online
{
	public class OnlineManager : IOnlineManager13
	{
		public static readonly OnlineManager Instance = new OnlineManager();

		class Application : IOnlineApplication
		{
			public Guid ApplicationGuid { get; set; }
			public bool IsLoggedIn { get { return SimulatedController.Instance.IsLoggedIn(ApplicationGuid); } }
		}

		public event AfterApplicationLoginEventHandler AfterApplicationLogin;
		public event AfterApplicationDownloadEventHandler AfterApplicationDownload2;

		/// <summary>Logs in to an application, starting the controller's values from the given initial values.</summary>
		public void Login(Guid applicationGuid, IDictionary<string, string> initialValues)
		{
			SimulatedController.Instance.Login(applicationGuid, initialValues);
			AfterApplicationDownload2?.Invoke(this, new OnlineDownloadEventArgs(applicationGuid, KindOfDownloadCommand.Download));
			AfterApplicationLogin?.Invoke(this, new OnlineEventArgs(applicationGuid));
		}

		public void Logout(Guid applicationGuid)
		{
			SimulatedController.Instance.Logout(applicationGuid);
		}

		public IOnlineApplication GetApplication(Guid applicationGuid)
		{
			return applicationGuid == Guid.Empty ? null : new Application { ApplicationGuid = applicationGuid };
		}

		public object GetOnlineDevice(Guid deviceGuid)
		{
			return new OnlineDevice();
		}
	}

	/// <summary>A monitored expression: its value is read from the simulated controller, Changed is raised when it is written.</summary>
	public class OnlineVarRef : IOnlineVarRef, IDisposable
	{
		readonly Guid _applicationGuid;
		readonly string _stKey;

		public OnlineVarRef(Guid applicationGuid, IExpression expression)
		{
			_applicationGuid = applicationGuid;
			Expression = expression;
			_stKey = SimulatedController.Normalize(expression.ToString());
			SimulatedController.Instance.ValueChanged += OnValueChanged;
		}

		public event OnlineVarRefEventHandler Changed;

		public IExpression Expression { get; private set; }
		public bool Forced { get { return false; } }

		/// <summary>The value as an object of the expression's type, or null when it can't be read.</summary>
		public object Value
		{
			get
			{
				string stLiteral = SimulatedController.Instance.Read(_applicationGuid, Expression.ToString());
				IType type = Expression.Type.BaseType ?? Expression.Type;
				return stLiteral == null ? null : ConverterToIEC.ToValue(stLiteral, type.Class);
			}
		}

		public VarRefState State
		{
			get { return SimulatedController.Instance.Read(_applicationGuid, Expression.ToString()) == null ? VarRefState.NotAccessible : VarRefState.Valid; }
		}

		public string GetStateMessage()
		{
			return State == VarRefState.Valid ? string.Empty : "The variable " + Expression + " can't be read";
		}

		void OnValueChanged(object sender, ControllerValueChangedEventArgs e)
		{
			if (e.ApplicationGuid == _applicationGuid && string.Equals(e.Expression, _stKey, StringComparison.OrdinalIgnoreCase))
				Changed?.Invoke(this);
		}

		public void Dispose()
		{
			SimulatedController.Instance.ValueChanged -= OnValueChanged;
		}
	}

	/// <summary>A finished asynchronous operation.</summary>
	class DoneAsyncResult : IAsyncResult
	{
		public DoneAsyncResult(object state, object result)
		{
			AsyncState = state;
			Result = result;
		}

		public object Result { get; private set; }
		public object AsyncState { get; private set; }
		public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
		public bool CompletedSynchronously { get { return true; } }
		public bool IsCompleted { get { return true; } }
	}

	/// <summary>The device side: its files are those of SimulatedController.DeviceFolder.</summary>
	public class OnlineDevice : IOnlineDevice3, IDirectoryFunctionService
	{
		public const string PathPlaceholder = "$IecFilePath$";

		/// <summary>The local path of a device path: the placeholder and a leading slash stand for the device folder.</summary>
		public static string LocalPath(string stDevicePath)
		{
			string stPath = (stDevicePath ?? string.Empty).Replace(PathPlaceholder, string.Empty).TrimStart('/', '\\');
			return Path.Combine(SimulatedController.Instance.DeviceFolder, stPath.Replace('\\', '/'));
		}

		public IDirectoryFunctionService CreateDirFunctionService()
		{
			return this;
		}

		public object CreateFileUpload(Stream hostFile, string stRemoteFileName)
		{
			return new FileUpload(hostFile, LocalPath(stRemoteFileName));
		}

		/// <summary>The shared connections open now: each SharedConnect adds one, each SharedDisconnect takes one away.</summary>
		public static int SharedConnections;

		public void SharedConnect(object service)
		{
			SharedConnections++;
		}

		public void SharedDisconnect(object service)
		{
			SharedConnections--;
		}

		public IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bWithFiles)
		{
			string stLocal = LocalPath(stPath);
			if (!Directory.Exists(stLocal))
				throw new OnlineManagerException("The directory " + stPath + " does not exist on the device");
			DirectoryEntry[] entries = Directory.GetFileSystemEntries(stLocal).Select(p => new DirectoryEntry
			{
				Name = Path.GetFileName(p),
				Flag = Directory.Exists(p) ? DirectoryEntryFlag.Directory : DirectoryEntryFlag.File
			}).Where(e => bWithFiles || e.Flag == DirectoryEntryFlag.Directory).ToArray();
			IAsyncResult result = new DoneAsyncResult(state, entries);
			callback?.Invoke(result);
			return result;
		}

		public DirectoryEntry[] EndGetDirectoryInfo(IAsyncResult asyncResult)
		{
			return (DirectoryEntry[])((DoneAsyncResult)asyncResult).Result;
		}

		public void CancelGetDirectoryInfo(IAsyncResult asyncResult)
		{
		}

		/// <summary>Copies a file of the device into the host's stream.</summary>
		class FileUpload : IFileUpload3
		{
			readonly Stream _hostFile;
			readonly string _stDeviceFile;

			public FileUpload(Stream hostFile, string stDeviceFile)
			{
				_hostFile = hostFile;
				_stDeviceFile = stDeviceFile;
			}

			public void SetHostPath(string stHostPath)
			{
			}

			public IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state)
			{
				using (Stream source = File.OpenRead(_stDeviceFile))
					source.CopyTo(_hostFile);
				_hostFile.Flush();
				IAsyncResult result = new DoneAsyncResult(state, _hostFile.Length);
				callback?.Invoke(result);
				return result;
			}

			public void GetProgress(IAsyncResult asyncResult, out UploadProgress progress, out long lLength, out long lTotalLength)
			{
				progress = UploadProgress.Final;
				lLength = lTotalLength = (long)((DoneAsyncResult)asyncResult).Result;
			}

			public void EndUpload(IAsyncResult asyncResult)
			{
			}
		}
	}
}
