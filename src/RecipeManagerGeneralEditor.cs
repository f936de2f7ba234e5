/*
 * Shows a recipe manager's general storage options as check boxes and radio buttons and writes the
 * user's changes back. Values are read through the parent editor's object to read and written
 * through its object to modify. AdaptEnabledStates copies the stored values into the controls and
 * decides which controls are enabled or visible, using the parent object type, OEM customization
 * values and target settings. The change handlers either write to the modifiable object or, when
 * CanProcessChange is false, put the control back to the stored value. Two flags keep
 * CheckedChanged events raised by the code's own Checked assignments from being written back, and
 * mouse enter and leave swap the note label between a control's hint and a standard italic hint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.RecipeManObject;
using System.Diagnostics;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public partial class RecipeManagerGeneralEditor : UserControl, IRecipeManagerEditorPage
    {
        /// <summary>
        /// Maps a hovered control to its hint text. It is filled in the constructor and read by
        /// OnMouseEnter, which falls back to the standard hint for any control not registered here.
        /// </summary>
        private readonly Dictionary<Control, string> _dictHints = new Dictionary<Control, string>();
        private readonly IEditor _parentEditor;
        /// <summary>
        /// Italic form of the control's font. It is created on the first call to ShowStandardHint
        /// and reused after that.
        /// </summary>
        private Font _italicFont;
        /// <summary>
        /// True while Reload, or the fallback path in RecipesInPlcCheckedChanged, rewrites
        /// controls. It makes CanProcessChange false, so the CheckedChanged events those writes
        /// raise are not taken as user edits.
        /// </summary>
        private bool _bDuringReload;
        /// <summary>
        /// True while a handler or a Restore method puts a control back to its stored value. Like
        /// _bDuringReload, it makes CanProcessChange false for the events this raises.
        /// </summary>
        private bool _bDuringProcessingOfEventHandler;

        public RecipeManagerGeneralEditor(IEditor parentEditor)
        {
            // Every read and write path goes through the parent editor, so a null editor is
            // rejected at once.
            if (parentEditor == null)
            {
                throw new ArgumentNullException("parentEditor");
            }
            this._parentEditor = parentEditor;
            // Must run before the hints are registered, because the dictionary keys are the
            // control instances it creates. Stored values are first loaded on the Load event, not
            // here.
            this.InitializeComponent();

            //register controls and corresponding hints
            this._dictHints[this._cbRecipesInPlc] = Strings.RecipesInPlc_Hover;
            this._dictHints[this._cbAutoSaveRecipes] = Strings.AutoSaveRecipes_Hover;
            this._dictHints[this._rbLoadByExactMatch] = Strings.LoadType_ExactVariableList_Hover;
            this._dictHints[this._rbLoadMatchingVariables] = Strings.LoadType_MatchingVariableNames_Hover;
            this._dictHints[this._cbCompareRecipes] = Strings.CompareRecipes_Hover;
            this._dictHints[this._cbOverwriteOnDownload] = Strings.OverwriteOnDownload_Hover;

            //init hint
            ShowStandardHint();
        }

        #region IRecipeManagerEditorPage Member

        /// <summary>
        /// The page hands itself to the hosting editor as the control to embed.
        /// </summary>
        public Control Control
        {
            get { return this; }
        }

        public Icon Icon
        {
            // This page has no icon.
            get { return null; }
        }

        public string PageName
        {
            get { return Strings.GeneralPageName; }
        }

        /// <summary>
        /// Refreshes the controls from the read object. The flag is set so that Checked changes
        /// made during the refresh are not written back. The finally block clears it even if
        /// AdaptEnabledStates throws.
        /// </summary>
        public void Reload()
        {
            try
            {
                _bDuringReload = true;
                AdaptEnabledStates();
            }
            finally
            {
                _bDuringReload = false;
            }
        }

        #endregion

        /// <summary>
        /// Copies the read object's settings into the controls and works out their Enabled and
        /// Visible states. It is called from Load, from Reload, and after writes in the
        /// RecipesInPlc and AutoSave handlers. The order matters: later steps overwrite Enabled
        /// values set by earlier ones, so the last block has the final say.
        /// </summary>
        internal void AdaptEnabledStates()
        {
            IRecipeManObject3 recipeMan = this.RecipeManToRead;

            // With no recipe manager object, the PLC check box and the save and load groups are
            // disabled, and no values are loaded.
            if (recipeMan == null)
            {
                this._cbRecipesInPlc.Enabled = false;
                this._gbSaveRecipe.Enabled = false;
                this._gbLoadRecipe.Enabled = false;
                return;
            }
            else //we need to check whether the recipe manager is assigned to a device application
            {
                // The parent object's type comes from its stub. If the recipe manager sits
                // directly under a device application, the same three controls are disabled and
                // the method returns before loading any values.
                IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(recipeMan.MetaObject.ProjectHandle,
                                                                                 recipeMan.MetaObject.ParentObjectGuid);
                if (typeof(IDeviceApplication).IsAssignableFrom(stub.ObjectType))
                {
                    this._cbRecipesInPlc.Enabled = false;
                    this._gbSaveRecipe.Enabled = false;
                    this._gbLoadRecipe.Enabled = false;
                    return;
                }
            }

            IRecipeManagerStorageSettings storageSettings = recipeMan.StorageSettings;
            // The settings object may implement extra interface levels 2 to 6. Each optional value
            // is read only when its interface is present; otherwise the matching control keeps
            // whatever state it already has.
            IRecipeManagerStorageSettings2 storageSettings2 = storageSettings as IRecipeManagerStorageSettings2;

            if (storageSettings2 != null)
            {
                this._cbAutoSaveRecipes.Checked = storageSettings2.AutoSaveRecipes;
            }

            if (storageSettings is IRecipeManagerStorageSettings3)
            {
                RecipeManagerLoadType eLoadType = ((IRecipeManagerStorageSettings3) storageSettings).LoadType;

                // A load type that is neither of these two values leaves both radio buttons
                // unchanged.
                if (eLoadType == RecipeManagerLoadType.ExactMatchWholeList)
                {
                    this._rbLoadByExactMatch.Checked = true;
                }

                if (eLoadType == RecipeManagerLoadType.MatchSingleValues)
                {
                    this._rbLoadMatchingVariables.Checked = true;
                }
            }
            
            //write type
            if (storageSettings is IRecipeManagerStorageSettings4)
            {
                RecipeManagerWriteType eWriteType = ((IRecipeManagerStorageSettings4) storageSettings).WriteType;
                if (eWriteType == RecipeManagerWriteType.LimitVariables)
                {
                    this._rbLimitVariablesToMinMax.Checked = true;
                }

                if (eWriteType == RecipeManagerWriteType.DoNotLimitVariables)
                {
                    this._rbLimitVariablesToMinMax.Checked = false;
                    this._rbNoNotWriteMinMaxToVariables.Checked = true;
                }
            }
            else
            {
                // Without the level 4 interface, the limit option is shown as checked by default.
                this._rbLimitVariablesToMinMax.Checked = true;
            }

            if (storageSettings is IRecipeManagerStorageSettings5)
            {
                this._cbCompareRecipes.Checked = ((IRecipeManagerStorageSettings5) storageSettings).CompareRecipes;
            }
               
            if (storageSettings is IRecipeManagerStorageSettings6)
            {
                this._cbOverwriteOnDownload.Checked = ((IRecipeManagerStorageSettings6) storageSettings).OverwriteOnDownload;
            }
            
            //evtl. disable this checkbox if local recipes are disabled centrally
            //(i.e., by the OEM customization):
            bool bEnabledLocalStorageConfiguration = true;
            bool bVisibleLocalStorageConfiguration = true;
            // OEM customization can disable or hide the auto-save check box. A key that is absent
            // leaves its flag at true; for example, if only EnabledStorageConfiguration=false is
            // set, the box ends up disabled but visible.
            IOEMCustomization oemCustomization = APEnvironment.Engine.OEMCustomization;
            if (oemCustomization.HasValue("RecipeManager", "EnabledStorageConfiguration"))
            {
                bEnabledLocalStorageConfiguration =
                    oemCustomization.GetBoolValue("RecipeManager", "EnabledStorageConfiguration");
            }
            if (oemCustomization.HasValue("RecipeManager", "VisibleStorageConfiguration"))
            {
                bVisibleLocalStorageConfiguration =
                    oemCustomization.GetBoolValue("RecipeManager", "VisibleStorageConfiguration");
            }
            this._cbAutoSaveRecipes.Enabled = bEnabledLocalStorageConfiguration;
            this._cbAutoSaveRecipes.Visible = bVisibleLocalStorageConfiguration;
            // EnabledAutoSaveRecipes is read only when both storage keys allow the box. For
            // example, with both true and EnabledAutoSaveRecipes=false, the box becomes disabled.
            if (bEnabledLocalStorageConfiguration && bVisibleLocalStorageConfiguration && oemCustomization.HasValue("RecipeManager",
                "EnabledAutoSaveRecipes"))
            {
                this._cbAutoSaveRecipes.Enabled = oemCustomization.GetBoolValue("RecipeManager",
                    "EnabledAutoSaveRecipes");
            }

            // When target settings exist they are applied after the OEM values. An Editable access
            // sets Enabled and Visible back to true, even on a control the OEM step had disabled.
            RecipeManagerTargetsettings targetSettings = Utilities.GetTargetSettings(this._parentEditor.GetObjectToRead());

            if (targetSettings != null)
            {
                AdaptControlState(this._cbRecipesInPlc, targetSettings.RecipesInPlcAccess);
                AdaptControlState(this._cbAutoSaveRecipes, targetSettings.AutoSaveRecipesAccess);
            }

            // With DoNotUseRecipes, the load group is disabled and exact match is checked. Any
            // other storage type enables the load group.
            if (storageSettings.StorageType == RecipeManagerStorageType.DoNotUseRecipes)
            {
                this._gbLoadRecipe.Enabled = false;
                this._rbLoadByExactMatch.Checked = true;
            }
            else
            {
                this._gbLoadRecipe.Enabled = true;
            }

            // The save group is enabled at this point in every case that gets this far. The last
            // block of the method may disable it again.
            this._gbSaveRecipe.Enabled = true;
            // Overwrite-on-download is offered only for LocalFileSystem storage. When level 2 is
            // available, auto-save must also be on; for example, LocalFileSystem with
            // AutoSaveRecipes false leaves the box disabled.
            this._cbOverwriteOnDownload.Enabled = 
                recipeMan.StorageSettings.StorageType == RecipeManagerStorageType.LocalFileSystem;

            if (storageSettings2 != null)
            {
                this._cbOverwriteOnDownload.Enabled = this._cbOverwriteOnDownload.Enabled &&
                                                      storageSettings2.AutoSaveRecipes;
            }

            // The PLC check box is set here, before the last block, because that block tests its
            // Checked state.
            this._cbRecipesInPlc.Checked = recipeMan.RecipesInPlc;

            // This block depends on the auto-save box still being enabled after the OEM and target
            // steps. If it is enabled and recipes are not in the PLC, auto-save, the save and load
            // groups and overwrite-on-download are all disabled. If auto-save was already
            // disabled, the groups keep the states set above.
            if (this._cbAutoSaveRecipes.Enabled == true && !this._cbRecipesInPlc.Checked)
            {
                this._cbAutoSaveRecipes.Enabled = false;
                this._gbSaveRecipe.Enabled = false;
                this._gbLoadRecipe.Enabled = false;
                this._cbOverwriteOnDownload.Enabled = false;
            }
        }

        /// <summary>
        /// Maps target access to control state. ReadOnly disables the control without changing its
        /// visibility, Secret hides it without changing Enabled, and any other value both enables
        /// and shows it.
        /// </summary>
        internal static void AdaptControlState(Control control, TargetSettingAccess access)
        {
            if (access == TargetSettingAccess.ReadOnly)
            {
                control.Enabled = false;
            }
            else if (access == TargetSettingAccess.Secret)
            {
                control.Visible = false;
            }
            else
            {
                //--> access == TargetSettingAccess.Editable
                control.Enabled = control.Visible = true;
            }
        }

        /// <summary>
        /// Returns null when the read object does not implement IRecipeManObject3. The assertion is
        /// checked only in debug builds.
        /// </summary>
        private IRecipeManObject3 RecipeManToRead
        {
            get
            {
                IMetaObject metaObject = this._parentEditor.GetObjectToRead();
                Debug.Assert(metaObject != null);
                return metaObject.Object as IRecipeManObject3;
            }
        }

        /// <summary>
        /// GetRecipeManToModify() "tries" to return the RecipeMan object used in the editor
        /// for writing data to and receives it from IEditor.GetObjectToModify().
        /// If no object is available for modification, null is returned.
        /// </summary>
        /// <returns></returns>
        private IRecipeManObject3 GetRecipeManToModify()
        {
            // An exception from GetObjectToModify is treated the same as having no object to
            // modify.
            try
            {
                IMetaObject metaObject = this._parentEditor.GetObjectToModify();
                if (metaObject != null && metaObject.Object is IRecipeManObject3)
                {
                    return (IRecipeManObject3) metaObject.Object;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        #region Event-Handler

        /// <summary>
        /// A registered control shows its hint in the regular control font. Any other sender shows
        /// the standard hint.
        /// </summary>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            Control control = sender as Control;
            string hoverText;

            if (this._dictHints.TryGetValue(control, out hoverText))
            {
                this._noteLabel.Text = hoverText;
                this._noteLabel.Font = Font;
            }
            else
            {
                ShowStandardHint();
            }
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            ShowStandardHint();
        }

        /// <summary>
        /// The standard hint is shown in italics to set it apart from control-specific hints.
        /// </summary>
        private void ShowStandardHint()
        {
            if (this._italicFont == null)
            {
                this._italicFont = new Font(Font, FontStyle.Italic);
            }
            this._noteLabel.Text = Strings.Hints_Hover;
            this._noteLabel.Font = this._italicFont;
        }

        /// <summary>
        /// When the change cannot be processed, the check box is reset to the stored value under
        /// the handler flag. The CheckedChanged raised by that reset comes back into this branch
        /// and assigns the same value again, which raises no further event, so the recursion stops.
        /// </summary>
        private void RecipesInPlcCheckedChanged(object sender, EventArgs e)
        {
            IRecipeManObject3 recipeMan;

            if (!this.CanProcessChange)
            {
                IRecipeManObject3 recipeManToRead = this.RecipeManToRead;
                if (recipeManToRead != null)
                {
                    try
                    {
                        this._bDuringProcessingOfEventHandler = true;
                        this._cbRecipesInPlc.Checked = recipeManToRead.RecipesInPlc;
                    }
                    finally
                    {
                        this._bDuringProcessingOfEventHandler = false;
                    }
                }
                return;
            }
            // CanProcessChange only checks the storage settings, so this call can still return
            // null. In that case the check box is reset from the read object under the reload flag
            // and the states are recomputed.
            recipeMan = this.GetRecipeManToModify();
            if (recipeMan != null)
            {
                recipeMan.RecipesInPlc = this._cbRecipesInPlc.Checked;
                this.AdaptEnabledStates();
            }
            else
            {
                try
                {
                    this._bDuringReload = true;
                    this._cbRecipesInPlc.Checked = this.RecipeManToRead.RecipesInPlc;
                    this.AdaptEnabledStates();
                }
                finally
                {
                    this._bDuringReload = false;
                }
            }
        }

        /// <summary>
        /// The object counts as editable when storage settings can be obtained from the object to
        /// modify.
        /// </summary>
        private bool EditableObjectAvailable
        {
            get
            {
                return this.StorageSettingsToModify != null;
            }
        }

        /// <summary>
        /// Guard used by every handler. It is false while either flag is set, and also when there
        /// is no editable object.
        /// </summary>
        private bool CanProcessChange
        {
            get
            {
                if (this._bDuringProcessingOfEventHandler)
                {
                    return false;
                }
                if (this._bDuringReload)
                {
                    return false;
                }
                return this.EditableObjectAvailable;
            }
        }

        /// <summary>
        /// Like GetRecipeManToModify but returns the corresponding IRecipeManagerStorageSettings object. 
        /// </summary>
        public IRecipeManagerStorageSettings StorageSettingsToModify
        {
            // Exceptions are swallowed and null is returned, so callers treat a failure the same
            // as a read-only object.
            get
            {
                try
                {
                    IMetaObject metaObject = this._parentEditor.GetObjectToModify();
                    if (metaObject != null && metaObject.Object is IRecipeManObject2)
                    {
                        return ((IRecipeManObject2) metaObject.Object).StorageSettings;
                    }
                    return null;
                }
                catch
                {
                    //do not do anything
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the corresponding IRecipeManagerStorageSettings2 object. 
        /// </summary>
        public IRecipeManagerStorageSettings2 StorageSettingsToRead
        {
            // Returns null when there is no read object, the object is not IRecipeManObject2, its
            // settings lack level 2, or an exception occurs.
            get
            {
                IRecipeManagerStorageSettings2 storageSettings = null;
                try
                {
                    IMetaObject metaObject = this._parentEditor.GetObjectToRead();
                    if (metaObject != null)
                    {
                        IRecipeManObject2 recipeMan = metaObject.Object as IRecipeManObject2;
                        if (recipeMan != null)
                        {
                            storageSettings = recipeMan.StorageSettings as IRecipeManagerStorageSettings2;
                        }
                    }
                }
                catch
                {
                    //do not do anything
                }
                return storageSettings;
            }
        }

        /// <summary>
        /// The write path calls AdaptEnabledStates again because whether overwrite-on-download is
        /// enabled depends on auto-save. Exceptions anywhere in the handler are swallowed.
        /// </summary>
        private void _cbAutoSaveRecipes_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.CanProcessChange)
                {
                    IRecipeManagerStorageSettings2 storageSettingsToRead = this.StorageSettingsToRead;
                    if (storageSettingsToRead != null)
                    {
                        try
                        {
                            this._bDuringProcessingOfEventHandler = true;
                            this._cbAutoSaveRecipes.Checked = storageSettingsToRead.AutoSaveRecipes;
                        }
                        finally
                        {
                            this._bDuringProcessingOfEventHandler = false;
                        }
                    }
                }
                else
                {
                    IRecipeManagerStorageSettings storageSettings = this.StorageSettingsToModify;
                    if (storageSettings != null && storageSettings is IRecipeManagerStorageSettings2)
                    {
                        IRecipeManagerStorageSettings2 storageSettings2 = (IRecipeManagerStorageSettings2) storageSettings;
                        storageSettings2.AutoSaveRecipes = this._cbAutoSaveRecipes.Checked;
                        this.AdaptEnabledStates();
                    }
                }
            }
            catch
            {
                //do not do anything
            }
        }

        /// <summary>
        /// Stored values are first copied into the controls here, when the control loads.
        /// </summary>
        private void RecipeManagerGeneralEditor_Load(object sender, EventArgs e)
        {
            this.AdaptEnabledStates();
        }

        /// <summary>
        /// Checks the load-type radio button that matches the stored value and unchecks the other.
        /// An unknown load type leaves checkedButton null and unchecks both. For example,
        /// MatchSingleValues gives exact=false and matching=true.
        /// </summary>
        private void RestoreLoadType()
        {
            try
            {
                this._bDuringProcessingOfEventHandler = true;
                IRecipeManagerStorageSettings3 storageSettings3 = this.StorageSettingsToRead as IRecipeManagerStorageSettings3;
                if (storageSettings3 != null)
                {
                    RadioButton[] rbs = new RadioButton[] {this._rbLoadByExactMatch, this._rbLoadMatchingVariables};
                    RadioButton checkedButton = null;

                    switch (storageSettings3.LoadType)
                    {
                        case RecipeManagerLoadType.ExactMatchWholeList:
                            checkedButton = this._rbLoadByExactMatch;
                            break;

                        case RecipeManagerLoadType.MatchSingleValues:
                            checkedButton = this._rbLoadMatchingVariables;
                            break;
                    }

                    foreach (RadioButton rb in rbs)
                    {
                        rb.Checked = rb.Equals(checkedButton);
                    }
                }
            }
            finally
            {
                this._bDuringProcessingOfEventHandler = false;
            }
        }

        /// <summary>
        /// Writes only when the modifiable settings implement level 3; otherwise the change is
        /// dropped.
        /// </summary>
        private void ChangeLoadType(RecipeManagerLoadType eRecipeManagerLoadType)
        {
            IRecipeManagerStorageSettings3 storageSettings3 = this.StorageSettingsToModify as IRecipeManagerStorageSettings3;
            if (storageSettings3 != null)
            {
                storageSettings3.LoadType = eRecipeManagerLoadType;
            }
        }

        /// <summary>
        /// Only the button that became checked acts, so a switch writes once. For example, clicking
        /// matching while exact is checked raises events on both buttons, but only matching, now
        /// Checked, calls ChangeLoadType(MatchSingleValues).
        /// </summary>
        private void HandleLoadTypeChange(RadioButton checkedRadioButton, RecipeManagerLoadType eCorrespondingLoadType)
        {
            if (checkedRadioButton.Checked)
            {
                if (this.CanProcessChange)
                {
                    this.ChangeLoadType(eCorrespondingLoadType);
                }
                else
                {
                    this.RestoreLoadType();
                }
            }
        }

        private void _rbLoadByExactMatch_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleLoadTypeChange(this._rbLoadByExactMatch, RecipeManagerLoadType.ExactMatchWholeList);
        }

        private void _rbLoadMatchingVariables_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleLoadTypeChange(this._rbLoadMatchingVariables, RecipeManagerLoadType.MatchSingleValues);
        }

        /// <summary>
        /// Does the same as RestoreLoadType for the write-type buttons, using level 4 settings. An
        /// unknown write type unchecks both buttons.
        /// </summary>
        private void RestoreWriteType()
        {
            try
            {
                this._bDuringProcessingOfEventHandler = true;
                IRecipeManagerStorageSettings4 storageSettings4 = this.StorageSettingsToRead as IRecipeManagerStorageSettings4;
                if (storageSettings4 != null)
                {
                    RadioButton[] rbs = new RadioButton[] { this._rbLimitVariablesToMinMax, this._rbNoNotWriteMinMaxToVariables };
                    RadioButton checkedButton = null;

                    switch (storageSettings4.WriteType)
                    {
                        case RecipeManagerWriteType.LimitVariables:
                            checkedButton = this._rbLimitVariablesToMinMax;
                            break;

                        case RecipeManagerWriteType.DoNotLimitVariables:
                            checkedButton = this._rbNoNotWriteMinMaxToVariables;
                            break;
                    }

                    foreach (RadioButton rb in rbs)
                    {
                        rb.Checked = rb.Equals(checkedButton);
                    }
                }
            }
            finally
            {
                this._bDuringProcessingOfEventHandler = false;
            }
        }

        private void ChangeWriteType(RecipeManagerWriteType eRecipeManagerWriteType)
        {
            IRecipeManagerStorageSettings4 storageSettings4 = this.StorageSettingsToModify as IRecipeManagerStorageSettings4;
            if (storageSettings4 != null)
            {
                storageSettings4.WriteType = eRecipeManagerWriteType;
            }
        }

        /// <summary>
        /// Follows the same pattern as HandleLoadTypeChange: the newly checked button either writes
        /// its write type or restores the stored one.
        /// </summary>
        private void HandleWriteTypeChange(RadioButton checkedRadioButton, RecipeManagerWriteType eCorrespondingWriteType)
        {
            if (checkedRadioButton.Checked)
            {
                if (this.CanProcessChange)
                {
                    this.ChangeWriteType(eCorrespondingWriteType);
                }
                else
                {
                    this.RestoreWriteType();
                }
            }
        }

        private void _rbLimitVariablesToMinMax_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleWriteTypeChange(this._rbLimitVariablesToMinMax, RecipeManagerWriteType.LimitVariables);
        }

        private void _rbDoNotWriteMinMaxToVariables_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleWriteTypeChange(this._rbNoNotWriteMinMaxToVariables, RecipeManagerWriteType.DoNotLimitVariables);
        }

        /// <summary>
        /// Unlike auto-save, this handler does not recompute states, since no other control depends
        /// on this value.
        /// </summary>
        private void _cbCompareRecipes_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.CanProcessChange)
                {
                    IRecipeManagerStorageSettings5 storageSettingsToRead = this.StorageSettingsToRead as IRecipeManagerStorageSettings5;
                    if (storageSettingsToRead != null)
                    {
                        try
                        {
                            this._bDuringProcessingOfEventHandler = true;
                            this._cbCompareRecipes.Checked = storageSettingsToRead.CompareRecipes;
                        }
                        finally
                        {
                            this._bDuringProcessingOfEventHandler = false;
                        }
                    }
                }
                else
                {
                    IRecipeManagerStorageSettings storageSettings = this.StorageSettingsToModify;
                    if (storageSettings != null && storageSettings is IRecipeManagerStorageSettings5)
                    {
                        IRecipeManagerStorageSettings5 storageSettings5 = (IRecipeManagerStorageSettings5) storageSettings;
                        storageSettings5.CompareRecipes = this._cbCompareRecipes.Checked;
                    }
                }
            }
            catch
            {
                //do not do anything
            }
        }

        /// <summary>
        /// Handles overwrite-on-download the same way, using the level 6 interface for both reading
        /// and writing.
        /// </summary>
        private void _cbOverwriteOnDownload_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!this.CanProcessChange)
                {
                    IRecipeManagerStorageSettings6 storageSettings = this.StorageSettingsToRead as IRecipeManagerStorageSettings6;
                    if (storageSettings != null)
                    {
                        try
                        {
                            this._bDuringProcessingOfEventHandler = true;
                            this._cbOverwriteOnDownload.Checked = storageSettings.OverwriteOnDownload;
                        }
                        finally
                        {
                            this._bDuringProcessingOfEventHandler = false;
                        }
                    }
                }
                else
                {
                    IRecipeManagerStorageSettings6 storageSettings6 = this.StorageSettingsToModify as IRecipeManagerStorageSettings6;
                    if (storageSettings6 != null)
                    {
                        storageSettings6.OverwriteOnDownload = this._cbOverwriteOnDownload.Checked;
                    }
                }
            }
            catch
            {
                //do not do anything
            }
        }

        #endregion
    }
}
