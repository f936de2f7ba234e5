// Stand-in of the ElreVia IDE: the engine, its frame of open views, resources, message service and progress.
// The host program sets Frame.Window and answers prompts with dialogs; without a window (batch runs, tests)
// messages go to the console and prompts to PromptHandler.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
	public class IdeEngine : IEngine3, IResourceManager, IProjectManager, IOEMCustomization
	{
		public static readonly IdeEngine Instance = new IdeEngine();

		public IResourceManager ResourceManager { get { return this; } }
		public IProjectManager Projects { get { return this; } }
		IFrame IEngine.Frame { get { return Frame; } }
		/// <summary>The frame of the open views; null when there is no user interface.</summary>
		public Frame Frame { get; set; }
		IMessageService IEngine.MessageService { get { return MessageService; } }
		public MessageService MessageService { get { return MessageService.Instance; } }
		public IOEMCustomization OEMCustomization { get { return this; } }

		/// <summary>The handle of the primary project, -1 for none.</summary>
		public int PrimaryProjectHandle { get; set; } = -1;

		public IProject PrimaryProject
		{
			get { return ObjectManager.Instance.GetProject(PrimaryProjectHandle); }
		}

		IProject[] IProjectManager.Projects
		{
			get { return ObjectManager.Instance.Projects; }
		}

		public Icon GetIcon(Type type, string stResourceName)
		{
			using (Stream stream = type.Assembly.GetManifestResourceStream(stResourceName))
				return stream == null ? null : new Icon(stream);
		}

		public IProgressCallback StartLengthyOperation()
		{
			return new ProgressCallback();
		}

		public object InvokeInPrimaryThread(Delegate method, object[] args, bool bAsync)
		{
			Form window = Frame == null ? null : Frame.Window;
			if (window != null && window.IsHandleCreated)
				return bAsync ? window.BeginInvoke(method, args) : window.Invoke(method, args);
			return method.DynamicInvoke(args);
		}

		public void UpdateLanguageModel(int nProjectHandle, Guid objectGuid)
		{
		}

		// The OEM customization of this IDE sets no values.
		public bool HasValue(string stSection, string stKey)
		{
			return false;
		}

		public bool GetBoolValue(string stSection, string stKey)
		{
			throw new KeyNotFoundException(stSection + "\\" + stKey);
		}

		public int GetIntValue(string stSection, string stKey)
		{
			throw new KeyNotFoundException(stSection + "\\" + stKey);
		}
	}

	/// <summary>The open views of the host; the view in front is the one the user works in.</summary>
	public class Frame : IFrame9
	{
		readonly List<IView> _views = new List<IView>();

		/// <summary>The host's main window, or null.</summary>
		public Form Window { get; set; }

		/// <summary>Raised when UpdateCaption asks the host to show a view's caption again.</summary>
		public event EventHandler<ViewEventArgs> CaptionChanged;
		/// <summary>Raised when a view asks for its context menu.</summary>
		public event EventHandler<ContextMenuEventArgs> ContextMenuRequested;

		public IView ActiveView { get; set; }

		public IEditorView EditorViewInFront
		{
			get { return ActiveView as IEditorView ?? FrontEditorView; }
		}

		/// <summary>The editor view last brought to front.</summary>
		public IEditorView FrontEditorView { get; private set; }

		public void AddView(IView view)
		{
			_views.Add(view);
			BringToFront(view);
		}

		public void RemoveView(IView view)
		{
			_views.Remove(view);
			if (FrontEditorView == view)
				FrontEditorView = _views.OfType<IEditorView>().LastOrDefault();
			if (ActiveView == view)
				ActiveView = FrontEditorView;
		}

		public void BringToFront(IView view)
		{
			ActiveView = view;
			if (view is IEditorView)
				FrontEditorView = (IEditorView)view;
		}

		public IView[] GetViews()
		{
			return _views.ToArray();
		}

		public Icon GetIconForObject(IMetaObjectStub stub, bool bOpen)
		{
			return null;
		}

		public void UpdateCaption(IView view)
		{
			CaptionChanged?.Invoke(this, new ViewEventArgs(view));
		}

		public void DisplayContextMenu(Guid category, object context, object target, Control control, Point location)
		{
			ContextMenuRequested?.Invoke(this, new ContextMenuEventArgs(control, location));
		}
	}

	public class ViewEventArgs : EventArgs
	{
		public ViewEventArgs(IView view)
		{
			View = view;
		}

		public IView View { get; private set; }
	}

	public class ContextMenuEventArgs : EventArgs
	{
		public ContextMenuEventArgs(Control control, Point location)
		{
			Control = control;
			Location = location;
		}

		public Control Control { get; private set; }
		public Point Location { get; private set; }
	}

	/// <summary>Shows messages and prompts as dialogs over the host window, or on the console without one.</summary>
	public class MessageService : IMessageService4, IMessageServiceWithKeys
	{
		public static readonly MessageService Instance = new MessageService();

		/// <summary>
		/// Answers a prompt: it gets the message and the options and returns the chosen index, or -1
		/// for cancel. Without it a dialog asks the user.
		/// </summary>
		public Func<string, string[], int> PromptHandler { get; set; }

		/// <summary>Raised for each message shown, with its kind ("Error", "Warning", "Information") and text.</summary>
		public event EventHandler<ShownMessageEventArgs> MessageShown;

		public void Error(string stMessage)
		{
			Show("Error", stMessage, MessageBoxIcon.Error);
		}

		public void Warning(string stMessage)
		{
			Show("Warning", stMessage, MessageBoxIcon.Warning);
		}

		public void Information(string stMessage)
		{
			Show("Information", stMessage, MessageBoxIcon.Information);
		}

		public void Error(string stMessage, string stMessageKey, object[] arguments)
		{
			Error(Format(stMessage, arguments));
		}

		public void Information(string stMessage, string stMessageKey, object[] arguments)
		{
			Information(Format(stMessage, arguments));
		}

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey)
		{
			PromptResult[] results;
			switch (choice)
			{
				case PromptChoice.OK: results = new[] { PromptResult.OK }; break;
				case PromptChoice.OKCancel: results = new[] { PromptResult.OK, PromptResult.Cancel }; break;
				case PromptChoice.YesNo: results = new[] { PromptResult.Yes, PromptResult.No }; break;
				default: results = new[] { PromptResult.Yes, PromptResult.No, PromptResult.Cancel }; break;
			}
			int nChosen = Ask(stMessage, results.Select(r => r.ToString()).ToArray(), Array.IndexOf(results, defaultResult), true);
			return nChosen < 0 ? results.Last() : results[nChosen];
		}

		public int MultipleChoicePrompt(string stMessage, string[] options, int nDefault, bool bCancellable, string stMessageKey)
		{
			return Ask(stMessage, options, nDefault, bCancellable);
		}

		static string Format(string stMessage, object[] arguments)
		{
			return arguments == null || arguments.Length == 0 ? stMessage : string.Format(stMessage, arguments);
		}

		void Show(string stKind, string stMessage, MessageBoxIcon icon)
		{
			MessageShown?.Invoke(this, new ShownMessageEventArgs(stKind, stMessage));
			Frame frame = IdeEngine.Instance.Frame;
			if (frame != null && frame.Window != null && PromptHandler == null)
				MessageBox.Show(frame.Window, stMessage, stKind, MessageBoxButtons.OK, icon);
			else
				Console.WriteLine(stKind + ": " + stMessage);
		}

		int Ask(string stMessage, string[] options, int nDefault, bool bCancellable)
		{
			if (PromptHandler != null)
				return PromptHandler(stMessage, options);
			Frame frame = IdeEngine.Instance.Frame;
			if (frame == null || frame.Window == null)
				return nDefault;
			using (Form dialog = new Form { Text = "Prompt", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, MinimizeBox = false, MaximizeBox = false })
			{
				FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(10) };
				panel.Controls.Add(new Label { Text = stMessage, AutoSize = true, MaximumSize = new Size(500, 0) });
				int nChosen = -1;
				for (int i = 0; i < options.Length; i++)
				{
					int nIndex = i;
					Button button = new Button { Text = options[i], AutoSize = true };
					button.Click += (s, e) => { nChosen = nIndex; dialog.Close(); };
					panel.Controls.Add(button);
					if (i == nDefault)
						dialog.AcceptButton = button;
				}
				dialog.Controls.Add(panel);
				dialog.ShowDialog(frame.Window);
				return nChosen < 0 && !bCancellable ? nDefault : nChosen;
			}
		}
	}

	public class ShownMessageEventArgs : EventArgs
	{
		public ShownMessageEventArgs(string stKind, string stText)
		{
			Kind = stKind;
			Text = stText;
		}

		public string Kind { get; private set; }
		public string Text { get; private set; }
	}

	/// <summary>Progress of a lengthy operation; the stand-in shows no progress and is never aborted.</summary>
	public class ProgressCallback : IProgressCallback
	{
		public bool Abortable { get; set; }
		public bool Aborting { get { return false; } }

		public void NextTask(string stTask, int nTotalSteps, string stUnit)
		{
		}

		public void TaskProgress(string stInfo)
		{
		}

		public void TaskProgress(string stInfo, int nSteps)
		{
		}

		public void Finish()
		{
		}
	}
}
