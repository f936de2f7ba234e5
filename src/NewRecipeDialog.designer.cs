using System;

using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  [AssociatedOnlineHelpTopicAttribute("elrevia.chm::/_cds_cmd_add_new_recipe.htm")]
  [AssociatedOnlineHelpTopicAttribute("core.RecipeManager.RecipeCommands.chm::/Add_a_new_recipe.htm")]
  public class NewRecipeDialog : System.Windows.Forms.Form
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public NewRecipeDialog(ExistingRecipeInformation[] existingRecipes)
    {
      System.Diagnostics.Debug.Assert(existingRecipes != null);
      if (existingRecipes == null)
        throw new ArgumentNullException("existingRecipes");
      InitializeComponent();

      _cbCopyFromExisting.Items.Add(Strings.CreateEmptyRecipe);
      int iDefault = 0;
      for (int i = 0; i < existingRecipes.Length; ++i)
      {
        _cbCopyFromExisting.Items.Add(existingRecipes[i]);
        if (existingRecipes[i].Selected)
          iDefault = i + 1;
      }
      _cbCopyFromExisting.SelectedIndex = iDefault;
      UpdateButtonStates();
    }

    public string RecipeToCopyInfoFrom
    {
      get
      {
        ExistingRecipeInformation eri = _cbCopyFromExisting.SelectedItem as ExistingRecipeInformation;
        return eri == null ? null : eri.Recipe.Name;
      }
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewRecipeDialog));
      this._cancelButton = new System.Windows.Forms.Button();
      this._okButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this._tbName = new System.Windows.Forms.TextBox();
      this._cbCopyFromExisting = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Name = "_cancelButton";
      // 
      // _okButton
      // 
      resources.ApplyResources(this._okButton, "_okButton");
      this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._okButton.Name = "_okButton";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // _tbName
      // 
      resources.ApplyResources(this._tbName, "_tbName");
      this._tbName.Name = "_tbName";
      this._tbName.TextChanged += new System.EventHandler(this._tbName_TextChanged);
      // 
      // _cbCopyFromExisting
      // 
      resources.ApplyResources(this._cbCopyFromExisting, "_cbCopyFromExisting");
      this._cbCopyFromExisting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._cbCopyFromExisting.FormattingEnabled = true;
      this._cbCopyFromExisting.Name = "_cbCopyFromExisting";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // NewRecipeDialog
      // 
      this.AcceptButton = this._okButton;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this._cancelButton;
      this.Controls.Add(this.label2);
      this.Controls.Add(this._cbCopyFromExisting);
      this.Controls.Add(this._tbName);
      this.Controls.Add(this.label1);
      this.Controls.Add(this._cancelButton);
      this.Controls.Add(this._okButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NewRecipeDialog";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.Button _okButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox _tbName;
    private System.Windows.Forms.ComboBox _cbCopyFromExisting;
    private System.Windows.Forms.Label label2;
    #endregion
    #region private members
    /// <summary>
    /// Return the name of the recipe
    /// </summary>
    public string RecipeName
    {
      get
      {
        return _tbName.Text;
      }
    }
    private void _tbName_TextChanged(object sender, EventArgs e)
    {
      if (Utilities.IsValidName(_tbName.Text))
      {
        UpdateButtonStates();
      }
      else
      {
        _okButton.Enabled = false;
      }
    }
    /// <summary>
    /// Helper method to update dependent button states
    /// </summary>
    private void UpdateButtonStates()
    {
      _okButton.Enabled = _tbName.Text.Length > 0;
      for (int i = 0; i < _cbCopyFromExisting.Items.Count; i++)
      {
        if (_okButton.Enabled == true && _cbCopyFromExisting.Items[i] is ExistingRecipeInformation
          && ((ExistingRecipeInformation)_cbCopyFromExisting.Items[i]).Recipe.Name.Equals(_tbName.Text))
        {
          _okButton.Enabled = false;
        }
      }
    }
    #endregion
  }
  /// <summary>
  /// Helper class for information about an existing recipe
  /// </summary>
  public class ExistingRecipeInformation
  {
    /// <summary>
    /// Construct an instance with the specified parameters
    /// </summary>
    public ExistingRecipeInformation(IRecipe recipe, bool bSelected)
    {
      if (recipe == null)
        throw new ArgumentNullException("recipe");
      _recipe = recipe;
      _bSelected = bSelected;
    }
    /// <summary>
    /// The recipe information is about
    /// </summary>
    public IRecipe Recipe { get { return _recipe; } }
    /// <summary>
    /// Indicates whether the recipe is selected
    /// </summary>
    public bool Selected { get { return _bSelected; } }
    /// <summary>
    /// Return the name of the recipe to allow direct use in combo boxes
    /// </summary>
    /// <returns>the name of the recipe</returns>
    /// <remarks>
    /// If this information is used in combo boxes it is enough to just add the instance in order to 
    /// have the text of the recipe shown in the list.
    /// </remarks>
    public override string ToString()
    {
      return _recipe.Name;
    }

    private IRecipe _recipe;
    private bool _bSelected;
  }
}
