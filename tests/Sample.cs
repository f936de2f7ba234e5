using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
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

		public static RecipeDefinitionEditor OpenEditor(HostSession session, string stPath)
		{
			return (RecipeDefinitionEditor)session.Open(session.FindObject(stPath)).Control;
		}

		/// <summary>Selects rows of the definition editor's tree table and focuses the first, as clicks do.</summary>
		public static void Select(RecipeDefinitionEditor editor, params int[] rows)
		{
			TreeTableView view = Cells.View(editor);
			view.DeselectAll();
			foreach (int nRow in rows)
				view.Nodes[nRow].Selected = true;
			view.Nodes[rows[0]].Focus(0);
		}

		public static IObject Read(HostSession session, string stPath)
		{
			return ObjectManager.Instance.GetObjectToRead(session.ProjectHandle, session.FindObject(stPath)).Object;
		}
	}
}
