using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>A host session on a fresh copy of the sample project, as the host program starts it.</summary>
	static class Sample
	{
		public static string ProjectPath
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.project.xml"); }
		}

		public static HostSession Open()
		{
			MessageService.Instance.PromptHandler = null;
			return new HostSession(ProjectPath, null, false);
		}

		public static T Find<T>(Control parent, string stName) where T : Control
		{
			return (T)parent.Controls.Find(stName, true).Single();
		}

		public static IObject Read(HostSession session, string stPath)
		{
			return ObjectManager.Instance.GetObjectToRead(session.ProjectHandle, session.FindObject(stPath)).Object;
		}
	}
}
