/*
 * Logs the sample session into the simulated controller and compares three places: the definition
 * editor's Current Value column, the controller's values read by expression, and the recipes
 * stored in the definition. xUnit creates the class for each test and disposes it afterwards, and
 * the Recipes.Cleanup it holds then logs the session out and closes its window. Tests that need a
 * visible editor use OpenShown, while the batch-only tests hand Sample.Open's session to the
 * cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The definition editor online and the commands that read and write recipes on the simulated controller. The
	/// sample's Defs: GVL.iCount (0..100, initially 5), GVL.rTemp (-10..80, 21.5), GVL.bRun (FALSE), PLC_PRG.nSpeed
	/// (max 1000, 100); R1 = 10, 25.5, TRUE, 200; R2 = 20, 30, FALSE, 2000.
	/// </summary>
	public class OnlineTests : IDisposable
	{
		const string Defs = "App.RecipeMan.Defs";
		/// <summary>
		/// These are the controller's values of the four variables before any write.
		/// </summary>
		static readonly string[] Initial = { "5", "21.5", "FALSE", "100" };
		readonly Recipes.Cleanup _cleanup = new Recipes.Cleanup();

		public void Dispose()
		{
			_cleanup.Dispose();
		}

		[Fact]
		public void EditorMonitorsTheControllerWhileWriteAndReadMoveRecipesAndLogoutClearsTheColumn()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			session.Login();
			Assert.Equal(Initial, CurrentValues(editor));

			// A changed value refreshes its row: the model reports the change to the view.
			int nRefreshed = 0;
			// Counts the change notices for row 0, the GVL.iCount row.
			editor.RecipeModel.Changed += (s, e) => nRefreshed += e.ChildIndex == 0 ? 1 : 0;
			// The controller keys values by application guid and expression.
			SimulatedController.Instance.Write(session.ApplicationOf(session.FindObject(Defs)), "GVL.iCount", "77");
			Assert.Equal("77", CurrentValues(editor)[0]);
			Assert.True(nRefreshed > 0);

			Recipes.SelectRecipe(editor, 0);
			session.Run(session.Command<WriteRecipeCommand>());
			// Writing R1 makes the controller, and so the column, show R1's values.
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200" }, CurrentValues(editor));

			Recipes.SelectRecipe(editor, 1);
			session.Run(session.Command<ReadRecipeCommand>());
			// Reading into R2 puts the controller's values, which are now R1's, into R2's column.
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200" }, Recipes.EditorValues(editor, 1));

			session.Logout();
			Assert.Equal(new[] { "", "", "", "" }, CurrentValues(editor));
		}

		[Fact]
		public void AnEditorHiddenAtLoginGoesOnlineWhenItIsShownAgain()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			// Opening GVL brings its view to the front of the shown window, which hides the
			// definition editor before login.
			session.Open(session.FindObject("App.GVL"));
			session.Login();
			Assert.False(editor.IsOnline);
			// A further notice that it is hidden keeps the adaptation for when it is shown.
			((INotifyOnVisibilityChanged)editor).OnVisibilityChanged(false);
			session.Open(session.FindObject("App.PLC_PRG"));
			session.Open(session.FindObject(Defs));
			Assert.Equal(Initial, CurrentValues(editor));
		}

		[Fact]
		public void ReadAndWriteCommandsAreOfferedOnlyWhileTheEditorIsOnline()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			Recipes.SelectRecipe(editor, 0);
			ReadWriteRecipeCommandBase[] commands = { session.Command<ReadRecipeCommand>(), session.Command<WriteRecipeCommand>(),
				session.Command<LoadWriteRecipeFileCommand>(), session.Command<ReadSaveRecipeFileCommand>() };
			// While offline, none of the four commands is visible.
			Assert.All(commands, c => Assert.False(c.IsVisible(false)));
			session.Login();
			Assert.All(commands, c => Assert.True(c.IsVisible(false) && c.Enabled));
			session.Logout();
			Assert.All(commands, c => Assert.False(c.IsVisible(false)));
		}

		[Fact]
		public void WriteLimitsToMinAndMaxOnlyWhenTheWriteTypeSaysSo()
		{
			HostSession session = _cleanup.Session = Sample.Open();
			session.Login();
			string[] write = { "3", Defs, "R2" };
			session.Command<WriteRecipeCommand>().ExecuteBatch(write);
			// nSpeed's 2000 is limited to its maximum of 1000.
			Assert.Equal(new[] { "20", "30", "FALSE", "1000" }, ControllerValues(session));

			Recipes.Settings(session, s => s.WriteType = RecipeManagerWriteType.DoNotLimitVariables);
			session.Command<WriteRecipeCommand>().ExecuteBatch(write);
			Assert.Equal("2000", ControllerValues(session)[3]);
		}

		[Fact]
		public void ReadAndSaveWritesTheControllerToAFileAndLoadAndWritePutsAFileOnTheController()
		{
			HostSession session = _cleanup.Session = Sample.Open();
			session.Login();
			string stFile = Recipes.TempFile();
			session.Command<ReadSaveRecipeFileCommand>().ExecuteBatch(new[] { "4", Defs, "R1", stFile });
			// Each line is a variable, then ":=", then the controller's value.
			Assert.Equal("GVL.iCount:=5\r\nGVL.rTemp:=21.5\r\nGVL.bRun:=FALSE\r\nPLC_PRG.nSpeed:=100\r\n", File.ReadAllText(stFile));
			// The read also stored the controller's values in R1 itself.
			Assert.Equal(Initial, Recipes.ObjectValues(session, Defs, 0));

			File.WriteAllText(stFile, "GVL.iCount:=55\r\nGVL.rTemp:=40\r\nGVL.bRun:=TRUE\r\nPLC_PRG.nSpeed:=300\r\n");
			session.Command<LoadWriteRecipeFileCommand>().ExecuteBatch(new[] { "5", Defs, "R2", stFile, "true" });
			Assert.Equal(new[] { "55", "40", "TRUE", "300" }, ControllerValues(session));
			// Without modifications the file went through a temporary recipe: R2 is unchanged and no recipe is left over.
			Assert.Equal(new[] { "20", "30", "FALSE", "2000" }, Recipes.ObjectValues(session, Defs, 1));
			Assert.Equal(2, ((IRecipeDefinitionObject)Sample.Read(session, Defs)).Recipes.Count);
		}

		[Fact]
		public void LoadAndWriteWhoseFileDialogIsCancelledWritesNothing()
		{
			HostSession session = _cleanup.Session = Sample.Open();
			session.Login();
			// The "::OpenFileDialog::" path makes the command ask for a file; the callback does
			// nothing with the dialog, which ends cancelled.
			Sample.AnswerDialog<Form>(() => session.Command<LoadWriteRecipeFileCommand>().ExecuteBatch(new[] { "5", Defs, "R2", "::OpenFileDialog::", "false" }), f => { });
			Assert.Equal(Initial, ControllerValues(session));
		}

		[Fact]
		public void LoginToTheApplicationClearsTheRecipeMessages()
		{
			HostSession session = _cleanup.Session = Sample.Open();
			// Adding a recipe posts a message under the recipe category, which the login then
			// removes.
			session.Command<AddRecipeCommand>().ExecuteBatch(new[] { "", Defs, "R3" });
			Assert.Contains(session.Messages.Messages, m => m.Key is RecipeMessageCategory);
			session.Login();
			Assert.DoesNotContain(session.Messages.Messages, m => m.Key is RecipeMessageCategory);
		}

		static string[] CurrentValues(RecipeDefinitionEditor editor)
		{
			// The Current Value cells hold ValueData, whose Text is the shown value.
			return Recipes.Column(editor, BaseRecipeDefinitionNode.COLUMNINDEX_CURVAL).Select(v => ((ValueData)v).Text).ToArray();
		}

		static string[] ControllerValues(HostSession session)
		{
			// Reads the four expressions directly from the controller, bypassing the editor.
			return new[] { "GVL.iCount", "GVL.rTemp", "GVL.bRun", "PLC_PRG.nSpeed" }
				.Select(e => SimulatedController.Instance.Read(session.ApplicationOf(session.FindObject(Defs)), e)).ToArray();
		}
	}
}
