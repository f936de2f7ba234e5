// Stand-in of the ElreVia IDE: the host program. Host.exe PROJECT [--device-folder DIR] [--batch SCRIPT]
// starts the window on a project file, or runs a batch script on it and exits.
using System;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Host
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			string stProject = null, stScript = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--batch" && i + 1 < args.Length)
					stScript = args[++i];
				else if (args[i] == "--device-folder" && i + 1 < args.Length)
					SimulatedController.Instance.DeviceFolder = Path.GetFullPath(args[++i]);
				else
					stProject = args[i];
			}
			if (stProject == null)
			{
				Console.Error.WriteLine("Usage: Host.exe PROJECT [--device-folder DIR] [--batch SCRIPT]");
				return 2;
			}
			if (stScript != null)
			{
				HostSession session = new HostSession(stProject, null, true);
				return session.RunBatch(File.ReadAllLines(stScript), Console.Out) == 0 ? 0 : 1;
			}
			Application.EnableVisualStyles();
			// An error from the window's own events is shown as the IDE does, and the program goes on.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += (s, e) => MessageService.Instance.Error(e.Exception.Message);
			// Mono lets an error from the key preprocessing leave the message loop, so the loop is run again.
			MainForm form = new MainForm(stProject);
			while (!form.IsDisposed)
			{
				try
				{
					Application.Run(form);
				}
				catch (Exception e)
				{
					MessageService.Instance.Error(e.Message);
				}
			}
			return 0;
		}
	}
}
