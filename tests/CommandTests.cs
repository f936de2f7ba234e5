/*
 * Runs the recipe and variable commands the way the host does: either as lines of a batch script
 * through RunBatch, or by fetching a command with session.Command and calling ExecuteBatch while a
 * RecipeDefinitionEditor on a sample definition is open. Each test starts its own session on the
 * sample project and then checks the definition it reads back from the editor or the session. With
 * an editor open, a command takes only its own arguments and acts on that editor's selection; the
 * script form names the definition by its path instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>The recipe and variable commands, each through its ExecuteBatch as the host's menus and batch runs call it.</summary>
	public class CommandTests
	{
		[Fact]
		public void BatchScriptAddsAndRemovesRecipesByPathAndPrintsMessagesAndErrors()
		{
			// The session gets no window, so the script expects addvariable to fail as needing the
			// user interface, while the recipe lines still work on the stored definition.
			HostSession session = new HostSession(Sample.ProjectPath, null, true);
			StringWriter output = new StringWriter();
			// Each script line holds the command group, the command, an empty first argument, the
			// definition's path and recipe names; a second name is the recipe whose values the new
			// one copies.
			int nErrors = session.RunBatch(new[]
			{
				"recipes addrecipe \"\" App.RecipeMan.Defs R3 R1",
				"recipes addrecipe \"\" App.RecipeMan.Defs R3",
				"recipes removerecipes \"\" App.RecipeMan.Defs R2 R9",
				"recipes addrecipe \"\" App.RecipeMan.Nothing R4",
				"recipes addrecipe \"\" App.RecipeMan.Defs R4 R1 more",
				"recipes addrecipe",
				"recipes addvariable",
			}, output);

			// The printed lines without the echoed commands, and without the counts of the argument errors.
			string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
				.Where(l => !l.StartsWith("> ")).Select(l => Regex.Replace(l, @" \(\d+ given.*\)$", "")).ToArray();
			// Adding the existing R3 again prints a message, not an error, and R9, which does not
			// exist, prints no line at all.
			Assert.Equal(new[]
			{
				"[Recipe Manager] Recipe 'R3' was added to 'App.RecipeMan.Defs'.",
				"[Recipe Manager] Recipe 'R3' cannot be added to 'App.RecipeMan.Defs': a recipe of that name exists already.",
				"[Recipe Manager] Recipe 'R2' was removed from 'App.RecipeMan.Defs'.",
				"Error: recipes addrecipe: Recipe definition 'App.RecipeMan.Nothing' was not found.",
				"Error: recipes addrecipe: too many arguments",
				"Error: recipes addrecipe: too few arguments",
				"Error: recipes addvariable: this command needs the user interface",
			}, lines);
			// The four errors are the unknown definition, too many arguments, too few arguments
			// and addvariable without a user interface.
			Assert.Equal(4, nErrors);
			IRecipeDefinitionObject definition = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Defs");
			// R3 is appended after R1 and R2, so removing R2 leaves R1 followed by R3.
			Assert.Equal(new[] { "R1", "R3" }, definition.Recipes.Cast<IRecipe>().Select(r => r.Name));
			// R3, now at index 1, holds R1's values 10, 25.5, TRUE and 200, copied by the first
			// script line.
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200" }, definition.Recipes[1].RecipeValues.Select(v => v.Value));
		}

		[Fact]
		public void AddRecipeInTheEditorCopiesTheValuesOfTheSourceRecipe()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			// With the editor open, the arguments are just the new name and the source recipe, so
			// R3 copies R2.
			session.Command<AddRecipeCommand>().ExecuteBatch(new[] { "R3", "R2" });
			// A null source gives R4 with every value empty, as the last assertion checks.
			session.Command<AddRecipeCommand>().ExecuteBatch(new[] { "R4", null });

			IRecipeDefinitionObject definition = editor.GetImplementationObject(false);
			Assert.Equal(new[] { "R1", "R2", "R3", "R4" }, definition.Recipes.Cast<IRecipe>().Select(r => r.Name));
			// Recipes[2] is R3, which holds R2's values.
			Assert.Equal(new[] { "20", "30", "FALSE", "2000" }, definition.Recipes[2].RecipeValues.Select(v => v.Value));
			Assert.All(definition.Recipes[3].RecipeValues, v => Assert.Equal(string.Empty, v.Value));
		}

		[Fact]
		public void RemoveRecipesRemovesTheRecipeOfTheFocusedColumn()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			RemoveRecipesCommand command = session.Command<RemoveRecipesCommand>();
			// The command is disabled while no recipe cell has the focus.
			Assert.False(command.Enabled);
			// Columns 7 and 8 are the recipes R1 and R2.
			Cells.View(editor).Nodes[1].Selected = true;
			// Focusing column 8 selects R2, which enables the command and makes R2 the recipe it
			// removes.
			Cells.View(editor).Nodes[1].Focus(8);
			Assert.True(command.Enabled);

			session.Run(command);
			Assert.Equal(new[] { "R1" }, editor.GetImplementationObject(false).Recipes.Cast<IRecipe>().Select(r => r.Name));
		}

		[Fact]
		public void AddInsertAndRemoveVariablesInTheFlatList()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			// Row 1 is GVL.rTemp. The insert puts NewVariable in front of it, and the add appends
			// a variable with an empty name, so the four variables become six.
			Sample.Select(editor, 1);
			session.Command<InsertVariableCommand>().ExecuteBatch(new string[0]);
			session.Command<AddRecipeVariableCommand>().ExecuteBatch(new string[0]);
			Assert.Equal(new[] { "GVL.iCount", "NewVariable", "GVL.rTemp", "GVL.bRun", "PLC_PRG.nSpeed", "" }, Sample.VariableNames(editor.GetImplementationObject(false)));

			Sample.Select(editor, 0, 2);
			// Rows 0 and 2 are now GVL.iCount and GVL.rTemp.
			session.Command<RemoveRecipeVariablesCommand>().ExecuteBatch(new string[0]);
			Assert.Equal(new[] { "NewVariable", "GVL.bRun", "PLC_PRG.nSpeed", "" }, Sample.VariableNames(editor.GetImplementationObject(false)));
			// The remove command takes no arguments, so passing any argument throws.
			Assert.Throws<BatchTooManyArgumentsException>(() => session.Command<RemoveRecipeVariablesCommand>().ExecuteBatch(new[] { "x" }));
		}

		[Fact]
		public void AddChildAndSiblingInTheStructuredView()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Structs");
			Sample.ShowStructuredView(editor, true);
			try
			{
				RecipeVariableAddChildCommand child = session.Command<RecipeVariableAddChildCommand>();
				RecipeVariableAddSiblingCommand sibling = session.Command<RecipeVariableAddSiblingCommand>();
				// Adding a flat variable is disabled while the structured view is shown.
				Assert.False(session.Command<AddRecipeVariableCommand>().Enabled);
				// The root node GVL holds arrInt and stPoint; its children offered are the other variables of GVL.
				Sample.Select(editor, 0);
				// Children already under GVL, such as stPoint, are not offered again.
				Assert.Contains("rTemp", child.Subcommands);
				Assert.DoesNotContain("stPoint", child.Subcommands);

				child.ExecuteBatch(new[] { "rTemp" });
				Assert.Equal("GVL.rTemp", Sample.VariableNames(editor.GetImplementationObject(false)).Last());
				// The new variable is selected; its sibling goes next to it under GVL.
				Assert.Equal("GVL.rTemp", ((BaseRecipeDefinitionNode)editor.SelectedTreeTableNodeInView).VariablePathToNode);
				// The sibling's name is taken under the selected node's parent, so bRun becomes
				// GVL.bRun.
				sibling.ExecuteBatch(new[] { "bRun" });
				Assert.Equal("GVL.bRun", Sample.VariableNames(editor.GetImplementationObject(false)).Last());
				Assert.Throws<BatchTooManyArgumentsException>(() => sibling.ExecuteBatch(new[] { "a", "b" }));
				// The last root row is the empty one; it has no path, so the sibling is added as named.
				Sample.Select(editor, Cells.View(editor).Nodes.Count - 1);
				sibling.ExecuteBatch(new[] { "GVL.sName" });
				Assert.Equal("GVL.sName", Sample.VariableNames(editor.GetImplementationObject(false)).Last());
			}
			finally
			{
				// The structured view is switched off again even when an assertion fails.
				Sample.ShowStructuredView(editor, false);
			}
		}

		[Fact]
		public void UpdateStructuredVariablesRemovesMembersThatAreGoneAndAddsTheMissingOnes()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Structs");
			string[] counts = null;
			// AnswerDialog runs the command and passes the dialog it opens to the callback, which
			// reads the three count labels before pressing OK.
			Sample.AnswerDialog<UpdateStructuredVariablesDialog>(() => session.Command<UpdateStructuredVariablesCommand>().ExecuteBatch(new string[0]), dialog =>
			{
				counts = new[] { "_lbRemoveVars", "_lbUpdateStructsFBs", "_lbUpdateArrays" }.Select(n => Sample.Find<Control>(dialog, n).Text).ToArray();
				// Only what is out of date, not the other variables of the list.
				Sample.Find<CheckBox>(dialog, "_cbUpdateGVLs").Checked = false;
				Sample.Find<Button>(dialog, "_btOK").PerformClick();
			});

			// The counts are one variable to remove, one structure or function block to update and
			// two arrays to update.
			Assert.Equal(new[] { "1 variables", "1 variables", "2 variables" }, counts);
			// The arrays are expanded to their elements and the structure to its members.
			Assert.Equal(new[] { "GVL.arrInt[0]", "GVL.arrInt[1]", "GVL.arrInt[2]", "GVL.stPoint.x", "GVL.stPoint.y" }, Sample.VariableNames(editor.GetImplementationObject(false)));
			IRecipe r1 = editor.GetImplementationObject(false).Recipes[0];
			// In R1 only GVL.arrInt[0] and GVL.stPoint.x hold values, 7 and 1.5; the other three
			// entries are empty.
			Assert.Equal(new[] { "7", "", "", "1.5", "" }, r1.RecipeValues.Select(v => v.Value));
		}
	}
}
