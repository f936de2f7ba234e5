using System;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>Save Recipe and Load Recipe. The sample's manager writes the columns variable and value, joined by ":=".</summary>
	public class RecipeFileTests
	{
		const string Defs = "App.RecipeMan.Defs";

		[Fact]
		public void SavedRecipeChangedByHandLoadsIntoTheEditorAndUndoPutsItBack()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			string stFile = Recipes.TempFile();

			// The interactive argument layout (no definition path) as CreateBatchArguments gives it after its dialog.
			session.Command<SaveRecipeFileCommand>().ExecuteBatch(new[] { "5", null, "R1", stFile, "false" });
			Assert.Equal("GVL.iCount:=10\r\nGVL.rTemp:=25.5\r\nGVL.bRun:=TRUE\r\nPLC_PRG.nSpeed:=200\r\n", File.ReadAllText(stFile));

			File.WriteAllText(stFile, File.ReadAllText(stFile).Replace(":=10", ":=42").Replace(":=200", ":=7"));
			session.Command<LoadRecipeFileCommand>().ExecuteBatch(new[] { "5", null, "R1", stFile, "false" });
			Assert.Equal(new[] { "42", "25.5", "TRUE", "7" }, Recipes.EditorValues(editor, 0));

			editor.ExecuteStandardCommand(Guids.EditUndo);
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200" }, Recipes.EditorValues(editor, 0));
		}

		[Fact]
		public void ExactMatchRefusesAFileWithOtherVariablesAndMatchingNamesLoadsTheKnownOnes()
		{
			HostSession session = Sample.Open();
			string stFile = Recipes.TempFile();
			File.WriteAllText(stFile, "GVL.rTemp:=33\r\nGVL.unknown:=1\r\n");
			string[] load = { "4", Defs, "R1", stFile };

			Assert.Throws<InvalidDataException>(() => session.Command<LoadRecipeFileCommand>().ExecuteBatch(load));
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200" }, Recipes.ObjectValues(session, Defs, 0));

			Recipes.Settings(session, s => s.LoadType = RecipeManagerLoadType.MatchSingleValues);
			session.Command<LoadRecipeFileCommand>().ExecuteBatch(load);
			Assert.Equal(new[] { "10", "33", "TRUE", "200" }, Recipes.ObjectValues(session, Defs, 0));
		}

		[Fact]
		public void LoadThroughTheEditorTakesTheVariableDetailsOnlyOfTheColumnsTheListHolds()
		{
			HostSession session = Sample.Open();
			Recipes.Settings(session, s => { s.ColumnList = "0|1|4"; s.TokenSeparator = ";"; });
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			string stFile = Recipes.TempFile();
			session.Command<SaveRecipeFileCommand>().ExecuteBatch(new[] { "5", null, "R2", stFile, "false" });
			Assert.StartsWith("GVL.iCount;20;parts per run\r\n", File.ReadAllText(stFile));

			File.WriteAllText(stFile, File.ReadAllText(stFile).Replace(";20;parts per run", ";21;pieces"));
			session.Command<LoadRecipeFileCommand>().ExecuteBatch(new[] { "5", null, "R2", stFile, "false" });
			editor.Save(true);
			IRecipeVariable2 count = (IRecipeVariable2)((IRecipeDefinitionObject)Sample.Read(session, Defs)).Variables[0];
			Assert.Equal(new[] { "pieces", "Count", "0" }, new[] { count.Comment, count.Name, count.Boundaries.LowerBound });
			Assert.Equal("21", Recipes.ObjectValues(session, Defs, 1)[0]);
		}

		[Fact]
		public void BatchFormsWithoutAFilePathGiveTheFilePathError()
		{
			HostSession session = Sample.Open();
			foreach (IStandardCommand command in new IStandardCommand[] { session.Command<SaveRecipeFileCommand>(), session.Command<LoadRecipeFileCommand>() })
			{
				BatchExecutionException e = Assert.Throws<BatchExecutionException>(() => command.ExecuteBatch(new[] { "3", Defs, "R1" }));
				Assert.EndsWith(Strings.FilePathNecessary_Error, e.Message);
			}
		}
	}

	/// <summary>Helpers of the recipe file, online and upload tests.</summary>
	static class Recipes
	{
		public static string TempFile()
		{
			return Path.Combine(Path.GetTempPath(), "RecipeTest" + Guid.NewGuid().ToString("N") + ".txtrecipe");
		}

		/// <summary>The values of a recipe column in the editor's rows of variables.</summary>
		public static string[] EditorValues(RecipeDefinitionEditor editor, int nRecipe)
		{
			return Array.ConvertAll(Column(editor, BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE + nRecipe), v => (string)v);
		}

		/// <summary>The cells of a column in the editor's rows of variables.</summary>
		public static object[] Column(RecipeDefinitionEditor editor, int nColumn)
		{
			object[] cells = new object[((IRecipeDefinitionObject)editor.GetObjectToRead().Object).Variables.Count];
			for (int i = 0; i < cells.Length; i++)
				cells[i] = editor.RecipeModel.Sentinel.GetChild(i).GetValue(nColumn);
			return cells;
		}

		public static string[] ObjectValues(HostSession session, string stDefinition, int nRecipe)
		{
			IRecipe recipe = ((IRecipeDefinitionObject)Sample.Read(session, stDefinition)).Recipes[nRecipe];
			return Array.ConvertAll(recipe.RecipeValues, v => v.Value);
		}

		/// <summary>Changes the storage settings of the sample's recipe manager.</summary>
		public static void Settings(HostSession session, Action<IRecipeManagerStorageSettings6> change)
		{
			Sample.Modify<IRecipeManObject3>(session.ProjectHandle, session.FindObject("App.RecipeMan"), r => change((IRecipeManagerStorageSettings6)r.StorageSettings));
		}

		/// <summary>Focuses a recipe's cell in the first row, which makes it the editor's selected recipe.</summary>
		public static void SelectRecipe(RecipeDefinitionEditor editor, int nRecipe)
		{
			TreeTableView view = Cells.View(editor);
			view.Nodes[0].Selected = true;
			view.Nodes[0].Focus(BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE + nRecipe);
		}

		/// <summary>Logs the session out and closes its window after a test, as the controller and its logins outlive a session.</summary>
		public class Cleanup : IDisposable
		{
			Form _window;

			public HostSession Session { get; set; }

			/// <summary>A session whose window is a shown form holding the views it opens, as a frame window the plug-in can reach; prompts answer their first option.</summary>
			public HostSession OpenShown(string stProjectPath)
			{
				_window = new Form();
				Session = new HostSession(stProjectPath, _window, false);
				MessageService.Instance.PromptHandler = (stMessage, options) => 0;
				Session.ViewOpened += (s, e) => { e.View.Control.Dock = DockStyle.Fill; _window.Controls.Add(e.View.Control); e.View.Control.BringToFront(); };
				_window.Show();
				return Session;
			}

			public void Dispose()
			{
				if (Session != null)
					Session.Logout();
				if (_window != null)
					_window.Dispose();
			}
		}
	}
}
