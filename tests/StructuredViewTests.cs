/*
 * Checks how the recipe definition editor expands struct and array variables into one row per
 * member or element. It also checks how array bounds are evaluated, how the structured tree
 * relates to the flat list, and how cells are filled from the input assistant. Each test opens a
 * fresh sample session. Tests that switch to the structured view switch back in a finally block,
 * because that choice outlives the test. The Pick helper opens a cell edit and answers its
 * assistant dialog through Sample.AnswerDialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	public class StructuredViewTests
	{
		[Fact]
		public void StructAndArrayVariablesAddOneRowPerMemberAndElement()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan.Structs"));
			TreeTableView ttv = Cells.View(view);
			foreach (string stVariable in new[] { "GVL.arrPoints", "GVL.arrBuffer", "GVL.stLine" })
				Cells.Edit(ttv.Nodes[ttv.Nodes.Count - 1], 0, stVariable);
			view.Editor.Save(true);

			IRecipeDefinitionObject structs = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Structs");
			// Skip(3) passes the definition's three existing variables; arrPoints has elements
			// 1..2 and arrBuffer 0..3, as the bounds test confirms.
			Assert.Equal(new[]
				{
					"GVL.arrPoints[1].x", "GVL.arrPoints[1].y", "GVL.arrPoints[2].x", "GVL.arrPoints[2].y",
					"GVL.arrBuffer[0]", "GVL.arrBuffer[1]", "GVL.arrBuffer[2]", "GVL.arrBuffer[3]",
					"GVL.stLine.pStart.x", "GVL.stLine.pStart.y", "GVL.stLine.pEnd.x", "GVL.stLine.pEnd.y",
				},
				Sample.VariableNames(structs).Skip(3));
			// Index 7 is the 3 existing rows plus the 4 arrPoints members, so it is
			// GVL.arrBuffer[0]; index 14 is the last row, GVL.stLine.pEnd.y.
			Assert.Equal("BYTE", structs.Variables[7].TypeAsString);
			Assert.Equal("REAL", structs.Variables[14].TypeAsString);
		}

		[Fact]
		public void ArrayBoundsAreEvaluatedFromLiteralsConstantsAndOperators()
		{
			HostSession session = Sample.Open();
			Guid app = session.FindObject("App");
			Guid defs = session.FindObject("App.RecipeMan.Defs");
			IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(app);
			Func<IExpression, int> evaluate = e => ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(e).GetValue(e, defs);
			// Flattens each dimension into its lower and upper bound, so a two-dimensional array
			// gives four numbers.
			Func<IType, int[]> bounds = type => ((IArrayType)type).Dimensions
				.SelectMany(d => new[] { evaluate(d.LowerBorder), evaluate(d.UpperBorder) }).ToArray();
			Func<string, int[]> declared = stType => bounds(LanguageModelManager.ParseType(session.ProjectHandle, app, stType));

			Assert.Equal(new[] { 1, 2 }, bounds(pcc.GetExpressionInfo(defs, "GVL.arrPoints").Type));
			Assert.Equal(new[] { 0, 3 }, bounds(pcc.GetExpressionInfo(defs, "GVL.arrBuffer").Type));
			// Bounds may mix literals, constants and operators; both 1 and 5 agree with N
			// evaluating to 2 here.
			Assert.Equal(new[] { 1, 5, 0, 0 }, declared("ARRAY[N-1..N*3-1, 0..iCount] OF INT"));
			// The test expects a division in a bound to throw rather than give a value.
			Assert.Throws<InvalidOperationException>(() => declared("ARRAY[0..N/2] OF INT"));
		}

		[Fact]
		public void StructuredViewShowsATreeThatTakesValuesAndVariablesAndTheFlatListKeepsThem()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan.Structs"));
			TreeTableView ttv = Cells.View(view);
			try
			{
				Sample.ShowStructuredView(view.Control, true);
				Assert.Equal(new[] { "GVL", "" }, ttv.Nodes.Select(n => Cells.Row(n)[0]));
				TreeTableViewNode gvl = ttv.Nodes[0];
				gvl.Expand();
				Assert.Equal(new[] { "stPoint", "arrInt" }, gvl.Nodes.Select(n => Cells.Row(n)[0]));
				TreeTableViewNode stPoint = gvl.Nodes[0];
				stPoint.Expand();
				Assert.Equal(new[] { "x", "REAL" }, Cells.Row(stPoint.Nodes[0]).Take(2));
				// With stPoint expanded, the rows are GVL, stPoint, x, y, arrInt and the empty
				// row, which makes 6; collapsing stPoint hides x and y, leaving 4.
				Assert.Equal(6, ttv.VisibleRowCount);
				stPoint.Collapse();
				Assert.Equal(4, ttv.VisibleRowCount);

				// Column 7 holds the value that the flat list later shows for GVL.stPoint.x.
				Cells.Edit(stPoint.Nodes[0], 7, "2.5");
				// A struct typed into the empty root row is placed under its GVL group, after the
				// existing members.
				Cells.Edit(ttv.Nodes[1], 0, "GVL.stLine");
				Assert.Equal(new[] { "stPoint", "arrInt", "stLine" }, ttv.Nodes[0].Nodes.Select(n => Cells.Row(n)[0]));
				// A variable of another type takes the place of the one it replaces.
				ttv.Nodes[0].Nodes[0].Expand();
				Cells.Edit(ttv.Nodes[0].Nodes[0].Nodes[1], 0, "GVL.bRun");

				Sample.ShowStructuredView(view.Control, false);
				// The value entered in the tree survives the switch, and GVL.bRun sits in flat row
				// 1, where stPoint.y was.
				Assert.Equal(new[] { "GVL.stPoint.x", "2.5" }, Cells.Row(ttv.Nodes[0]).Where((c, i) => i == 0 || i == 7));
				Assert.Equal(new[] { "GVL.bRun", "BOOL" }, Cells.Row(ttv.Nodes[1]).Take(2));
				Assert.Equal(new[] { "GVL.stLine.pStart.x", "GVL.stLine.pStart.y", "GVL.stLine.pEnd.x", "GVL.stLine.pEnd.y", "" },
					ttv.Nodes.Skip(3).Select(n => Cells.Row(n)[0]));
			}
			finally
			{
				Sample.ShowStructuredView(view.Control, false);
			}
		}

		[Fact]
		public void StructuredTreeBuilderGivesTheDefinitionsVariablesAsRootNodes()
		{
			HostSession session = Sample.Open();
			// Single requires exactly one session component that implements the builder interface;
			// that type is created and then initialized with the definition.
			IStructuredTreeBuilder builder = (IStructuredTreeBuilder)Activator.CreateInstance(session.Components.Single(t => typeof(IStructuredTreeBuilder).IsAssignableFrom(t)));
			builder.Initialize((IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Structs"));

			IRecipeVariableTreeTableNode gvl = builder.RootNodes.First();
			Assert.Equal(2, builder.RootNodes.Count());
			// Child 1 of GVL is arrInt, and its element child 0 carries the recipe value 7; its
			// parent link points back to the same GVL node instance.
			IRecipeVariableTreeTableNode arrInt = gvl.GetRecipeVariableChild(1);
			Assert.Equal("arrInt", ((ITreeTableNode)arrInt).GetValue(0));
			Assert.Equal(new[] { "7" }, arrInt.GetRecipeVariableChild(0).RecipeValues);
			Assert.Same(gvl, arrInt.RecipeVariableParent);
		}

		[Fact]
		public void TheVariableCellsInputAssistantListsNoConstantsTheMinCellsDoesAndThePickIsEntered()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan.Defs"));
			TreeTableView ttv = Cells.View(view);

			// The variable column's assistant lists variables such as GVL.stLine but not the
			// constant GVL.N, and picking PLC_PRG.bAlarm also fills in its type BOOL.
			string[] listed = Pick(ttv.Nodes[4], 0, "PLC_PRG.bAlarm");
			Assert.Contains("GVL.stLine", listed);
			Assert.DoesNotContain("GVL.N", listed);
			Assert.Equal(new[] { "PLC_PRG.bAlarm", "BOOL" }, Cells.Row(ttv.Nodes[4]).Take(2));
			// Column 4's assistant does offer the constant, and the pick is entered into that
			// cell.
			Assert.Contains("GVL.N", Pick(ttv.Nodes[0], 4, "GVL.N"));
			Assert.Equal("GVL.N", Cells.Row(ttv.Nodes[0])[4]);
		}

		[Fact]
		public void UpdateStructuredVariablesFromTheSelectedGroupReloadsTheTree()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Sample.OpenEditor(session, "App.RecipeMan.Structs");
			try
			{
				Sample.ShowStructuredView(editor, true);
				// Row 0 is the GVL group; with it selected, the command is run with no arguments
				// and its dialog is confirmed.
				Sample.Select(editor, 0);
				Sample.AnswerDialog<UpdateStructuredVariablesDialog>(() => session.Command<UpdateStructuredVariablesCommand>().ExecuteBatch(new string[0]),
					dialog => Sample.Find<Button>(dialog, "_btOK").PerformClick());

				// The object the editor holds now includes GVL.N, while the tree still shows only
				// the group and the empty row.
				Assert.Contains("GVL.N", Sample.VariableNames(editor.GetImplementationObject(false)));
				TreeTableView ttv = Sample.Find<TreeTableView>(editor, "_ttv");
				Assert.Equal(new[] { "GVL", "" }, ttv.Nodes.Select(n => Cells.Row(n)[0]));
			}
			finally
			{
				Sample.ShowStructuredView(editor, false);
			}
		}

		/// <summary>Opens the cell's editor, clicks its input assistant button, picks an item in the dialog and accepts the edit; returns the items listed.</summary>
		static string[] Pick(TreeTableViewNode node, int nColumn, string stItem)
		{
			string[] listed = null;
			Assert.True(node.View.BeginEdit(node, nColumn, '\0'));
			// The edit control must hold exactly one button, the input assistant, and clicking it
			// opens the modal dialog.
			Sample.AnswerDialog<Form>(() => node.View.EditControl.Controls.OfType<Button>().Single().PerformClick(), dialog =>
			{
				ListView list = dialog.Controls.OfType<ListView>().Single();
				listed = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
				list.Items.Cast<ListViewItem>().Single(i => i.Text == stItem).Selected = true;
				dialog.DialogResult = DialogResult.OK;
			});
			// The dialog's choice is committed to the cell only when the edit is accepted.
			node.View.AcceptEdit();
			return listed;
		}
	}
}
