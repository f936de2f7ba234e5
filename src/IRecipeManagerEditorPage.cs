using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	/// <summary>
	/// One tab page of the RecipeManagerEditor. The editor shows Control in a tab named PageName
	/// and calls Reload when the object changes or the tab is selected.
	/// </summary>
	internal interface IRecipeManagerEditorPage
	{
		string PageName { get; }
		Control Control { get; }
		Icon Icon { get; }
		void Reload();
	}
}
