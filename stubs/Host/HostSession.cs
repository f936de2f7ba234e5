// Stand-in of the ElreVia IDE: the host's session. It loads a project file into the object manager, finds
// the plug-in's components by their [TypeGuid], starts its system instances, opens objects in the view of
// the first editor view factory that takes them, runs commands the host's way, logs in and out of the
// simulated controller, and runs batch scripts (with the host's own lines "online login" and "online
// logout"). The window (MainForm) and the tests both work through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.Host
{
	public class HostSession
	{
		/// <summary>The plug-in's assembly file, next to the host.</summary>
		public const string PlugInAssembly = "RecipeManEditor";

		/// <summary>The system instances live as long as the process, as in the IDE; a second session does not start them again.</summary>
		static bool s_bSystemInstancesStarted;

		/// <summary>The view shown in front, as the host's tabs show one view at a time.</summary>
		IView _shown;

		/// <summary>
		/// Starts a session on a project file. window is the host's main window, null for tests; a
		/// batch run has no frame at all, as the IDE without a user interface.
		/// </summary>
		public HostSession(string stProjectPath, Form window, bool bBatch)
		{
			PlugIn = Assembly.Load(PlugInAssembly);
			Frame = new Frame { Window = window };
			IdeEngine.Instance.Frame = bBatch ? null : Frame;
			ProjectHandle = ObjectManager.Instance.LoadProject(ProjectFile.Load(stProjectPath));
			IdeEngine.Instance.PrimaryProjectHandle = ProjectHandle;
			Components = ComponentModel.LoadableTypes(PlugIn)
				.Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(TypeGuidAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
				.ToList();
			Factories = Create<IEditorViewFactory>();
			Commands = Create<ICommand>();
			if (!s_bSystemInstancesStarted)
			{
				s_bSystemInstancesStarted = true;
				foreach (ISystemInstanceRequiresInitialization instance in SystemInstances())
					instance.OnAllSystemInstancesAvailable();
			}
			ObjectManager.Instance.ObjectModified += OnObjectModified;
		}

		public Assembly PlugIn { get; private set; }
		public Frame Frame { get; private set; }
		public int ProjectHandle { get; private set; }
		/// <summary>The plug-in's classes that carry a [TypeGuid].</summary>
		public List<Type> Components { get; private set; }
		public List<IEditorViewFactory> Factories { get; private set; }
		public List<ICommand> Commands { get; private set; }

		public MessageStorage Messages
		{
			get { return MessageStorage.Instance; }
		}

		/// <summary>Raised after a view was opened.</summary>
		public event EventHandler<ViewEventArgs> ViewOpened;

		/// <summary>The open editor views, in the frame's list of views.</summary>
		IEnumerable<IEditorView> Views
		{
			get { return Frame.GetViews().OfType<IEditorView>(); }
		}

		List<T> Create<T>()
		{
			return Components.Where(t => typeof(T).IsAssignableFrom(t)).Select(t => (T)Activator.CreateInstance(t)).ToList();
		}

		/// <summary>One instance of each system instance that wants to be told when all are there.</summary>
		IEnumerable<ISystemInstanceRequiresInitialization> SystemInstances()
		{
			return ComponentModel.LoadableTypes(PlugIn)
				.Where(t => t.IsClass && !t.IsAbstract && typeof(ISystemInstanceRequiresInitialization).IsAssignableFrom(t))
				.Select(t => (ISystemInstanceRequiresInitialization)Activator.CreateInstance(t));
		}

		/// <summary>The guid of the object at a path of names such as "App.RecipeMan.Defs".</summary>
		public Guid FindObject(string stPath)
		{
			Guid[] guids = ObjectManager.Instance.GetAllObjects(ProjectHandle, stPath.Split('.'));
			if (guids.Length != 1)
				throw new ArgumentException("No single object at " + stPath);
			return guids[0];
		}

		/// <summary>Opens an object in the view of the first editor view factory that takes its type; an open view of it is brought to front.</summary>
		public IEditorView Open(Guid objectGuid)
		{
			IEditorView view = Views.FirstOrDefault(v => v.Editor.ObjectGuid == objectGuid && v.Editor.ProjectHandle == ProjectHandle);
			if (view == null)
			{
				Type objectType = ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, objectGuid).ObjectType;
				IEditorViewFactory factory = Factories.FirstOrDefault(f => f.AcceptsObjectType(objectType, new Type[0]));
				if (factory != null)
					view = factory.Create();
				else if (typeof(PouObject).IsAssignableFrom(objectType))
					view = new WatchListView(this, objectGuid);
				else
					return null;
				view.Editor.SetObject(ProjectHandle, objectGuid);
				INotifyOnVisibilityChanged notified = view as INotifyOnVisibilityChanged;
				if (notified != null)
					notified.EnableVisibilityChangeNotification();
				view.Editor.Reload();
				Frame.AddView(view);
				SetOnlineState(view);
				ViewOpened?.Invoke(this, new ViewEventArgs(view));
			}
			BringToFront(view);
			return view;
		}

		/// <summary>Brings a view to front; only the view that was shown and the one now shown are told of their visibility change.</summary>
		public void BringToFront(IView view)
		{
			if (_shown != view && _shown is INotifyOnVisibilityChanged)
				((INotifyOnVisibilityChanged)_shown).OnVisibilityChanged(false);
			bool bChanged = _shown != view;
			_shown = view;
			Frame.BringToFront(view);
			if (bChanged && view is INotifyOnVisibilityChanged)
				((INotifyOnVisibilityChanged)view).OnVisibilityChanged(true);
		}

		/// <summary>Saves the view's changes into its object and closes it.</summary>
		public void Close(IEditorView view)
		{
			view.Editor.Save(true);
			if (_shown == view)
				_shown = null;
			Frame.RemoveView(view);
			view.Control.Dispose();
		}

		/// <summary>Views showing an object that someone else changed read it again.</summary>
		void OnObjectModified(object sender, ObjectModifiedEventArgs e)
		{
			foreach (IEditorView view in Views)
				if (view != e.Editor && view.Editor.ObjectGuid == e.ObjectGuid && view.Editor.ProjectHandle == e.ProjectHandle)
					view.Editor.Reload();
		}

		/// <summary>Runs a command the host's way: CreateBatchArguments (which may ask), then ExecuteBatch unless that gave null.</summary>
		public void Run(IStandardCommand command)
		{
			string[] arguments = command.CreateBatchArguments();
			if (arguments != null)
				command.ExecuteBatch(arguments);
		}

		public void Run(IListCommand command, int nIndex)
		{
			string[] arguments = command.CreateBatchArguments(nIndex);
			if (arguments != null)
				command.ExecuteBatch(arguments);
		}

		public T Command<T>() where T : ICommand
		{
			return Commands.OfType<T>().First();
		}

		/// <summary>The application that holds an object.</summary>
		public Guid ApplicationOf(Guid objectGuid)
		{
			IMetaObjectStub stub = new ObjectManagerUtilities.ObjectManagerUtilities().FindOwningObject(ProjectHandle, objectGuid, typeof(IApplicationObject));
			return stub == null ? Guid.Empty : stub.ObjectGuid;
		}

		public IEnumerable<Guid> Applications
		{
			get
			{
				return ObjectManager.Instance.GetAllObjects(ProjectHandle)
					.Where(g => typeof(IApplicationObject).IsAssignableFrom(ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, g).ObjectType));
			}
		}

		/// <summary>Logs in to every application of the project, starting the controller from the declarations' initial values.</summary>
		public void Login()
		{
			foreach (Guid app in Applications)
				OnlineManager.Instance.Login(app, LanguageModelManager.InitialValues(ProjectHandle, app));
			foreach (IEditorView view in Views)
				SetOnlineState(view);
		}

		public void Logout()
		{
			foreach (Guid app in Applications)
				OnlineManager.Instance.Logout(app);
			foreach (IEditorView view in Views)
				SetOnlineState(view);
		}

		public bool IsOnline
		{
			get { return Applications.Any(a => SimulatedController.Instance.IsLoggedIn(a)); }
		}

		/// <summary>An online view chooses its online state, as the host asks it to after a login or logout.</summary>
		void SetOnlineState(IEditorView view)
		{
			IHasOnlineMode online = view as IHasOnlineMode;
			OnlineState state;
			if (online != null && online.SelectOnlineState(null, out state))
				online.OnlineState = state;
		}

		/// <summary>Loads a second project file for project compare and returns its handle.</summary>
		public int LoadOtherProject(string stProjectPath)
		{
			return ObjectManager.Instance.LoadProject(ProjectFile.Load(stProjectPath));
		}

		/// <summary>
		/// The objects of the open project that the other project holds too and that differ from
		/// it: the plug-in's comparer for the object's type decides, else the generic comparer.
		/// </summary>
		public List<Guid> CompareWith(int nOtherProjectHandle)
		{
			List<Guid> differing = new List<Guid>();
			List<IObjectComparer> comparers = Create<IObjectComparer>();
			GenericObjectComparer genericComparer = new GenericObjectComparer();
			foreach (Guid guid in ObjectManager.Instance.GetAllObjects(ProjectHandle))
			{
				if (!ObjectManager.Instance.ExistsObject(nOtherProjectHandle, guid))
					continue;
				IObject left = ObjectManager.Instance.GetObjectToRead(ProjectHandle, guid).Object;
				IObject right = ObjectManager.Instance.GetObjectToRead(nOtherProjectHandle, guid).Object;
				IObjectComparer comparer = comparers.FirstOrDefault(c => c.AcceptsObjectType(left.GetType(), new Type[0]));
				bool bEqual = comparer != null
					? comparer.CheckEquality(left, right, false, false, true)
					: genericComparer.CheckEqualityGeneric(left, right, false, false, true);
				if (!bEqual)
					differing.Add(guid);
			}
			return differing;
		}

		/// <summary>The diff view of an object in the open project (left) and the other project (right), or null if no factory takes it.</summary>
		public IEmbeddedDiffViewer CreateDiffViewer(Guid objectGuid, int nOtherProjectHandle)
		{
			Type objectType = ObjectManager.Instance.GetMetaObjectStub(ProjectHandle, objectGuid).ObjectType;
			IEmbeddedDiffViewerFactory factory = Create<IEmbeddedDiffViewerFactory>().FirstOrDefault(f => f.AcceptsObjectType(objectType, new Type[0]));
			return factory == null ? null : factory.Create(ProjectHandle, objectGuid, nOtherProjectHandle, objectGuid, false, false, true, "Open project", "Other project");
		}

		/// <summary>Splits a script line into words; double quotes group words, "" is an empty word.</summary>
		public static string[] SplitLine(string stLine)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool bQuoted = false;
			foreach (char c in stLine)
			{
				if (c == '"')
				{
					bQuoted = !bQuoted;
					word = word ?? new StringBuilder();
				}
				else if (char.IsWhiteSpace(c) && !bQuoted)
				{
					if (word != null)
						words.Add(word.ToString());
					word = null;
				}
				else
					(word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null)
				words.Add(word.ToString());
			return words.ToArray();
		}

		/// <summary>The host's own script lines, "online login" and "online logout"; null for any other line.</summary>
		Action HostCommand(string[] words)
		{
			string stLine = string.Join(" ", words).ToLowerInvariant();
			return stLine == "online login" ? Login : stLine == "online logout" ? (Action)Logout : null;
		}

		/// <summary>
		/// Runs each line of a script as a batch command: its first words name the command as its
		/// BatchCommand does, the rest are its arguments. Prints each message added to the message
		/// storage and each error. Returns the number of failed lines.
		/// </summary>
		public int RunBatch(IEnumerable<string> lines, TextWriter output)
		{
			int nErrors = 0;
			EventHandler print = null;
			int nPrinted = Messages.Messages.Length;
			print = (s, e) =>
			{
				KeyValuePair<IMessageCategory, IMessage>[] messages = Messages.Messages;
				for (; nPrinted < messages.Length; nPrinted++)
					output.WriteLine("[" + messages[nPrinted].Key.Text + "] " + messages[nPrinted].Value.Text);
				nPrinted = messages.Length;
			};
			Messages.Changed += print;
			try
			{
				foreach (string stLine in lines)
				{
					string[] words = SplitLine(stLine);
					if (words.Length == 0 || words[0].StartsWith("#"))
						continue;
					Action hostCommand = HostCommand(words);
					ICommand command = Commands.FirstOrDefault(c => c.BatchCommand.Length <= words.Length
						&& c.BatchCommand.Select((w, i) => string.Equals(w, words[i], StringComparison.OrdinalIgnoreCase)).All(b => b));
					try
					{
						if (command == null && hostCommand == null)
							throw new ArgumentException("Unknown command: " + stLine);
						output.WriteLine("> " + stLine);
						if (hostCommand != null)
							hostCommand();
						else
							command.ExecuteBatch(words.Skip(command.BatchCommand.Length).ToArray());
					}
					catch (Exception e)
					{
						nErrors++;
						output.WriteLine("Error: " + e.Message);
					}
				}
			}
			finally
			{
				Messages.Changed -= print;
			}
			return nErrors;
		}
	}
}
