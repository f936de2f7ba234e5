/*
 * Each test drives the recipe definition editor through the host's Edit commands in its own
 * session, checking the outcome by reading the definition object rather than the screen. Rows
 * turns every variable into an "expression=values" string, so a snapshot taken before a change can
 * be compared after undo or redo. Run fails the test when a command is disabled instead of letting
 * it do nothing. The clipboard and the structured-view option are shared beyond one test, and
 * tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>Undo, redo and the clipboard of the recipe definition editor, run through the Edit commands as the host runs them.</summary>
	public class UndoClipboardTests
	{
		[Fact]
		public void EditOfARecipeValueIsUndoneAndRedone()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			// No undo before any edit shows the history starts empty, so the later undo can only
			// be this edit's.
			Assert.False(editor.CanExecuteStandardCommand(Guids.EditUndo));

			// Column 7 is the first recipe, R1.
			Cells.View(editor).GetModelNode(Cells.View(editor).Nodes[0]).SetValue(7, "77");
			// The row reads R1 then R2; before the edit it was "GVL.iCount=10,20".
			Assert.Equal("GVL.iCount=77,20", Rows(editor)[0]);

			Run(editor, Guids.EditUndo);
			Assert.Equal("GVL.iCount=10,20", Rows(editor)[0]);
			// Undo is disabled again after one step, which proves the value change was exactly one
			// undo step.
			Assert.False(editor.CanExecuteStandardCommand(Guids.EditUndo));
			Run(editor, Guids.EditRedo);
			Assert.Equal("GVL.iCount=77,20", Rows(editor)[0]);
		}

		[Fact]
		public void DeletedVariablesComeBackWithTheirValues()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			string[] before = Rows(editor);
			// Of four rows, deleting rows 1 and 2 leaves before[0] and before[3].
			Sample.Select(editor, 1, 2);

			Run(editor, Guids.EditDelete);
			Assert.Equal(new[] { before[0], before[3] }, Rows(editor));
			Run(editor, Guids.EditUndo);
			Assert.Equal(before, Rows(editor));
			Run(editor, Guids.EditRedo);
			Assert.Equal(new[] { before[0], before[3] }, Rows(editor));
		}

		[Fact]
		public void RowsCopiedArePastedIntoAnotherDefinitionAsOneUndoStep()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor defs = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			Sample.Select(defs, 0, 1);
			// The copy lands on the clipboard, which the Structs editor reads below.
			Run(defs, Guids.EditCopy);

			RecipeDefinitionEditor structs = Sample.OpenEditor(session, "App.RecipeMan.Structs");
			string[] before = Rows(structs);
			// Structs has three variables, so row 3 is the empty row past the end, and the paste
			// appends.
			Sample.Select(structs, 3);
			Run(structs, Guids.EditPaste);
			// Values go to the recipe of the same name; Structs has R1 only.
			Assert.Equal(before.Concat(new[] { "GVL.iCount=10", "GVL.rTemp=25.5" }), Rows(structs));
			// Index 3 is the first pasted variable; its name and comment must travel with the
			// expression.
			IRecipeVariable2 pasted = (IRecipeVariable2)structs.GetImplementationObject(false).Variables[3];
			Assert.Equal("Count", pasted.Name);
			Assert.Equal("parts per run", pasted.Comment);

			Run(structs, Guids.EditUndo);
			Assert.Equal(before, Rows(structs));
			Run(structs, Guids.EditRedo);
			Assert.Equal(5, Rows(structs).Length);

			// Pasted on the empty row of the structured view, the variables are appended with their own values.
			Run(structs, Guids.EditUndo);
			try
			{
				Sample.ShowStructuredView(structs, true);
				Sample.Select(structs, 1);
				Run(structs, Guids.EditPaste);
				Assert.Equal(before.Concat(new[] { "GVL.iCount=10", "GVL.rTemp=25.5" }), Rows(structs));
				Run(structs, Guids.EditUndo);
				Assert.Equal(before, Rows(structs));
			}
			finally
			{
				// The view option outlives the test, so the flat list is restored even when an
				// assertion fails.
				Sample.ShowStructuredView(structs, false);
			}
		}

		[Fact]
		public void CutRemovesWhatItCopiedAndSelectAllTakesEveryVariable()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Defs");
			string[] before = Rows(editor);
			Sample.Select(editor, 0);
			Run(editor, Guids.EditCut);
			Assert.Equal(before.Skip(1), Rows(editor));

			// Pasted on the empty row, the cut variable comes back at the end.
			Sample.Select(editor, 3);
			Run(editor, Guids.EditPaste);
			Assert.Equal(before.Skip(1).Concat(before.Take(1)), Rows(editor));

			Run(editor, Guids.EditSelectAll);
			// All four variables are selected, including the one pasted back.
			Assert.Equal(4, editor.SelectedVariables.Length);
		}

		[Fact]
		public void AVariableNamePastedOnARowIsInsertedThereWithTheBoundsAndTypeOfItsSubrange()
		{
			HostSession session = new HostSession(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Subrange.project.xml"), null, false);
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "Plant.RecipeMan.Defs");
			// Plain text, not copied rows: the paste must resolve the name itself.
			Clipboard.SetText("GVL.nLevel");
			Sample.Select(editor, 0);
			Run(editor, Guids.EditPaste);

			// Pasted on row 0, the new variable takes index 0 and moves the existing rows down.
			IRecipeVariable inserted = editor.GetImplementationObject(false).Variables[0];
			Assert.Equal("GVL.nLevel", inserted.VariableName);
			Assert.NotNull(inserted.Boundaries);
			Assert.Equal(new[] { "0", "10" }, new[] { inserted.Boundaries.LowerBound, inserted.Boundaries.UpperBound });
			Assert.Equal("INT", ((IRecipeVariable5)inserted).UserDefTypeAsString);
		}

		/// <summary>Runs an Edit command the host's way: only when the editor says it can.</summary>
		static void Run(RecipeDefinitionEditor editor, Guid command)
		{
			Assert.True(editor.CanExecuteStandardCommand(command));
			editor.ExecuteStandardCommand(command);
		}

		/// <summary>Each variable of the definition as "expression=value in each recipe".</summary>
		static string[] Rows(RecipeDefinitionEditor editor)
		{
			IRecipeDefinitionObject definition = editor.GetImplementationObject(false);
			// The index i pairs variable i with RecipeValues[i] of every recipe, so
			// "GVL.iCount=10,20" means 10 in R1 and 20 in R2.
			return definition.Variables.Cast<IRecipeVariable>().Select((v, i) =>
				v.VariableName + "=" + string.Join(",", definition.Recipes.Cast<IRecipe>().Select(r => r.RecipeValues[i].Value))).ToArray();
		}
	}
}
