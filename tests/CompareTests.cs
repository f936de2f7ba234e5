/*
 * Compares the open sample with a second project loaded into the same session, either the changed
 * copy from the test data folder or the sample file itself. The tests check the difference pairs
 * that the diff viewers of App.RecipeMan and App.RecipeMan.Defs list. Text turns each pair into
 * "left state right", so a test can assert the whole sequence at once. Accepting a pair and then
 * calling Finish(true) copies the other side into the open project, after which the tests read the
 * objects back and inspect the open editors.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Project compare of the sample with Data/Compared.project.xml, a copy whose recipe manager has the separator ";"
	/// and whose definition Defs has R1's Count 15 instead of 10, the extra variable PLC_PRG.bAlarm and no R2.
	/// </summary>
	public class CompareTests
	{
		[Fact]
		public void CompareWithTheChangedCopyShowsExactlyItsDifferences()
		{
			HostSession session = Sample.Open();
			int other = LoadCompared(session);
			Guid recipeMan = session.FindObject("App.RecipeMan"), defs = session.FindObject("App.RecipeMan.Defs");

			// CompareWith returns the guids of the objects that differ, here only the manager and
			// Defs.
			Assert.Equal(new[] { recipeMan, defs }, session.CompareWith(other));
			// The manager differs only by its separator, which is shown as a word rather than the
			// character.
			Assert.Equal(new[] { ":= Modified Semicolon" }, session.CreateDiffViewer(recipeMan, other).Differences.Select(Text));
			// R2, missing on the right, shows once under each of the four variables and once more
			// in the recipe list, five times in all.
			string r2 = "R2 Deleted -";
			Assert.Equal(new[] { "10 Modified 15", r2, r2, r2, r2, "- Inserted PLC_PRG.bAlarm", "R1 Deleted -", r2, "- Inserted R1" },
				session.CreateDiffViewer(defs, other).Differences.Select(Text));
		}

		[Fact]
		public void AcceptedSeparatorAndValueChangeTheOpenProjectAndItsOpenEditors()
		{
			HostSession session = Sample.Open();
			int other = LoadCompared(session);
			Guid recipeMan = session.FindObject("App.RecipeMan"), defs = session.FindObject("App.RecipeMan.Defs");
			IEditorView manView = session.Open(recipeMan);
			RecipeDefinitionEditor defsView = (RecipeDefinitionEditor)session.Open(defs);

			IEmbeddedDiffViewer viewer = session.CreateDiffViewer(recipeMan, other);
			// Single() also checks that the manager has exactly one difference.
			Assert.True(viewer.Accept(viewer.Differences.Single()));
			viewer.Finish(true);
			// After Finish the accepted separator no longer differs, so the list is empty.
			Assert.Empty(viewer.Differences);
			viewer = session.CreateDiffViewer(defs, other);
			// Only the Modified pair is taken, so R1's Count changes from 10 to 15 and nothing
			// else changes.
			Assert.True(viewer.Accept(viewer.Differences.Single(p => p.State == DiffState.Modified)));
			viewer.Finish(true);

			Assert.Equal(";", ((IRecipeManObject3)Sample.Read(session, "App.RecipeMan")).StorageSettings.TokenSeparator);
			// The open manager view shows the new separator by its display text.
			Assert.Equal(Strings.DiffSemicolon, Sample.Find<ComboBox>(manView.Control, "_cbSeparator").Text);
			IRecipeDefinitionObject definition = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Defs");
			Assert.Equal("15", definition.Recipes[0].RecipeValues[0].Value);
			// There are still four variables and two recipes, because neither bAlarm nor the
			// removal of R2 was accepted.
			Assert.Equal(new[] { 4, 2 }, new[] { definition.Variables.Count, definition.Recipes.Count });
			// The open definition editor shows 15 in R1's cell of the first row.
			Assert.Equal("15", defsView.RecipeModel.Sentinel.GetChild(0).GetValue(BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE));
			// Eight of the nine pairs remain.
			Assert.Equal(8, viewer.Differences.Count);
		}

		[Fact]
		public void ComparerReportsIdenticalObjectsEqualAndOnlyWhatTheDiffTreeShowsAsDifferent()
		{
			HostSession session = Sample.Open();
			// Loading the sample file again gives an identical project, so nothing differs.
			int same = session.LoadOtherProject(Sample.ProjectPath);
			Assert.Empty(session.CompareWith(same));

			Guid recipeMan = session.FindObject("App.RecipeMan");
			// Modify changes the object only in the other project.
			Sample.Modify<IRecipeManObject3>(same, recipeMan, r => ((IRecipeManagerStorageSettings6)r.StorageSettings).OverwriteOnDownload = true);
			RecipeManagerObjectComparer comparer = new RecipeManagerObjectComparer();
			IObject left = Sample.Read(session, "App.RecipeMan");
			// A changed OverwriteOnDownload still compares equal, while a changed RecipesInPlc
			// below makes the objects differ.
			Assert.True(comparer.CheckEquality(left, ObjectManager.Instance.GetObjectToRead(same, recipeMan).Object, false, false, true));
			Sample.Modify<IRecipeManObject3>(same, recipeMan, r => r.RecipesInPlc = false);
			Assert.False(comparer.CheckEquality(left, ObjectManager.Instance.GetObjectToRead(same, recipeMan).Object, false, false, true));
		}

		[Fact]
		public void SettingsShownAsTextAreAcceptedBackAsStored()
		{
			HostSession session = Sample.Open();
			int other = LoadCompared(session);
			Guid recipeMan = session.FindObject("App.RecipeMan");
			Sample.Modify<IRecipeManObject3>(other, recipeMan, r => { r.StorageSettings.TokenSeparator = "\t"; r.StorageSettings.ColumnList = "0|3|4"; });

			IEmbeddedDiffViewer viewer = session.CreateDiffViewer(recipeMan, other);
			// The tab is shown as "Tab", and each column list is shown as the names of its
			// columns, so "0|3|4" reads "Variable, Name, Comment".
			Assert.Equal(new[] { ":= Modified Tab", "Variable, Current Value Modified Variable, Name, Comment" }, viewer.Differences.Select(Text));
			foreach (IDiffGenericNodePair pair in viewer.Differences)
				Assert.True(viewer.Accept(pair));
			viewer.Finish(true);

			IRecipeManagerStorageSettings settings = ((IRecipeManObject3)Sample.Read(session, "App.RecipeMan")).StorageSettings;
			// The stored values come back, not their display texts.
			Assert.Equal(new[] { "\t", "0|3|4" }, new[] { settings.TokenSeparator, settings.ColumnList });
		}

		[Fact]
		public void AnEmptyColumnListIsShownAsNoColumns()
		{
			HostSession session = Sample.Open();
			int other = session.LoadOtherProject(Sample.ProjectPath);
			Guid recipeMan = session.FindObject("App.RecipeMan");
			Sample.Modify<IRecipeManObject3>(other, recipeMan, r => r.StorageSettings.ColumnList = "");
			// An empty list gives an empty right side after "Modified ".
			Assert.Equal(new[] { "Variable, Current Value Modified " }, session.CreateDiffViewer(recipeMan, other).Differences.Select(Text));
		}

		[Fact]
		public void AcceptingTheMissingRecipeAndTheExtraVariableMakesTheDefinitionEqual()
		{
			HostSession session = Sample.Open();
			int other = LoadCompared(session);
			Guid defs = session.FindObject("App.RecipeMan.Defs");
			IEmbeddedDiffViewer viewer = session.CreateDiffViewer(defs, other);

			// R2 below a variable goes only with the recipe in the definition's recipe list, which takes all of them.
			Assert.False(viewer.Accept(viewer.Differences[1]));
			// Accepting the R2 of the recipe list removes all five R2 pairs at once.
			Assert.True(viewer.Accept(viewer.Differences.Last(p => Text(p) == "R2 Deleted -")));
			Assert.Equal(new[] { "10 Modified 15", "- Inserted PLC_PRG.bAlarm", "R1 Deleted -", "- Inserted R1" }, viewer.Differences.Select(Text));
			// Differences[1] is now the inserted PLC_PRG.bAlarm.
			Assert.True(viewer.Accept(viewer.Differences[1]));
			viewer.Finish(true);

			IRecipeDefinitionObject definition = (IRecipeDefinitionObject)Sample.Read(session, "App.RecipeMan.Defs");
			Assert.Equal(new[] { "R1" }, definition.Recipes.Cast<IRecipe>().Select(r => r.Name));
			// R1 gets bAlarm's value FALSE from the copy, while Count stays 10.
			Assert.Equal(new[] { "10", "25.5", "TRUE", "200", "FALSE" }, definition.Recipes[0].RecipeValues.Select(v => v.Value));
			// With as many values on both sides, R1 of the recipe list still differs by Count's value.
			Assert.Equal(new[] { "10 Modified 15", "R1 Deleted -", "- Inserted R1" }, viewer.Differences.Select(Text));
		}

		static int LoadCompared(HostSession session)
		{
			// Resolves the data file next to the test assemblies and returns the handle of the
			// loaded project.
			return session.LoadOtherProject(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Compared.project.xml"));
		}

		/// <summary>"left state right", "-" for a missing side.</summary>
		static string Text(IDiffGenericNodePair pair)
		{
			// Gives, for instance, "10 Modified 15" or "- Inserted R1".
			return (pair.Left != null ? pair.Left.GetString() : "-") + " " + pair.State + " " + (pair.Right != null ? pair.Right.GetString() : "-");
		}
	}
}
