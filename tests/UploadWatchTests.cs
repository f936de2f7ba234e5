/*
 * Tests uploading recipe files from a simulated device into a recipe definition. It also tests
 * adding selected watch list expressions to a definition, either by subcommand or by drag and
 * drop. Each test gets a fresh device folder from NewDeviceFolder and logs the session in before
 * running a command. The Recipes.Cleanup instance is disposed after each test through Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>Upload Recipes from Device, and adding watched variables to a recipe definition.</summary>
	public class UploadWatchTests : IDisposable
	{
		const string Defs = "App.RecipeMan.Defs";
		readonly Recipes.Cleanup _cleanup = new Recipes.Cleanup();

		public void Dispose()
		{
			_cleanup.Dispose();
		}

		[Fact]
		public void UploadUpdatesTheRecipeOfAFileAndAddsTheRecipeOfANewOneFromTheStorageFolder()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			// Recipe files are looked up in a recipes subfolder of the device folder, which is
			// created below to match.
			Recipes.Settings(session, s => s.FilePath = "./recipes");
			string stFolder = Path.Combine(NewDeviceFolder(), "recipes");
			Directory.CreateDirectory(stFolder);
			// Each file name joins a recipe name and a definition name: the two Defs files feed
			// recipes R1 and R9, and the Structs file belongs to another definition.
			File.WriteAllText(Path.Combine(stFolder, "R1.Defs.txtrecipe"), "GVL.iCount:=11\r\nGVL.rTemp:=12.5\r\nGVL.bRun:=FALSE\r\nPLC_PRG.nSpeed:=13\r\n");
			File.WriteAllText(Path.Combine(stFolder, "R9.Defs.txtrecipe"), "GVL.iCount:=91\r\nGVL.rTemp:=92.5\r\nGVL.bRun:=TRUE\r\nPLC_PRG.nSpeed:=93\r\n");
			File.WriteAllText(Path.Combine(stFolder, "R1.Structs.txtrecipe"), "GVL.stPoint.x:=1\r\n");
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			session.Login();
			int nConnections = OnlineDevice.SharedConnections;

			session.Run(session.Command<UploadRecipesFromDeviceCommand>());
			// The upload must release any shared device connection it opens.
			Assert.Equal(nConnections, OnlineDevice.SharedConnections);
			editor.Save(true);
			IRecipeDefinitionObject definition = (IRecipeDefinitionObject)Sample.Read(session, Defs);
			// R1 is updated in place, R2 is left untouched, and the new R9 is added after them, so
			// ObjectValues index 0 is R1 and index 2 is R9.
			Assert.Equal(new[] { "R1", "R2", "R9" }, definition.Recipes.Cast<IRecipe>().Select(r => r.Name));
			Assert.Equal(new[] { "11", "12.5", "FALSE", "13" }, Recipes.ObjectValues(session, Defs, 0));
			Assert.Equal(new[] { "91", "92.5", "TRUE", "93" }, Recipes.ObjectValues(session, Defs, 2));
		}

		[Fact]
		public void UploadWithoutAMatchingFileSaysNoRecipeFilesWereFound()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			// The only file belongs to Structs, so no file matches Defs.
			File.WriteAllText(Path.Combine(NewDeviceFolder(), "R1.Structs.txtrecipe"), "GVL.stPoint.x:=1\r\n");
			session.Open(session.FindObject(Defs));
			session.Login();
			List<string> shown = new List<string>();
			EventHandler<ShownMessageEventArgs> record = (s, e) => shown.Add(e.Kind + ": " + e.Text);
			MessageService.Instance.MessageShown += record;
			try
			{
				session.Run(session.Command<UploadRecipesFromDeviceCommand>());
			}
			finally
			{
				// MessageService is a shared instance, so the handler is removed even if the
				// command throws.
				MessageService.Instance.MessageShown -= record;
			}
			Assert.Equal(new[] { "Information: " + string.Format(Strings.NoRecipeFilesFount_Error, "Defs.txtrecipe", "$IecFilePath$") }, shown);
			Assert.Equal(2, ((IRecipeDefinitionObject)Sample.Read(session, Defs)).Recipes.Count);
		}

		[Fact]
		public void SelectedWatchExpressionsAreAddedToTheDefinitionPickedFromTheSubmenuOpenOrNot()
		{
			HostSession session = _cleanup.OpenShown(Sample.ProjectPath);
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, Defs);
			session.Login();
			AddVariablesToRecipeDefinitionCommand command = session.Command<AddVariablesToRecipeDefinitionCommand>();

			OpenWatchList(session, "App.GVL", "sName", "arrInt");
			Assert.True(command.IsVisible(true));
			// The subcommands list the application's definitions; index 0 adds the selection to
			// Defs, whose editor is open.
			Assert.Equal(new[] { "Defs", "Structs" }, command.Subcommands);
			session.Run(command, 0);
			editor.Save(true);
			// An array expression is expanded into one variable per element, here arrInt[0] to
			// arrInt[2].
			Assert.Equal(new[] { "GVL.iCount", "GVL.rTemp", "GVL.bRun", "PLC_PRG.nSpeed", "GVL.sName", "GVL.arrInt[0]", "GVL.arrInt[1]", "GVL.arrInt[2]" },
				Sample.VariableNames((IRecipeDefinitionObject)Sample.Read(session, Defs)));

			// Dropped on the saved editor, the selected expressions are added and the editor stays online.
			OpenWatchList(session, "App.GVL", "stPoint");
			// OnDragDrop is protected, so reflection delivers the drop to the tree table directly.
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Sample.Find<Control>(editor, "_ttv"),
				new object[] { new DragEventArgs(new DataObject("stPoint"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None) });
			Assert.True(editor.IsOnline);
			editor.Save(true);
			// Skip(8) passes the eight names asserted above; the struct adds one variable per
			// member.
			Assert.Equal(new[] { "GVL.stPoint.x", "GVL.stPoint.y" }, Sample.VariableNames((IRecipeDefinitionObject)Sample.Read(session, Defs)).Skip(8));

			// Structs has no open editor: the object itself gets the variable.
			OpenWatchList(session, "App.PLC_PRG", "nSpeed");
			session.Run(command, 1);
			Assert.Equal("PLC_PRG.nSpeed", Sample.VariableNames((IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Structs")).Last());
		}

		[Fact]
		public void AWatchListOffersOnlyTheDefinitionsOfItsOwnApplication()
		{
			HostSession session = _cleanup.OpenShown(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "TwoApplications.project.xml"));
			session.Open(session.FindObject("App2.RecipeMan2.Defs2"));
			session.Open(session.FindObject(Defs));
			session.Login();
			AddVariablesToRecipeDefinitionCommand command = session.Command<AddVariablesToRecipeDefinitionCommand>();

			OpenWatchList(session, "App2.GVL2", "iLevel");
			// Only the definitions of the watch list's own application are offered, so the list
			// changes with the watch list opened last.
			Assert.Equal(new[] { "Defs2" }, command.Subcommands);
			OpenWatchList(session, "App.GVL", "iCount");
			Assert.Equal(new[] { "Defs", "Structs" }, command.Subcommands);
		}

		/// <summary>Opens the watch list of a list or program, selects the expressions and focuses it.</summary>
		static void OpenWatchList(HostSession session, string stPath, params string[] expressions)
		{
			WatchListView watch = (WatchListView)session.Open(session.FindObject(stPath));
			foreach (ListViewItem item in watch.List.Items)
				item.Selected = expressions.Contains(item.Text);
			watch.List.Focus();
		}

		/// <summary>A new empty folder for the device's file system.</summary>
		static string NewDeviceFolder()
		{
			// A GUID in N format, 32 hex digits without hyphens, makes each test's folder unique.
			string stFolder = Path.Combine(Path.GetTempPath(), "RecipeTestDevice" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(stFolder);
			// The simulated controller serves its file system from this folder.
			SimulatedController.Instance.DeviceFolder = stFolder;
			return stFolder;
		}
	}
}
