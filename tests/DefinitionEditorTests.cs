/*
 * Opens App.RecipeMan.Defs in its editor and works its tree table as a user would: Cells.Row reads
 * a row's cells as text and Cells.Edit types into one cell. After Save(true), each test reads the
 * stored definition to see that the edits reached the object.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	public class DefinitionEditorTests
	{
		[Fact]
		public void RowsShowTheDefinitionAndCellEditsAreSavedToTheObject()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan.Defs"));
			TreeTableView ttv = Cells.View(view);
			// Columns 0 to 6 describe the variable, and the recipes start at column 7.
			Assert.Equal(new[] { "Variable", "Type", "Name", "Comment", "Minimum Value", "Maximum Value", "Current Value", "R1", "R2" }, ttv.Columns.Select(c => c.Text));
			Assert.Equal(new[] { "GVL.rTemp", "REAL", "Temperature", "", "-10", "80" }, Cells.Row(ttv.Nodes[1]).Take(6));
			// Skip(7) passes over the Current Value column.
			Assert.Equal(new[] { "25.5", "30" }, Cells.Row(ttv.Nodes[1]).Skip(7));

			// Recipes > Add a New Variable puts its row in front of the empty one; the name goes to that variable.
			session.Run(session.Command<AddRecipeVariableCommand>());
			// Row 4 is the added variable, after the four existing ones in rows 0 to 3; entering
			// its name fills in its type.
			Cells.Edit(ttv.Nodes[4], 0, "GVL.sName");
			Assert.Equal("STRING", Cells.Row(ttv.Nodes[4])[1]);
			Cells.Edit(ttv.Nodes[1], 3, "in C");
			Cells.Edit(ttv.Nodes[3], 4, "10");
			// The R1 value of a STRING variable is stored in quotes.
			Cells.Edit(ttv.Nodes[4], 7, "Line 2");
			view.Editor.Save(true);

			IRecipeDefinitionObject defs = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Defs");
			Assert.Equal(5, defs.Variables.Count);
			Assert.Equal("GVL.sName", defs.Variables[4].VariableName);
			Assert.Equal("STRING", defs.Variables[4].TypeAsString);
			Assert.Equal("in C", ((IRecipeVariable2)defs.Variables[1]).Comment);
			Assert.Equal("10", defs.Variables[3].Boundaries.LowerBound);
			Assert.Equal("'Line 2'", defs.Recipes[0].RecipeValues[4].Value);
		}

		[Fact]
		public void AVariableAlreadyThereIsSelectedNotAddedAndAnEmptyNameRemovesTheRow()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan.Defs"));
			TreeTableView ttv = Cells.View(view);
			// Row 4 is the empty row; the array name there expands to three rows, 4 to 6, one per
			// element.
			Cells.Edit(ttv.Nodes[4], 0, "GVL.arrInt");
			// The name matches regardless of case, so nothing is added and the existing rows are
			// selected instead.
			Cells.Edit(ttv.Nodes[7], 0, "gvl.ARRINT");
			Assert.Equal(new[] { 4, 5, 6 }, ttv.SelectedNodes.Select(n => n.Index).OrderBy(i => i));
			Cells.Edit(ttv.Nodes[7], 0, "gvl.icount");
			Assert.Equal(new[] { 0 }, ttv.SelectedNodes.Select(n => n.Index));
			// Clearing GVL.bRun's name removes its row, and its value goes from every recipe.
			Cells.Edit(ttv.Nodes[2], 0, "");
			view.Editor.Save(true);

			IRecipeDefinitionObject defs = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Defs");
			Assert.Equal(new[] { "GVL.iCount", "GVL.rTemp", "PLC_PRG.nSpeed", "GVL.arrInt[0]", "GVL.arrInt[1]", "GVL.arrInt[2]" },
				Sample.VariableNames(defs));
			// R2 keeps 20, 30 and 2000, now without bRun's FALSE.
			Assert.Equal(new[] { "20", "30", "2000" }, defs.Recipes[1].RecipeValues.Take(3).Select(v => v.Value));
		}
	}

	/// <summary>Reads and edits the cells of the definition editor's tree table as a user does.</summary>
	static class Cells
	{
		public static TreeTableView View(IEditorView view)
		{
			return Sample.Find<TreeTableView>(view.Control, "_ttv");
		}

		public static string[] Row(TreeTableViewNode node)
		{
			// Convert.ToString gives an empty string for an empty cell.
			return Enumerable.Range(0, node.View.Columns.Count).Select(i => Convert.ToString(node.CellValues[i])).ToArray();
		}

		/// <summary>Opens the cell's editor, types the text and accepts it.</summary>
		public static void Edit(TreeTableViewNode node, int nColumn, string stText)
		{
			Assert.True(node.View.BeginEdit(node, nColumn, '\0'));
			// The edit control is either a TextBox or a control holding exactly one TextBox;
			// Single throws otherwise.
			Control edit = node.View.EditControl;
			(edit as TextBox ?? edit.Controls.OfType<TextBox>().Single()).Text = stText;
			node.View.AcceptEdit();
		}
	}
}
