// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Core, the engine and its frame, resources, message service and
// progress. The host program sets the frame; without a window the engine works on, as in a batch run.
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
	public interface IEngine
	{
		IResourceManager ResourceManager { get; }
		IProjectManager Projects { get; }
		IFrame Frame { get; }
		IMessageService MessageService { get; }
		IOEMCustomization OEMCustomization { get; }
		IProgressCallback StartLengthyOperation();
		object InvokeInPrimaryThread(Delegate method, object[] args, bool bAsync);
	}

	public interface IEngine2 : IEngine
	{
		void UpdateLanguageModel(int nProjectHandle, Guid objectGuid);
	}

	public interface IEngine3 : IEngine2
	{
	}

	public interface IResourceManager
	{
		Icon GetIcon(Type type, string stResourceName);
	}

	public interface IProject
	{
		int Handle { get; }
		string Name { get; }
		/// <summary>The library path of a library project; empty for a project.</summary>
		string Id { get; }
	}

	public interface IProjectManager
	{
		IProject PrimaryProject { get; }
		IProject[] Projects { get; }
	}

	public interface IProgressCallback
	{
		bool Abortable { get; set; }
		bool Aborting { get; }
		void NextTask(string stTask, int nTotalSteps, string stUnit);
		void TaskProgress(string stInfo);
		void TaskProgress(string stInfo, int nSteps);
		void Finish();
	}

	public interface IOEMCustomization
	{
		bool HasValue(string stSection, string stKey);
		bool GetBoolValue(string stSection, string stKey);
		int GetIntValue(string stSection, string stKey);
	}

	public interface IFrame
	{
		IEditorView EditorViewInFront { get; }
		IView ActiveView { get; }
		Icon GetIconForObject(IMetaObjectStub stub, bool bOpen);
		void UpdateCaption(IView view);
		void DisplayContextMenu(Guid category, object context, object target, Control control, Point location);
	}

	public interface IFrame9 : IFrame
	{
		IView[] GetViews();
	}

	/// <summary>The main window of the IDE as a Windows Forms object.</summary>
	public interface IWinFormWrapper : IWin32Window
	{
		Form Form { get; }
	}

	public interface IEditor
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		void SetObject(int nProjectHandle, Guid objectGuid);
		void Reload();
		void Save(bool bCommit);
		IMetaObject GetObjectToRead();
		IMetaObject GetObjectToModify();
	}

	public enum PromptChoice
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}

	public enum PromptResult
	{
		OK,
		Cancel,
		Yes,
		No
	}

	public interface IMessageService
	{
		void Error(string stMessage);
		void Warning(string stMessage);
		void Information(string stMessage);
	}

	public interface IMessageService4 : IMessageService
	{
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey);
		/// <summary>Returns the index of the chosen option, or -1 when cancelled.</summary>
		int MultipleChoicePrompt(string stMessage, string[] options, int nDefault, bool bCancellable, string stMessageKey);
	}

	public interface IMessageServiceWithKeys
	{
		void Error(string stMessage, string stMessageKey, object[] arguments);
		void Information(string stMessage, string stMessageKey, object[] arguments);
	}
}
