using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace PELTELOR.ElreVia.RecipeManEditor
{
	public partial class UpdateStructuredVariablesDialog : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label _dividerLabel;
		private System.Windows.Forms.Button _btCancel;
		private System.Windows.Forms.Button _btOK;
		private System.Windows.Forms.CheckBox _cbRemoveNotExistingVars;
		private System.Windows.Forms.CheckBox _cbUpdateStructsFBs;
		private System.Windows.Forms.CheckBox _cbUpdateArrays;
		private System.Windows.Forms.CheckBox _cbUpdateGVLs;
		private System.Windows.Forms.CheckBox _cbUpdatePRGs;
		private System.Windows.Forms.LinkLabel _lbRemoveVars;
		private System.Windows.Forms.LinkLabel _lbUpdateStructsFBs;
		private System.Windows.Forms.LinkLabel _lbUpdateArrays;
		private System.Windows.Forms.LinkLabel _lbUpdateGVLs;
		private System.Windows.Forms.LinkLabel _lbUpdatePRGs;
		private System.Windows.Forms.Label _noteLabel;
		private ErrorProvider _warningProvider;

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateStructuredVariablesDialog));
            this._dividerLabel = new System.Windows.Forms.Label();
            this._btCancel = new System.Windows.Forms.Button();
            this._btOK = new System.Windows.Forms.Button();
            this._cbRemoveNotExistingVars = new System.Windows.Forms.CheckBox();
            this._lbUpdateStructsFBs = new System.Windows.Forms.LinkLabel();
            this._cbUpdateStructsFBs = new System.Windows.Forms.CheckBox();
            this._lbUpdateArrays = new System.Windows.Forms.LinkLabel();
            this._cbUpdateArrays = new System.Windows.Forms.CheckBox();
            this._lbUpdateGVLs = new System.Windows.Forms.LinkLabel();
            this._cbUpdateGVLs = new System.Windows.Forms.CheckBox();
            this._lbUpdatePRGs = new System.Windows.Forms.LinkLabel();
            this._cbUpdatePRGs = new System.Windows.Forms.CheckBox();
            this._lbRemoveVars = new System.Windows.Forms.LinkLabel();
            this._noteLabel = new System.Windows.Forms.Label();
            this._warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._warningProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _dividerLabel
            // 
            resources.ApplyResources(this._dividerLabel, "_dividerLabel");
            this._dividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._dividerLabel.Name = "_dividerLabel";
            // 
            // _btCancel
            // 
            resources.ApplyResources(this._btCancel, "_btCancel");
            this._btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btCancel.Name = "_btCancel";
            // 
            // _btOK
            // 
            resources.ApplyResources(this._btOK, "_btOK");
            this._btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btOK.Name = "_btOK";
            this._btOK.Click += new System.EventHandler(this._btOK_Click);
            // 
            // _cbRemoveNotExistingVars
            // 
            resources.ApplyResources(this._cbRemoveNotExistingVars, "_cbRemoveNotExistingVars");
            this._cbRemoveNotExistingVars.Name = "_cbRemoveNotExistingVars";
            this._cbRemoveNotExistingVars.UseVisualStyleBackColor = true;
            this._cbRemoveNotExistingVars.CheckedChanged += new System.EventHandler(this.CBChanged);
            // 
            // _lbUpdateStructsFBs
            // 
            resources.ApplyResources(this._lbUpdateStructsFBs, "_lbUpdateStructsFBs");
            this._lbUpdateStructsFBs.Name = "_lbUpdateStructsFBs";
            this._lbUpdateStructsFBs.TabStop = true;
            this._lbUpdateStructsFBs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lbUpdateStructsFBs_LinkClicked);
            // 
            // _cbUpdateStructsFBs
            // 
            resources.ApplyResources(this._cbUpdateStructsFBs, "_cbUpdateStructsFBs");
            this._cbUpdateStructsFBs.Name = "_cbUpdateStructsFBs";
            this._cbUpdateStructsFBs.UseVisualStyleBackColor = true;
            this._cbUpdateStructsFBs.CheckedChanged += new System.EventHandler(this.CBChanged);
            // 
            // _lbUpdateArrays
            // 
            resources.ApplyResources(this._lbUpdateArrays, "_lbUpdateArrays");
            this._lbUpdateArrays.Name = "_lbUpdateArrays";
            this._lbUpdateArrays.TabStop = true;
            this._lbUpdateArrays.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lbUpdateArrays_LinkClicked);
            // 
            // _cbUpdateArrays
            // 
            resources.ApplyResources(this._cbUpdateArrays, "_cbUpdateArrays");
            this._cbUpdateArrays.Name = "_cbUpdateArrays";
            this._cbUpdateArrays.UseVisualStyleBackColor = true;
            this._cbUpdateArrays.CheckedChanged += new System.EventHandler(this.CBChanged);
            // 
            // _lbUpdateGVLs
            // 
            resources.ApplyResources(this._lbUpdateGVLs, "_lbUpdateGVLs");
            this._lbUpdateGVLs.Name = "_lbUpdateGVLs";
            this._lbUpdateGVLs.TabStop = true;
            this._lbUpdateGVLs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lbUpdateGVLs_LinkClicked);
            // 
            // _cbUpdateGVLs
            // 
            resources.ApplyResources(this._cbUpdateGVLs, "_cbUpdateGVLs");
            this._cbUpdateGVLs.Name = "_cbUpdateGVLs";
            this._cbUpdateGVLs.UseVisualStyleBackColor = true;
            this._cbUpdateGVLs.CheckedChanged += new System.EventHandler(this.CBChanged);
            // 
            // _lbUpdatePRGs
            // 
            resources.ApplyResources(this._lbUpdatePRGs, "_lbUpdatePRGs");
            this._lbUpdatePRGs.Name = "_lbUpdatePRGs";
            this._lbUpdatePRGs.TabStop = true;
            this._lbUpdatePRGs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lbUpdatePRGs_LinkClicked);
            // 
            // _cbUpdatePRGs
            // 
            resources.ApplyResources(this._cbUpdatePRGs, "_cbUpdatePRGs");
            this._cbUpdatePRGs.Name = "_cbUpdatePRGs";
            this._cbUpdatePRGs.UseVisualStyleBackColor = true;
            this._cbUpdatePRGs.CheckedChanged += new System.EventHandler(this.CBChanged);
            // 
            // _lbRemoveVars
            // 
            resources.ApplyResources(this._lbRemoveVars, "_lbRemoveVars");
            this._lbRemoveVars.Name = "_lbRemoveVars";
            this._lbRemoveVars.TabStop = true;
            this._lbRemoveVars.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._lbRemoveVars_LinkClicked);
            // 
            // _noteLabel
            // 
            resources.ApplyResources(this._noteLabel, "_noteLabel");
            this._noteLabel.BackColor = System.Drawing.SystemColors.Info;
            this._noteLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._noteLabel.ForeColor = System.Drawing.Color.Blue;
            this._noteLabel.Name = "_noteLabel";
            // 
            // _warningProvider
            // 
            this._warningProvider.ContainerControl = this;
            resources.ApplyResources(this._warningProvider, "_warningProvider");
            // 
            // UpdateStructuredVariablesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._noteLabel);
            this.Controls.Add(this._lbRemoveVars);
            this.Controls.Add(this._lbUpdatePRGs);
            this.Controls.Add(this._cbUpdatePRGs);
            this.Controls.Add(this._lbUpdateGVLs);
            this.Controls.Add(this._cbUpdateGVLs);
            this.Controls.Add(this._lbUpdateArrays);
            this.Controls.Add(this._cbUpdateArrays);
            this.Controls.Add(this._lbUpdateStructsFBs);
            this.Controls.Add(this._cbUpdateStructsFBs);
            this.Controls.Add(this._cbRemoveNotExistingVars);
            this.Controls.Add(this._dividerLabel);
            this.Controls.Add(this._btCancel);
            this.Controls.Add(this._btOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateStructuredVariablesDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this._warningProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
