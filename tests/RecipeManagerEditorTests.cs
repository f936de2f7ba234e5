using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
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

			Sample.Find<ComboBox>(editor, "_cbSeparator").SelectedIndex = 2;
			CheckedListBox columns = Sample.Find<CheckedListBox>(editor, "_clbColumns");
			columns.SetItemChecked(4, true);
			Sample.Find<CheckBox>(editor, "_cbRecipesInPlc").Checked = false;
			view.Editor.Save(true);

			IRecipeManObject3 recipeMan = (IRecipeManObject3)Sample.Read(session, "App.RecipeMan");
			Assert.Equal(",", recipeMan.StorageSettings.TokenSeparator);
			Assert.Equal("0|1|4", recipeMan.StorageSettings.ColumnList);
			Assert.False(recipeMan.RecipesInPlc);
		}
	}
}
