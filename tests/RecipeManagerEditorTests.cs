/*
 * Drives the recipe manager editor through its controls, which it finds by name in the opened
 * view. It then saves and reads the stored object back, to check which edits reached it and which
 * invalid ones did not.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.RecipeManEditor;
using PELTELOR.ElreVia.RecipeManObject;
using Xunit;

namespace Tests
{
	public class RecipeManagerEditorTests
	{
		[Fact]
		public void ChangesOnBothTabsAreSavedToTheObject()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan"));
			Control editor = view.Control;

			// The test expects index 2 of the separator list to store a comma as the token
			// separator.
			Sample.Find<ComboBox>(editor, "_cbSeparator").SelectedIndex = 2;
			CheckedListBox columns = Sample.Find<CheckedListBox>(editor, "_clbColumns");
			// The sample already has items 0 and 1 checked, so checking item 4 as well makes the
			// stored list 0|1|4.
			columns.SetItemChecked(4, true);
			Sample.Find<RadioButton>(editor, "_rbNoNotWriteMinMaxToVariables").Checked = true;
			CheckBox autoSave = Sample.Find<CheckBox>(editor, "_cbAutoSaveRecipes");
			autoSave.Checked = !autoSave.Checked;
			Sample.Find<CheckBox>(editor, "_cbRecipesInPlc").Checked = false;
			view.Editor.Save(true);

			IRecipeManObject3 recipeMan = (IRecipeManObject3)Sample.Read(session, "App.RecipeMan");
			Assert.Equal(",", recipeMan.StorageSettings.TokenSeparator);
			Assert.Equal("0|1|4", recipeMan.StorageSettings.ColumnList);
			Assert.False(recipeMan.RecipesInPlc);
			Assert.Equal(RecipeManagerWriteType.DoNotLimitVariables, ((IRecipeManagerStorageSettings4)recipeMan.StorageSettings).WriteType);
		}

		[Fact]
		public void ABadExtensionOrNoColumnShowsItsErrorAndKeepsTheStoredValue()
		{
			HostSession session = Sample.Open();
			IEditorView view = session.Open(session.FindObject("App.RecipeMan"));
			Label error = Sample.Find<Label>(view.Control, "_errorLabel");
			TextBox extension = Sample.Find<TextBox>(view.Control, "_tbFileExtension");

			foreach (string stBad in new[] { "txt", ".", ".a.b", ".a/" })
			{
				extension.Text = stBad;
				Leave(extension);
				// Each of the four texts is rejected, and the extension error shows as soon as the
				// box is left.
				Assert.Equal(Strings.RecipeManExtensionConfiguration_Error, error.Text);
			}
			CheckedListBox columns = Sample.Find<CheckedListBox>(view.Control, "_clbColumns");
			columns.SetItemChecked(0, false);
			// Unchecking column 0 is allowed because column 1 stays checked; unchecking that last
			// one too leaves no column and shows the column error.
			Assert.Equal("", error.Text);
			columns.SetItemChecked(1, false);
			Assert.Equal(Strings.RecipeManColumnConfiguration_Error, error.Text);
			view.Editor.Save(true);

			IRecipeManObject3 recipeMan = (IRecipeManObject3)Sample.Read(session, "App.RecipeMan");
			// Neither the rejected extensions nor the empty column list reach the object, so the
			// sample's stored values survive the save.
			Assert.Equal(".txtrecipe", recipeMan.StorageSettings.FileExtension);
			Assert.Equal("1", recipeMan.StorageSettings.ColumnList);
		}

		/// <summary>The text box loses the focus, which is when the tab takes its text.</summary>
		static void Leave(Control control)
		{
			// OnLeave is protected, so reflection is used to raise the Leave event without moving
			// the real focus.
			typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
		}
	}
}
