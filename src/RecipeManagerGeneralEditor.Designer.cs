namespace PELTELOR.ElreVia.RecipeManEditor
{
	partial class RecipeManagerGeneralEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecipeManagerGeneralEditor));
            this._cbRecipesInPlc = new System.Windows.Forms.CheckBox();
            this._noteLabel = new System.Windows.Forms.Label();
            this._cbAutoSaveRecipes = new System.Windows.Forms.CheckBox();
            this._gbSaveRecipe = new System.Windows.Forms.GroupBox();
            this._gbLoadRecipe = new System.Windows.Forms.GroupBox();
            this._rbLoadMatchingVariables = new System.Windows.Forms.RadioButton();
            this._rbLoadByExactMatch = new System.Windows.Forms.RadioButton();
            this._cbOverwriteOnDownload = new System.Windows.Forms.CheckBox();
            this._gbWriteRecipe = new System.Windows.Forms.GroupBox();
            this._rbNoNotWriteMinMaxToVariables = new System.Windows.Forms.RadioButton();
            this._rbLimitVariablesToMinMax = new System.Windows.Forms.RadioButton();
            this._gbCompareRecipe = new System.Windows.Forms.GroupBox();
            this._cbCompareRecipes = new System.Windows.Forms.CheckBox();
            this._gbSaveRecipe.SuspendLayout();
            this._gbLoadRecipe.SuspendLayout();
            this._gbWriteRecipe.SuspendLayout();
            this._gbCompareRecipe.SuspendLayout();
            this.SuspendLayout();
            // 
            // _cbRecipesInPlc
            // 
            resources.ApplyResources(this._cbRecipesInPlc, "_cbRecipesInPlc");
            this._cbRecipesInPlc.Name = "_cbRecipesInPlc";
            this._cbRecipesInPlc.UseVisualStyleBackColor = true;
            this._cbRecipesInPlc.CheckedChanged += new System.EventHandler(this.RecipesInPlcCheckedChanged);
            this._cbRecipesInPlc.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._cbRecipesInPlc.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // _noteLabel
            // 
            resources.ApplyResources(this._noteLabel, "_noteLabel");
            this._noteLabel.BackColor = System.Drawing.SystemColors.Info;
            this._noteLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._noteLabel.ForeColor = System.Drawing.Color.Blue;
            this._noteLabel.Name = "_noteLabel";
            // 
            // _cbAutoSaveRecipes
            // 
            resources.ApplyResources(this._cbAutoSaveRecipes, "_cbAutoSaveRecipes");
            this._cbAutoSaveRecipes.Name = "_cbAutoSaveRecipes";
            this._cbAutoSaveRecipes.UseVisualStyleBackColor = true;
            this._cbAutoSaveRecipes.CheckedChanged += new System.EventHandler(this._cbAutoSaveRecipes_CheckedChanged);
            this._cbAutoSaveRecipes.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._cbAutoSaveRecipes.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // _gbSaveRecipe
            // 
            this._gbSaveRecipe.Controls.Add(this._cbAutoSaveRecipes);
            resources.ApplyResources(this._gbSaveRecipe, "_gbSaveRecipe");
            this._gbSaveRecipe.Name = "_gbSaveRecipe";
            this._gbSaveRecipe.TabStop = false;
            // 
            // _gbLoadRecipe
            // 
            this._gbLoadRecipe.Controls.Add(this._rbLoadMatchingVariables);
            this._gbLoadRecipe.Controls.Add(this._rbLoadByExactMatch);
            resources.ApplyResources(this._gbLoadRecipe, "_gbLoadRecipe");
            this._gbLoadRecipe.Name = "_gbLoadRecipe";
            this._gbLoadRecipe.TabStop = false;
            // 
            // _rbLoadMatchingVariables
            // 
            resources.ApplyResources(this._rbLoadMatchingVariables, "_rbLoadMatchingVariables");
            this._rbLoadMatchingVariables.Name = "_rbLoadMatchingVariables";
            this._rbLoadMatchingVariables.TabStop = true;
            this._rbLoadMatchingVariables.UseVisualStyleBackColor = true;
            this._rbLoadMatchingVariables.CheckedChanged += new System.EventHandler(this._rbLoadMatchingVariables_CheckedChanged);
            this._rbLoadMatchingVariables.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._rbLoadMatchingVariables.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // _rbLoadByExactMatch
            // 
            resources.ApplyResources(this._rbLoadByExactMatch, "_rbLoadByExactMatch");
            this._rbLoadByExactMatch.Name = "_rbLoadByExactMatch";
            this._rbLoadByExactMatch.TabStop = true;
            this._rbLoadByExactMatch.UseVisualStyleBackColor = true;
            this._rbLoadByExactMatch.CheckedChanged += new System.EventHandler(this._rbLoadByExactMatch_CheckedChanged);
            this._rbLoadByExactMatch.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._rbLoadByExactMatch.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // _cbOverwriteOnDownload
            // 
            resources.ApplyResources(this._cbOverwriteOnDownload, "_cbOverwriteOnDownload");
            this._cbOverwriteOnDownload.Name = "_cbOverwriteOnDownload";
            this._cbOverwriteOnDownload.UseVisualStyleBackColor = true;
            this._cbOverwriteOnDownload.CheckedChanged += new System.EventHandler(this._cbOverwriteOnDownload_CheckedChanged);
            this._cbOverwriteOnDownload.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._cbOverwriteOnDownload.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // _gbWriteRecipe
            // 
            this._gbWriteRecipe.Controls.Add(this._rbNoNotWriteMinMaxToVariables);
            this._gbWriteRecipe.Controls.Add(this._rbLimitVariablesToMinMax);
            resources.ApplyResources(this._gbWriteRecipe, "_gbWriteRecipe");
            this._gbWriteRecipe.Name = "_gbWriteRecipe";
            this._gbWriteRecipe.TabStop = false;
            // 
            // _rbNoNotWriteMinMaxToVariables
            // 
            resources.ApplyResources(this._rbNoNotWriteMinMaxToVariables, "_rbNoNotWriteMinMaxToVariables");
            this._rbNoNotWriteMinMaxToVariables.Name = "_rbNoNotWriteMinMaxToVariables";
            this._rbNoNotWriteMinMaxToVariables.TabStop = true;
            this._rbNoNotWriteMinMaxToVariables.UseVisualStyleBackColor = true;
            this._rbNoNotWriteMinMaxToVariables.CheckedChanged += new System.EventHandler(this._rbDoNotWriteMinMaxToVariables_CheckedChanged);
            // 
            // _rbLimitVariablesToMinMax
            // 
            resources.ApplyResources(this._rbLimitVariablesToMinMax, "_rbLimitVariablesToMinMax");
            this._rbLimitVariablesToMinMax.Name = "_rbLimitVariablesToMinMax";
            this._rbLimitVariablesToMinMax.TabStop = true;
            this._rbLimitVariablesToMinMax.UseVisualStyleBackColor = true;
            this._rbLimitVariablesToMinMax.CheckedChanged += new System.EventHandler(this._rbLimitVariablesToMinMax_CheckedChanged);
            // 
            // _gbCompareRecipe
            // 
            this._gbCompareRecipe.Controls.Add(this._cbCompareRecipes);
            resources.ApplyResources(this._gbCompareRecipe, "_gbCompareRecipe");
            this._gbCompareRecipe.Name = "_gbCompareRecipe";
            this._gbCompareRecipe.TabStop = false;
            // 
            // _cbCompareRecipes
            // 
            resources.ApplyResources(this._cbCompareRecipes, "_cbCompareRecipes");
            this._cbCompareRecipes.Name = "_cbCompareRecipes";
            this._cbCompareRecipes.UseVisualStyleBackColor = true;
            this._cbCompareRecipes.CheckedChanged += new System.EventHandler(this._cbCompareRecipes_CheckedChanged);
            this._cbCompareRecipes.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this._cbCompareRecipes.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            // 
            // RecipeManagerGeneralEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._cbOverwriteOnDownload);
            this.Controls.Add(this._gbCompareRecipe);
            this.Controls.Add(this._gbWriteRecipe);
            this.Controls.Add(this._gbLoadRecipe);
            this.Controls.Add(this._gbSaveRecipe);
            this.Controls.Add(this._noteLabel);
            this.Controls.Add(this._cbRecipesInPlc);
            this.Name = "RecipeManagerGeneralEditor";
            this.Load += new System.EventHandler(this.RecipeManagerGeneralEditor_Load);
            this._gbSaveRecipe.ResumeLayout(false);
            this._gbSaveRecipe.PerformLayout();
            this._gbLoadRecipe.ResumeLayout(false);
            this._gbLoadRecipe.PerformLayout();
            this._gbWriteRecipe.ResumeLayout(false);
            this._gbWriteRecipe.PerformLayout();
            this._gbCompareRecipe.ResumeLayout(false);
            this._gbCompareRecipe.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.CheckBox _cbRecipesInPlc;
		private System.Windows.Forms.Label _noteLabel;
        private System.Windows.Forms.CheckBox _cbAutoSaveRecipes;
        private System.Windows.Forms.GroupBox _gbSaveRecipe;
        private System.Windows.Forms.GroupBox _gbLoadRecipe;
        private System.Windows.Forms.RadioButton _rbLoadMatchingVariables;
        private System.Windows.Forms.RadioButton _rbLoadByExactMatch;
        private System.Windows.Forms.GroupBox _gbWriteRecipe;
        private System.Windows.Forms.RadioButton _rbNoNotWriteMinMaxToVariables;
        private System.Windows.Forms.RadioButton _rbLimitVariablesToMinMax;
        private System.Windows.Forms.GroupBox _gbCompareRecipe;
        private System.Windows.Forms.CheckBox _cbCompareRecipes;
        private System.Windows.Forms.CheckBox _cbOverwriteOnDownload;
    }
}
