using System;
using System.Linq;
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
		static readonly Guid Undo = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
		static readonly Guid Redo = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");
		static readonly Guid Cut = new Guid("{586FB001-60CA-4dd1-A2F9-F9319EE13C95}");
		static readonly Guid Copy = new Guid("{E76B8E0B-9247-41e7-93D5-80FE36AF9449}");
		static readonly Guid Paste = new Guid("{73A7678B-2707-44f6-963B-8A4B3C05A331}");
		static readonly Guid Delete = new Guid("{C5AAECF0-F55A-4864-871E-4584D1CCC9AF}");
		static readonly Guid SelectAll = new Guid("{1C36CA5E-E26D-4edc-9AB7-C7D87690C328}");

		[Fact]
		public void EditOfARecipeValueIsUndoneAndRedone()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Open(session, "App.RecipeMan.Defs");
			Assert.False(editor.CanExecuteStandardCommand(Undo));

			// Column 7 is the first recipe, R1.
			TreeTable(editor).GetModelNode(TreeTable(editor).Nodes[0]).SetValue(7, "77");
			Assert.Equal("GVL.iCount=77,20", Rows(editor)[0]);

			Run(editor, Undo);
			Assert.Equal("GVL.iCount=10,20", Rows(editor)[0]);
			Assert.False(editor.CanExecuteStandardCommand(Undo));
			Run(editor, Redo);
			Assert.Equal("GVL.iCount=77,20", Rows(editor)[0]);
		}

		[Fact]
		public void DeletedVariablesComeBackWithTheirValues()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Open(session, "App.RecipeMan.Defs");
			string[] before = Rows(editor);
			Select(editor, 1, 2);

			Run(editor, Delete);
			Assert.Equal(new[] { before[0], before[3] }, Rows(editor));
			Run(editor, Undo);
			Assert.Equal(before, Rows(editor));
			Run(editor, Redo);
			Assert.Equal(new[] { before[0], before[3] }, Rows(editor));
		}

		[Fact]
		public void RowsCopiedArePastedIntoAnotherDefinitionAsOneUndoStep()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor defs = Open(session, "App.RecipeMan.Defs");
			Select(defs, 0, 1);
			Run(defs, Copy);

			RecipeDefinitionEditor structs = Open(session, "App.RecipeMan.Structs");
			string[] before = Rows(structs);
			Select(structs, 3);
			Run(structs, Paste);
			// Values go to the recipe of the same name; Structs has R1 only.
			Assert.Equal(before.Concat(new[] { "GVL.iCount=10", "GVL.rTemp=25.5" }), Rows(structs));
			IRecipeVariable2 pasted = (IRecipeVariable2)structs.GetImplementationObject(false).Variables[3];
			Assert.Equal("Count", pasted.Name);
			Assert.Equal("parts per run", pasted.Comment);

			Run(structs, Undo);
			Assert.Equal(before, Rows(structs));
			Run(structs, Redo);
			Assert.Equal(5, Rows(structs).Length);
		}

		[Fact]
		public void CutRemovesWhatItCopiedAndSelectAllTakesEveryVariable()
		{
			HostSession session = Sample.Open();
			RecipeDefinitionEditor editor = Open(session, "App.RecipeMan.Defs");
			string[] before = Rows(editor);
			Select(editor, 0);
			Run(editor, Cut);
			Assert.Equal(before.Skip(1), Rows(editor));

			// Pasted on the empty row, the cut variable comes back at the end.
			Select(editor, 3);
			Run(editor, Paste);
			Assert.Equal(before.Skip(1).Concat(before.Take(1)), Rows(editor));

			Run(editor, SelectAll);
			Assert.Equal(4, editor.SelectedVariables.Length);
		}

		static RecipeDefinitionEditor Open(HostSession session, string stPath)
		{
			return (RecipeDefinitionEditor)session.Open(session.FindObject(stPath)).Control;
		}

		static TreeTableView TreeTable(RecipeDefinitionEditor editor)
		{
			return Sample.Find<TreeTableView>(editor, "_ttv");
		}

		static void Select(RecipeDefinitionEditor editor, params int[] rows)
		{
			TreeTableView view = TreeTable(editor);
			view.DeselectAll();
			foreach (int nRow in rows)
				view.Nodes[nRow].Selected = true;
			view.Nodes[rows[0]].Focus(0);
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
			return definition.Variables.Cast<IRecipeVariable>().Select((v, i) =>
				v.VariableName + "=" + string.Join(",", definition.Recipes.Cast<IRecipe>().Select(r => r.RecipeValues[i].Value))).ToArray();
		}
	}
}
