/*
 * Shows a list of variable names in a one-column details list view with an OK button. Callers fill
 * it with Refill, set the caption with SetTitle and call SetColumnWidth; after that, the column
 * width is reapplied whenever a user resize ends. InitializeComponent loads layout, text and sizes
 * from the form's resources.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Dialog that lists the names of the variables affected by a structured variable update.
    /// </summary>
    public class UpdateStructuredVariablesDetailsDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _dividerLabel;
        private System.Windows.Forms.Button _btOK;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader variableNames;

        /// <summary />
        public UpdateStructuredVariablesDetailsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears before adding, so each call replaces the list instead of appending to it; an
        /// empty array leaves it empty.
        /// </summary>
        public void Refill(string[] items)
        {
            listView1.Items.Clear();
            foreach (string item in items)
            {
                listView1.Items.Add(item);
            }
        }

        public void SetTitle(string stTitle)
        {
            this.Text = stTitle;
        }

        public void SetColumnWidth()
        {
            // Columns[0] is the single variableNames column; a form 400 wide gives a column 354
            // wide.
            listView1.Columns[0].Width = this.Width - 46;
        }

        /// <summary>
        /// ResizeEnd fires only when a user move or resize finishes, so the first width has to come
        /// from SetColumnWidth.
        /// </summary>
        private void UpdateStructuredVariablesDetailsDialog_ResizeEnd(object sender, EventArgs e)
        {
            listView1.Columns[0].Width = this.Width - 46;
        }

        #region form designer generated code

        /// <summary>
        /// Clean up all used resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateStructuredVariablesDetailsDialog));
            this._dividerLabel = new System.Windows.Forms.Label();
            this._btOK = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.variableNames = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // _dividerLabel
            // 
            resources.ApplyResources(this._dividerLabel, "_dividerLabel");
            this._dividerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._dividerLabel.Name = "_dividerLabel";
            // 
            // _btOK
            // 
            resources.ApplyResources(this._btOK, "_btOK");
            this._btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btOK.Name = "_btOK";
            // 
            // listView1
            // 
            resources.ApplyResources(this.listView1, "listView1");
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.variableNames});
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Name = "listView1";
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // variableNames
            // 
            resources.ApplyResources(this.variableNames, "variableNames");
            // 
            // UpdateStructuredVariablesDetailsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this._dividerLabel);
            this.Controls.Add(this._btOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateStructuredVariablesDetailsDialog";
            this.ShowInTaskbar = false;
            this.ResizeEnd += new System.EventHandler(this.UpdateStructuredVariablesDetailsDialog_ResizeEnd);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
