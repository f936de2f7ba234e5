/*
 * Shows and edits the storage settings of a recipe manager object on one editor tab: storage type,
 * file path, file extension, token separator and the columns a recipe file holds. Reload copies
 * the settings from the editor's object to read into the controls and passes each control with its
 * access value from the target settings to RecipeManagerGeneralEditor.AdaptControlState. While
 * Reload runs, _bDuringReload makes the change handlers write nothing, so filling the controls is
 * not taken as user input. Each handler checks its control's value and hands a setter to Change,
 * which applies it to the object to modify. Columns are stored as their indices into COLUMNS,
 * joined by '|'.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// The Storage tab of the recipe manager editor: storage type, file path, file extension, token
    /// separator and the columns a recipe file holds. Like the General tab it reads the settings
    /// from the editor's object to read and writes each change through its object to modify.
    /// </summary>
    public class RecipeManagerStorageEditor : UserControl, IRecipeManagerEditorPage
    {
        /// <summary>
        /// The columns a recipe file can hold, by their number in ColumnList.
        /// </summary>
        private static readonly string[] COLUMNS = new string[] { Strings.Variable, Strings.CurVal, Strings.Type, Strings.Name, Strings.Comment, Strings.MinVal, Strings.MaxVal };
        /// <summary>
        /// Same order as the _cbSeparator items (tab, semicolon, comma, space), so a selected index
        /// maps straight to its character, e.g. index 1 gives ";".
        /// </summary>
        private static readonly string[] SEPARATORS = new string[] { "\t", ";", ",", " " };
        /// <summary>
        /// Same order as the _cbStorageType items (Textual, Binary); Reload and
        /// OnStorageTypeChanged translate between combo index and storage type through this array.
        /// </summary>
        private static readonly RecipeManagerStorageType[] STORAGE_TYPES = new RecipeManagerStorageType[] { RecipeManagerStorageType.Textual, RecipeManagerStorageType.Binary };

        private readonly IEditor _parentEditor;
        /// <summary>
        /// True for the whole of Reload and reset in its finally block, so an exception in Reload
        /// does not leave the page unable to write.
        /// </summary>
        private bool _bDuringReload;

        private ComboBox _cbStorageType;
        private TextBox _tbFilePath;
        private Button _btnSelectDirectory;
        private TextBox _tbFileExtension;
        private ComboBox _cbSeparator;
        private CheckedListBox _clbColumns;
        private Label _errorLabel;

        public RecipeManagerStorageEditor(IEditor parentEditor)
        {
            if (parentEditor == null)
            {
                throw new ArgumentNullException("parentEditor");
            }
            this._parentEditor = parentEditor;
            this.InitializeComponent();
        }

        /// <summary>
        /// Label i sits at y = 15 + 30 * i, matching the control rows at y 12, 42, 72, 102 and 132.
        /// The text boxes write on Leave, not on each keystroke; the separator combo writes on both
        /// SelectedIndexChanged and Leave, so typed text is taken as well as a picked item.
        /// </summary>
        private void InitializeComponent()
        {
            this._cbStorageType = new ComboBox { Name = "_cbStorageType", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(140, 12), Size = new Size(200, 21) };
            this._cbStorageType.Items.AddRange(new object[] { Strings.Textual, Strings.Binary });
            this._tbFilePath = new TextBox { Name = "_tbFilePath", Location = new Point(140, 42), Size = new Size(300, 20) };
            this._btnSelectDirectory = new Button { Name = "_btnSelectDirectory", Text = "...", Location = new Point(446, 41), Size = new Size(30, 22) };
            this._tbFileExtension = new TextBox { Name = "_tbFileExtension", Location = new Point(140, 72), Size = new Size(120, 20) };
            this._cbSeparator = new ComboBox { Name = "_cbSeparator", Location = new Point(140, 102), Size = new Size(120, 21) };
            this._cbSeparator.Items.AddRange(new object[] { Strings.DiffTab, Strings.DiffSemicolon, Strings.DiffComma, Strings.DiffSpace });
            this._clbColumns = new CheckedListBox { Name = "_clbColumns", Location = new Point(140, 132), Size = new Size(200, 115), CheckOnClick = true };
            this._clbColumns.Items.AddRange(COLUMNS);
            this._errorLabel = new Label { Name = "_errorLabel", Location = new Point(12, 257), Size = new Size(464, 36), ForeColor = Color.Red };

            string[] labels = new string[] { Strings.DiffStorageType, Strings.DiffFilePath, Strings.DiffFileExtension, Strings.DiffTokenSeparator, Strings.DiffColumnList };
            for (int i = 0; i < labels.Length; i++)
            {
                this.Controls.Add(new Label { Text = labels[i], Location = new Point(12, 15 + 30 * i), Size = new Size(125, 20) });
            }
            this.Controls.AddRange(new Control[] { this._cbStorageType, this._tbFilePath, this._btnSelectDirectory, this._tbFileExtension, this._cbSeparator, this._clbColumns, this._errorLabel });

            this._cbStorageType.SelectedIndexChanged += new EventHandler(this.OnStorageTypeChanged);
            this._tbFilePath.Leave += new EventHandler(this.OnFilePathChanged);
            this._btnSelectDirectory.Click += new EventHandler(this.OnSelectDirectory);
            this._tbFileExtension.Leave += new EventHandler(this.OnFileExtensionChanged);
            this._cbSeparator.SelectedIndexChanged += new EventHandler(this.OnSeparatorChanged);
            this._cbSeparator.Leave += new EventHandler(this.OnSeparatorChanged);
            this._clbColumns.ItemCheck += new ItemCheckEventHandler(this.OnColumnChecked);
            this.Name = "RecipeManagerStorageEditor";
            this.Size = new Size(490, 300);
        }

        #region IRecipeManagerEditorPage Member

        public Control Control
        {
            get { return this; }
        }

        public Icon Icon
        {
            get { return null; }
        }

        public string PageName
        {
            get { return Strings.StoragePageName; }
        }

        public void Reload()
        {
            try
            {
                _bDuringReload = true;
                _errorLabel.Text = string.Empty;
                // If the object is not an IRecipeManObject2, the page is disabled and its controls
                // keep what they showed before.
                IRecipeManObject2 recipeMan = _parentEditor.GetObjectToRead().Object as IRecipeManObject2;
                this.Enabled = recipeMan != null;
                if (recipeMan == null)
                {
                    return;
                }
                IRecipeManagerStorageSettings settings = recipeMan.StorageSettings;
                // A storage type missing from STORAGE_TYPES gives index -1, which clears the
                // selection.
                _cbStorageType.SelectedIndex = Array.IndexOf(STORAGE_TYPES, settings.StorageType);
                _tbFilePath.Text = settings.FilePath;
                _tbFileExtension.Text = settings.FileExtension;
                // A separator that is not in SEPARATORS is shown as free text in the combo, e.g.
                // "|" appears typed with no item selected.
                int iSeparator = Array.IndexOf(SEPARATORS, settings.TokenSeparator);
                if (iSeparator >= 0)
                {
                    _cbSeparator.SelectedIndex = iSeparator;
                }
                else
                {
                    _cbSeparator.SelectedIndex = -1;
                    _cbSeparator.Text = settings.TokenSeparator;
                }
                // ColumnList "0|3|4" checks Variable, Name and Comment; entries that are not an
                // index below COLUMNS.Length check nothing.
                List<string> columns = new List<string>(settings.ColumnList.Split('|'));
                for (int i = 0; i < COLUMNS.Length; i++)
                {
                    // SetItemChecked raises ItemCheck, so OnColumnChecked runs here; the reload
                    // flag keeps it from writing and from showing an error.
                    _clbColumns.SetItemChecked(i, columns.Contains(i.ToString()));
                }

                // With no target settings the controls keep the access state they already had.
                RecipeManagerTargetsettings targetSettings = Utilities.GetTargetSettings(_parentEditor.GetObjectToRead());
                if (targetSettings != null)
                {
                    RecipeManagerGeneralEditor.AdaptControlState(_cbStorageType, targetSettings.StorageTypeAccess);
                    RecipeManagerGeneralEditor.AdaptControlState(_tbFilePath, targetSettings.FilePathAccess);
                    RecipeManagerGeneralEditor.AdaptControlState(_btnSelectDirectory, targetSettings.FilePathAccess);
                    RecipeManagerGeneralEditor.AdaptControlState(_tbFileExtension, targetSettings.FileExtensionAccess);
                    RecipeManagerGeneralEditor.AdaptControlState(_cbSeparator, targetSettings.TokenSeparatorAccess);
                    RecipeManagerGeneralEditor.AdaptControlState(_clbColumns, targetSettings.ColumnListAccess);
                }
            }
            finally
            {
                _bDuringReload = false;
            }
        }

        #endregion

        /// <summary>
        /// Writes one change into the object to modify. Without one, or during a reload, the page
        /// shows the stored values again.
        /// </summary>
        private void Change(Action<IRecipeManagerStorageSettings> change)
        {
            // Setting control values in Reload raises the handlers that call this; returning here
            // keeps those values from being written back.
            if (_bDuringReload)
            {
                return;
            }
            // When no object to modify is returned, Reload below puts the stored values back into
            // the controls, so the user's input is dropped.
            IMetaObject metaObject = _parentEditor.GetObjectToModify();
            IRecipeManObject2 recipeMan = metaObject == null ? null : metaObject.Object as IRecipeManObject2;
            if (recipeMan != null)
            {
                change(recipeMan.StorageSettings);
                _errorLabel.Text = string.Empty;
            }
            else
            {
                Reload();
            }
        }

        private void OnStorageTypeChanged(object sender, EventArgs e)
        {
            // A cleared selection (index -1) writes nothing.
            if (_cbStorageType.SelectedIndex >= 0)
            {
                RecipeManagerStorageType storageType = STORAGE_TYPES[_cbStorageType.SelectedIndex];
                Change(settings => settings.StorageType = storageType);
            }
        }

        private void OnFilePathChanged(object sender, EventArgs e)
        {
            // The path is written as typed, with no check; an empty path is passed on as well.
            string stPath = _tbFilePath.Text;
            Change(settings => settings.FilePath = stPath);
        }

        private void OnSelectDirectory(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Strings.SelectDirectory;
                // The dialog opens at the path now in the text box, and on OK the chosen folder
                // goes through the same write as leaving the text box.
                dialog.SelectedPath = _tbFilePath.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _tbFilePath.Text = dialog.SelectedPath;
                    OnFilePathChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// An extension must be a dot followed by characters a file name may hold.
        /// </summary>
        private void OnFileExtensionChanged(object sender, EventArgs e)
        {
            // The text is trimmed first. ".csv" passes; "csv" (no leading dot), "." (too short)
            // and ".tar.gz" (a second dot) are rejected. On rejection the error label is set, the
            // stored extension stays and the text box keeps the rejected text.
            string stExtension = _tbFileExtension.Text.Trim();
            if (stExtension.Length < 2 || stExtension[0] != '.' || stExtension.IndexOf('.', 1) >= 0 || stExtension.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                if (!_bDuringReload)
                {
                    _errorLabel.Text = Strings.RecipeManExtensionConfiguration_Error;
                }
                return;
            }
            Change(settings => settings.FileExtension = stExtension);
        }

        private void OnSeparatorChanged(object sender, EventArgs e)
        {
            // A selected item gives its SEPARATORS entry; otherwise the typed text is used
            // untrimmed, so a separator longer than one character can be stored. Empty text writes
            // nothing.
            string stSeparator = _cbSeparator.SelectedIndex >= 0 ? SEPARATORS[_cbSeparator.SelectedIndex] : _cbSeparator.Text;
            if (stSeparator.Length > 0)
            {
                Change(settings => settings.TokenSeparator = stSeparator);
            }
        }

        /// <summary>
        /// The checked columns in their order, as numbers joined by '|'. At least one column must stay
        /// checked.
        /// </summary>
        private void OnColumnChecked(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before the item's state changes, so the clicked item is judged
            // by e.NewValue and the others by GetItemChecked. With 0 and 3 checked, checking 5
            // gives "0|3|5"; the order follows COLUMNS, not the order of the clicks.
            List<string> columns = new List<string>();
            for (int i = 0; i < COLUMNS.Length; i++)
            {
                if (i == e.Index ? e.NewValue == CheckState.Checked : _clbColumns.GetItemChecked(i))
                {
                    columns.Add(i.ToString());
                }
            }
            // Unchecking the last checked column gives an empty list: the error label is set and
            // the stored column list is left as it was.
            if (columns.Count == 0)
            {
                if (!_bDuringReload)
                {
                    _errorLabel.Text = Strings.RecipeManColumnConfiguration_Error;
                }
                return;
            }
            Change(settings => settings.ColumnList = string.Join("|", columns.ToArray()));
        }
    }
}
