using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Compression.Checksums;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Collections;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Controls.Common;
using System.Linq;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.WatchList;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    [TypeGuid("{7D0A1640-ED2B-412C-A7F3-FBDDE90DF173}")]
    [AssociatedOnlineHelpTopic(@"elrevia.chm::/_cds_obj_recipe_definition.htm")]
    [AssociatedOnlineHelpTopic(@"elrevia.chm::/Recipe_Definition.htm")]
    public class RecipeDefinitionEditor : UserControl, IEditor, IEditorView, IHasOnlineMode2, INotifyOnVisibilityChanged, IRecipeDefinitionEditor2
    {
        private IMetaObject _metaObject;

        private int _nProjectHandle;
        readonly IUndoManager _undoMgr = APEnvironment.CreateUndoMgr();

        private enum EditorColumns
        {
            VARIABLE_COLUMN = 0,
            TYPE_COLUMN,
            NAME_COLUMN,
            COMMENT_COLUMN,
            MINVAL_COLUMN,
            MAXVAL_COLUMN,
            CURVAL_COLUMN,
        }

        private const int VARIABLE_COLUMN_DEFAULT = 120;
        private const int TYPE_COLUMN_DEFAULT = 60;
        private const int NAME_COLUMN_DEFAULT = 120;
        private const int COMMENT_COLUMN_DEFAULT = 100;
        private const int MINVAL_COLUMN_DEFAULT = 90;
        private const int MAXVAL_COLUMN_DEFAULT = 90;
        private const int CURVAL_COLUMN_DEFAULT = 90;

        private const int RECIPE_COLUMN_DEFAULT = 80;

        ColumnWidthPreservingTreeTableView _ttv;
        Guid _objectGuid;
        bool _bDuringSave;

        string _SUB_KEY = "{7D0A1640-ED2B-412C-A7F3-FBDDE90DF173}";

        IRecipeDefinitionModel _model;

        OnlineState _onlineState;
        IRecipeDefinitionOnlineAccess _onlineAccess;
        readonly VisibilityInfoForOnlineHandling _onlineVisiblityInfo;
        bool _bDuringEnableMonitoring;

        internal bool ExecuteShowDownloadMessage { get; set; }

        private ToolStrip _toolBarRecipes;
        private ToolStripButton _btFlatList;
        private ToolStripButton _btStructuredView;

        private System.Windows.Forms.Panel _panel_ttv;
        private System.Windows.Forms.Label _noteLabel;

        bool _bVisible;
        bool _bFlatView;
        bool _bIsLocalDragOperation;

        /// <summary>
        /// The variable of the node that was selected as a starting node for the update structured variables feature
        /// will be stored in this static member. This can be used to remember the last selection, even if the
        /// RecipeDefinitionEditor get's closed and reopened.
        /// </summary>
        private static string _stSelectionVariableBuffer = null;

        bool _bInRestoreExpandedNodes;
        string _tempExpandedNodes;

        private delegate void SetFocusDelegate(int iIndex, int iFocusColumn);

        public RecipeDefinitionEditor()
        {
            InitializeComponent();

            _bFlatView = OptionsHelper.UseFlatRecipeList;
            UpdateViewToolButtonsAndTtv();

            _noteLabel.Visible = false;

            _ttv.SizeChanged -= OnTreeTableViewSizeChanged;
            _ttv.Bounds = new Rectangle(0, 0, _ttv.Bounds.Width, Bounds.Height);
            _ttv.SizeChanged += OnTreeTableViewSizeChanged;

            _onlineVisiblityInfo = new VisibilityInfoForOnlineHandling(this);

            HandleCreated += OnHandleCreated;
            HandleDestroyed += OnHandleDestroyed;

            if (APEnvironment.OnlineMgr is IOnlineManager13)
                ((IOnlineManager13) APEnvironment.OnlineMgr).AfterApplicationDownload2 += OnAfterApplicationDownload;

            APEnvironment.ObjectMgr.ProjectLoaded += OnProjectLoaded;
            APEnvironment.ObjectMgr.ObjectModified += OnObjectModified;
        }

        void OnObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            ShowDownloadMessage();
        }

        void OnProjectLoaded(object sender, ProjectLoadedEventArgs e)
        {
            ShowDownloadMessage();
        }

        void OnAfterApplicationDownload(object sender, OnlineEventArgs e)
        {
            ShowDownloadMessage();
            var args = e as OnlineDownloadEventArgs;
            if (args != null && args.KindOf == KindOfDownloadCommand.OnlineChange)
                Reload();
        }

        void OnHandleDestroyed(object sender, EventArgs e)
        {
            if (APEnvironment.OnlineMgr is IOnlineManager13)
                ((IOnlineManager13)APEnvironment.OnlineMgr).AfterApplicationDownload2 -= OnAfterApplicationDownload;
            
            APEnvironment.ObjectMgr.ProjectLoaded -= OnProjectLoaded;
            APEnvironment.ObjectMgr.ObjectModified -= OnObjectModified;

            SwitchToOffline(false);
            DisposeModel();
        }

        void OnHandleCreated(object sender, EventArgs e)
        {
            AdaptOnlineMode(true, false);
        }

        /// <summary>
        /// Shows a download message in a note label in this editor.
        /// </summary>
        internal void ShowDownloadMessage()
        {
            // A note is shown if the attached application has recipes in the PLC and no
            // variable of the signature "RecipeManagementInitAfterOnlineChange" matches
            // the hash of the current recipe definition.
            if (!ExecuteShowDownloadMessage)
                return;
            var blShowNote = false;
            var manager = APEnvironment.LanguageModelMgr as ILanguageModelManager2;
            if (manager != null)
            {
                if (!APEnvironment.ObjectMgr.ExistsObject(ProjectHandle, ObjectGuid))
                    return;
                var guidParent = AddVariableHelper.GetParentObjectOfType(ProjectHandle, ObjectGuid, typeof(IApplicationObject));
                var cpc = manager.GetReferenceContextIfAvailable(guidParent);
                if (cpc != null && CompilerVersions.GE_V35_11)
                {
                    cpc.CreateGlobalIScope();
                    foreach (var signature in cpc.AllSignatures)
                    {
                        if (String.Equals(signature.Name, "RecipeManagementInitAfterOnlineChange",StringComparison.OrdinalIgnoreCase))
                        {
                            var recipeManObject = GetRecipeManToRead();
                            if (recipeManObject != null && recipeManObject.RecipesInPlc)
                            {
                                var recipeDefinition = GetObjectToRead().Object as IRecipeDefinitionObject;
                                var hashCalculation = new Crc32();
                                // initialisation
                                foreach (IRecipeVariable2 var in recipeDefinition.Variables)
                                {
                                    // create hash calculation
                                    hashCalculation.Update(Encoding.Default.GetBytes(var.VariableName));
                                    hashCalculation.Update(Encoding.Default.GetBytes(var.Name));
                                    hashCalculation.Update(Encoding.Default.GetBytes(var.TypeAsString));
                                    hashCalculation.Update(Encoding.Default.GetBytes(var.Comment));
                                    
                                    if (var.Boundaries != null)
                                    {
                                        if (CompilerVersions.GE_V35_13_10 ||
                                            CompilerVersions.GE_V35_12_50 && CompilerVersions.LT_V35_13)
                                        {
                                            if (var.Boundaries.LowerBound != null)
                                                hashCalculation.Update(
                                                    Encoding.Default.GetBytes(var.Boundaries.LowerBound));
                                            if (var.Boundaries.UpperBound != null)
                                                hashCalculation.Update(
                                                    Encoding.Default.GetBytes(var.Boundaries.UpperBound));
                                        }
                                        else
                                        {
                                            hashCalculation.Update(
                                                Encoding.Default.GetBytes(var.Boundaries.LowerBound));
                                            hashCalculation.Update(
                                                Encoding.Default.GetBytes(var.Boundaries.UpperBound));
                                        }
                                    }
                                }
                                foreach (IRecipe recipe in recipeDefinition.Recipes)
                                {
                                    foreach (IRecipeValue value in recipe.RecipeValues)
                                    {
                                        // update hash calculation
                                        hashCalculation.Update(Encoding.Default.GetBytes(value.Value));
                                    }
                                }

                                var strVariableName = string.Format("{0}_{1}", recipeDefinition.MetaObject.Name, hashCalculation.Value);
                                bool blVarExistsInGlobalVarLists = false;
                                foreach (var variable in signature.All)
                                {
                                    if (String.Equals(variable.OrgName, strVariableName,StringComparison.OrdinalIgnoreCase))
                                    {
                                        blVarExistsInGlobalVarLists = true;
                                        break;
                                    }
                                }
                                if (!blVarExistsInGlobalVarLists)
                                {
                                    blShowNote = true;
                                }
                            }
                        }
                    }
                }
            }
            if (blShowNote)
            {
                _noteLabel.Visible = true;
                _noteLabel.Text = Strings.ChangedRecipeDefinition_Message;
                _ttv.Bounds = new Rectangle(0, _noteLabel.Bounds.Height, _ttv.Bounds.Width, Bounds.Height - _noteLabel.Bounds.Height);
            }
            else
            {
                // reset Bounds of _ttv if NoteLabe _noteLabel is not visible
                _ttv.Bounds = new Rectangle(0, 0, _ttv.Bounds.Width, Bounds.Height);
                _noteLabel.Visible = false;
                _noteLabel.Text = "";
            }
        }

        
        /// <summary>
        /// Add a variable to the recipe definition from its expression.
        /// This is used for drag and drop.
        /// </summary>
        /// <param name="stExpression">The expression of the variable</param>
        internal void AddVariableToRecipeDefinition(string stExpression)
        {
            var recipeObject = GetImplementationObject(true);
            if (recipeObject == null)
                return;
            int iInsertIndex = recipeObject.Variables.Count;
            var lst = recipeObject.Variables;
            for (int i = 0; i < lst.Count; i++ )
            {
                // copying a variable being already in the recipe definition is not allowed
                if (String.Equals(lst[i].VariableName,stExpression,StringComparison.OrdinalIgnoreCase)) 
                    return;
            }
            try
            {
                _undoMgr.BeginCompoundAction("Paste");
                // begin update of _ttv for multiple changes at the same time
                _ttv.BeginUpdate();
                // paste the value into the clipboard
                Clipboard.SetDataObject(stExpression,true);
                PasteStringClipboardFormat(recipeObject, iInsertIndex);
            }
            finally
            {
                _ttv.EndUpdate();
                _undoMgr.EndCompoundAction();
            }
        }

        void OnDragDrop(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent("AP_EditorSelectionData"))
            {
                // the data of a variable dargged from a device interface is accepted directly
                string stExpression;
                int length;
                int iProjectHandle;
                Guid objectGuid;
                IPreCompileContext pcc;
                OnlineState online;
                GetSelectionFromDataObject(e.Data, out stExpression, out iProjectHandle, out objectGuid, out pcc, out length, out online);
                if (!String.IsNullOrEmpty(stExpression) &&
                    iProjectHandle >= 0             &&
                    objectGuid != Guid.Empty        &&
                    pcc != null)
                {
                    if (online.OnlineApplication == Guid.Empty || String.IsNullOrEmpty(online.InstancePath))
                    {
                        AddVariableToRecipeDefinition(stExpression);
                        return;
                    }
                }
            }
            // the data of moved (or copied) recipe variables are treated here
            string stText = e.Data.GetData(typeof(string)) as string;
            if (stText != null)
            {
                if (_bIsLocalDragOperation)
                {
                    if (_onlineState.OnlineApplication == Guid.Empty || String.IsNullOrEmpty(_onlineState.InstancePath))
                    {
                        if (_ttv.SelectedNodes.Count == 1)
                        {
                            Point point = _ttv.PointToClient(new Point(e.X, e.Y));
                            TreeTableViewNode draggedToNode = _ttv.GetNodeAt(point.X, point.Y);
                            TreeTableViewNode draggedNode = _ttv.SelectedNodes[0];
                            if (draggedToNode != null && draggedNode != null && draggedToNode.Index < _ttv.Nodes.Count - 1 && draggedToNode.Index != draggedNode.Index)
                            {
                                try
                                {
                                    int index = draggedToNode.Index;
                                    _ttv.DeselectAll();
                                    _ttv.BeginUpdate();
                                    _model.BeginUpdate();
                                    HorizontalRecipeDefinitionModel horzModel = _model as HorizontalRecipeDefinitionModel;
                                    if (horzModel != null)
                                    {
                                        HorizontalRecipeDefinitionNode node = _ttv.GetModelNode(draggedNode) as HorizontalRecipeDefinitionNode;
                                        horzModel.Remove(draggedNode.Index);
                                        horzModel.Insert(index, node);
                                    }
                                    _ttv.Nodes[index].Selected = true;
                                    _ttv.Nodes[index].Focus(0);
                                }
                                finally
                                {
                                    _ttv.EndUpdate();
                                    _model.EndUpdate();
                                }
                                return;
                            }
                        }
                        return;
                    }
                }
                var watchListView = UIHelper.GetFirstFocusedUiElement<IWatchListView8>();
                if (watchListView != null)
                {
                    Guid guidApp = watchListView.ApplicationGuid;
                    bool blMultiSelect;
                    var expressions = watchListView.GetSelectedExpressions(false, out blMultiSelect);
                    if (AddVariableHelper.GetApplicationGuid(ProjectHandle, ObjectGuid) != guidApp)
                    {
                        // The local offline watchlist can only be used if the recipe definition is in the same application.
                        return;                        

                    }
                    // if the origin is a watchlist and the recipes are in the PLC, ask before taking over the variables
                    var messageService = APEnvironment.Engine.MessageService as IMessageService4;
                    var recipeManObject = GetRecipeManToRead();
                    if (messageService== null || recipeManObject == null)
                        return;

                    if(recipeManObject.RecipesInPlc)
                        if (messageService.Prompt(Strings.ModificationPreventingLoginWithoutChanges, PromptChoice.YesNo, PromptResult.Yes, "OnDragDrop") == PromptResult.No)
                        {
                            return;
                        }

                    // Current editor representing the recipe manger editor.
                    Guid current = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ObjectGuid;

                    // Current project handle
                    int currenthandle = APEnvironment.Engine.Frame.EditorViewInFront.Editor.ProjectHandle;
                    var currentStub = APEnvironment.ObjectMgr.GetMetaObjectStub(currenthandle, current);
                    
                    SwitchToOffline(true);

                    foreach (string variable in expressions)
                    {
                        AddVariableHelp(currentStub.Name + "." + variable, null);
                    }

                    AdaptOnlineMode(false, false);

                    return;

                }

                AddVariableToRecipeDefinition(stText);
            }
        }

        void OnDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            // the data of a variable dragged from a device interface is accepted
            if (e.Data.GetDataPresent("AP_EditorSelectionData"))
            {
                string stExpression;
                int length;
                int iProjectHandle;
                Guid objectGuid;
                IPreCompileContext pcc;
                OnlineState online;
                GetSelectionFromDataObject(e.Data, out stExpression, out iProjectHandle, out objectGuid, out pcc, out length, out online);
                if (!String.IsNullOrEmpty(stExpression) && iProjectHandle >= 0 && objectGuid != Guid.Empty && pcc != null)
                {
                    if (online.OnlineApplication == Guid.Empty || String.IsNullOrEmpty(online.InstancePath))
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
            // the data of moved recipe variables is accepted
            string stText = e.Data.GetData(typeof (string)) as string;

            if (stText != null)
            {
                if (_bIsLocalDragOperation)
                {
                    if (_onlineState.OnlineApplication == Guid.Empty || String.IsNullOrEmpty(_onlineState.InstancePath))
                    {
                        if (!String.IsNullOrWhiteSpace(stText.Trim()) && _ttv.SelectedNodes.Count == 1 && _ttv.SelectedNodes[0].Parent == null)
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                        return;
                    }
                }
                // the data of moved recipe variables is accepted
                string[] lines = stText.Split(new[] {'\r', '\n'});
                foreach (string line in lines)
                {
                    if (!String.IsNullOrWhiteSpace(line))
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Get data from IDataObject.
        /// </summary>
        /// <param name="dataObject">The data object</param>
        /// <param name="expression">The expression</param>
        /// <param name="projectHandle">The project handle</param>
        /// <param name="objectGuid">The object guid</param>
        /// <param name="pcc">The precompile context</param>
        /// <param name="length">The length</param>
        /// <param name="onlineState">The online state</param>
        static void GetSelectionFromDataObject(IDataObject dataObject, out string expression, out int projectHandle, out Guid objectGuid, out IPreCompileContext pcc, out int length, out OnlineState onlineState)
        {
            expression = null;
            projectHandle = -1;
            objectGuid = Guid.Empty;
            pcc = null;
            length = 0;
            onlineState.InstancePath = null;
            onlineState.OnlineApplication = Guid.Empty;

            if (dataObject != null && dataObject.GetDataPresent("AP_EditorSelectionData"))
            {
                try
                {
                    string[] parts = ((string)dataObject.GetData("AP_EditorSelectionData")).Split(';');
                    projectHandle = Int32.Parse(parts[0]);
                    objectGuid = new Guid(parts[1]);
                    long nPosition = Int64.Parse(parts[2]);
                    length = Int32.Parse(parts[3]);

                    onlineState.OnlineApplication = new Guid(parts[4]);
                    onlineState.InstancePath = parts[5];
                    if (onlineState.InstancePath == "(null)")
                        onlineState.InstancePath = null;

                    if (length < 0)
                    {
                        length = -length;
                        long lLine;
                        short sColumn;
                        PositionHelper.SplitPosition(nPosition, out lLine, out sColumn);
                        sColumn = (short)(sColumn - length);
                        nPosition = PositionHelper.CombinePosition(lLine, sColumn);
                    }
                    long lngLine;
                    short sngColumn;
                    PositionHelper.SplitPosition(nPosition, out lngLine, out sngColumn);
                    ISourcePosition srcPos =
                        new SourcePosition(projectHandle, objectGuid, lngLine, sngColumn, (short)length);
                    IExpression info =
                        APEnvironment.LanguageModelMgr.FindExpressionAtSourcePosition(srcPos, WhatToFind.DeclarationOnly,
                                                                                      out pcc);
                    if (info != null)
                    {
                        IIdentifierInfo[] infos = pcc.GetIdentifierInfo(objectGuid, info.ToString());
                        if (infos.Length == 1)
                        {
                            if (!info.ToString().Equals(infos[0].Name))
                                expression = infos[0].Signature.Name + "." + info.ToString();
                        }
                        else
                        {
                            var metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
                            expression = metaObject.Name + "." + info.ToString();
                        }
                    }
                    else
                    {
                        IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid);
                        Debug.Assert(metaObject != null);
                        IObject obj = metaObject.Object;
                        Debug.Assert(obj != null);

                        // In case of non declaration text positions (CONTENT_ATTACHED_CONTENTTEXT) this doesn't work,
                        // because nPosition is also updated to visual position and the position value is wrong.
                        expression = obj.GetContentString(ref nPosition, ref length, true);
                    }

                    if (expression.IndexOfAny(new char[]{';',':'}) > 0)
                        expression = null;
                }
                catch
                {
                    // the exception should not occur, as we only accept the IDataObject, when we can understand it
                    // Possible when dragging has been left without drop: Don't show extra exception message, just be ignorant
                }
            }
        }

        /// <summary>
        /// On tree table view node drag.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        void OnTreeTableViewNodeDrag(object sender, TreeTableViewDragEventArgs e)
        {
            LList<string> stringsToDragging = new LList<string>();
            foreach (TreeTableViewNode node in _ttv.SelectedNodes)
            {
                HorizontalRecipeDefinitionNode recipeNode = _ttv.GetModelNode(node) as HorizontalRecipeDefinitionNode;
                if (recipeNode != null && !String.IsNullOrWhiteSpace(recipeNode.VariableName))
                    stringsToDragging.Add(recipeNode.VariableName);
            }
            DataObject toDrag = new DataObject(string.Join("\r\n", stringsToDragging.ToArray()));
            if (stringsToDragging.Count == 1)
                _bIsLocalDragOperation = true;
            try
            {
                _ttv.DoDragDrop(toDrag, DragDropEffects.Copy);
            }
            finally
            {
                _bIsLocalDragOperation = false;
            }
        }

        /// <summary>
        /// Provides access to available recipe information.
        /// </summary>
        /// <returns>Array of recipe information.</returns>
        public ExistingRecipeInformation[] GetAvailableRecipes()
        {
            IRecipeDefinitionObject recipeObject = GetImplementationObject(false);
            if (recipeObject == null)
                return new ExistingRecipeInformation[0];
            RecipeIdentificationAndLocation selected = SelectedRecipes.Length > 0 ? SelectedRecipes[0] : null;
            int selectedId = selected != null ? selected.RecipeId : -1;
            var infoList = new List<ExistingRecipeInformation>();
            foreach (IRecipe recipe in recipeObject.Recipes)
            {
                IRecipe2 recipe2 = recipe as IRecipe2;
                bool isSelected = recipe2 != null && recipe2.Id == selectedId;
                infoList.Add(new ExistingRecipeInformation(recipe, isSelected));
            }
            return infoList.ToArray();
        }

        /// <summary>
        /// Adds a new recipe variable at the end of the variable list.
        /// Undoable.
        /// </summary>
        public void AddNewVariable()
        {
            if (GetImplementationObject(true) == null)
                return;
            PerformUndoAction(new AddVariableUndoAction(this, String.Empty, true, true, "", ""));
        }

        /// <summary>
        /// Removes the selected recipe variable(s) from both the recipe object and this editor.
        /// Undoable.
        /// </summary>
        public void RemoveSelectedVariables()
        {
            Delete();
        }

        /// <summary>
        /// Gets the underlying Recipe object model, used in the Recipe editor.
        /// </summary>
        internal IRecipeDefinitionModel RecipeModel
        {
            get
            {
                Debug.Assert(_model != null, "_ttv.Model is IRecipeDefinitionModel");
                return _model;
            }
        }

        /// <summary>
        /// The selection variable is the variable of the node that was selected as a starting node for the update
        /// strucutred variables feature. It will be stored in a static member. This can be used to remember the last
        /// selection, even if the RecipeDefinitionEditor get's closed and reopened.
        /// </summary>
        private string SelectionVariable
        {
            set { _stSelectionVariableBuffer = value; }
            get { return _stSelectionVariableBuffer; }
        }

        public void AddRecipe(string stName, string stRecipeNameToCopyInfoFrom)
        {
            if (stName == null)
                throw new ArgumentNullException("stName");
            if (GetImplementationObject(true) == null)
                return;
            PerformUndoAction(new AddRecipeUndoAction(this, stName, stRecipeNameToCopyInfoFrom));
        }

        public void RemoveSelectedRecipes()
        {
            if (GetImplementationObject(true) == null)
                return;
            PerformUndoAction(new RemoveRecipesUndoAction(this, SelectedRecipes));
        }

        internal void RemoveRecipeByName(string name)
        {
            Debug.Assert(name != null, "name != null");
            IRecipeDefinitionObject recipeObject = GetImplementationObject(true);
            if (recipeObject == null)
                return;
            for (int i = 0; i < recipeObject.Recipes.Count; i++)
            {
                if (recipeObject.Recipes[i].Name == name)
                {
                    IRecipe2 recipe2 = recipeObject.Recipes[i] as IRecipe2;
                    if (recipe2 != null)
                    {
                        PerformUndoAction(new RemoveRecipesUndoAction(this, new[] { new RecipeIdentificationAndLocation(recipe2.Id, i) }));
                        return;
                    }
                }
            }
        }

        internal void BeginCompoundAction(string name)
        {
            _undoMgr.BeginCompoundAction(name);
        }

        internal void EndCompoundAction()
        {
            _undoMgr.EndCompoundAction();
        }

        internal List<RecipeVariableIdentificationAndLocation> GetSelectedVariables()
        {
            List<RecipeVariableIdentificationAndLocation> retval = new List<RecipeVariableIdentificationAndLocation>();
            SelectedTreeTableViewNodeCollection selection = _ttv.SelectedNodes;
            if (_bFlatView)
            {
                foreach (TreeTableViewNode node in selection)
                {
                    HorizontalRecipeDefinitionNode recipeNode = (HorizontalRecipeDefinitionNode)_ttv.GetModelNode(node);
                    if (!recipeNode.IsEmptyNode)
                        retval.Add(new RecipeVariableIdentificationAndLocation(recipeNode));
                }
            }
            else
                retval = GetSelectedStructuredViewVariables();
            return retval;
        }

        /// <summary>
        /// Gets the currently selected variables as identify information and location.
        /// Always sorted according to row index, lowest index first.
        /// </summary>
        internal RecipeVariableIdentificationAndLocation[] SelectedVariables
        {
            get
            {
                return GetSelectedVariables().ToArray();
            }
        }

        private List<RecipeVariableIdentificationAndLocation> GetSelectedStructuredViewVariables()
        {
            SelectionVariable = null;
            List<RecipeVariableIdentificationAndLocation> retval = new List<RecipeVariableIdentificationAndLocation>();
            SelectedTreeTableViewNodeCollection selection = _ttv.SelectedNodes;
            bool firstNode = true;
            foreach (TreeTableViewNode selectedNode in selection)
            {
                ITreeTableNode node = _ttv.GetModelNode(selectedNode);
                if (node is HorizontalRecipeDefinitionNode)
                {
                    HorizontalRecipeDefinitionNode variableNode = (HorizontalRecipeDefinitionNode)_ttv.GetModelNode(selectedNode);
                    if (variableNode.IsEmptyNode)
                        continue;
                    retval.Add(new RecipeVariableIdentificationAndLocation(variableNode.VariableName, variableNode.VariableId, -1));
                    if (firstNode)
                        SelectionVariable = variableNode.VariablePathToNode;
                }
                else if (node is StructuredRecipeVariableNode)
                {
                    StructuredRecipeVariableNode structNode = node as StructuredRecipeVariableNode;
                    if (firstNode)
                        SelectionVariable = structNode.VariablePathToNode; 
                    structNode.GetAllHorizontalChildNodes(retval);
                }
                firstNode = false;
            }
            return retval;
        }

        internal RecipeVariableIdentificationAndLocation[] SelectedStructuredViewVariables
        {
            get
            {
                return GetSelectedStructuredViewVariables().ToArray();
            }
        }

        /// <summary>
        /// Gets the currently selected structured variables as a dictionary of variable id to node.
        /// Returns all nodes with variables in the selection, also any child nodes of selected structures etc.
        /// </summary>
        internal Dictionary<int, HorizontalRecipeDefinitionNode> SelectedStructuredVariables
        {
            get
            {
                var retval = new Dictionary<int, HorizontalRecipeDefinitionNode>();
                foreach (TreeTableViewNode selectedNode in _ttv.SelectedNodes)
                {
                    ITreeTableNode node = _ttv.GetModelNode(selectedNode);
                    if (node is HorizontalRecipeDefinitionNode)
                    {
                        HorizontalRecipeDefinitionNode variableNode = (HorizontalRecipeDefinitionNode)_ttv.GetModelNode(selectedNode);
                        if (!variableNode.IsEmptyNode && !retval.ContainsKey(variableNode.VariableId))
                            retval.Add(variableNode.VariableId, variableNode);                        
                    }
                    else if (node is StructuredRecipeVariableNode)
                    {
                        var structNode = node as StructuredRecipeVariableNode;
                        structNode.GetAllHorizontalChildNodesVariables(retval);
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Gets the currently selected nodes (structures) as strings (with xpath prefix, each element separated by |).
        /// </summary>
        internal string[] SelectedStructuredNodes
        {
            get
            {
                var retval = new List<string>();
                foreach (TreeTableViewNode selectedNode in _ttv.SelectedNodes)
                {
                    if (_ttv.GetModelNode(selectedNode) is BaseRecipeDefinitionNode)
                    {
                        BaseRecipeDefinitionNode varNode = (BaseRecipeDefinitionNode)(_ttv.GetModelNode(selectedNode));
                        if (!varNode.IsEmptyNode)
                            retval.Add(varNode.VariablePathToNode);
                    }
                }
                return retval.ToArray();
            }
        }

        /// <summary>
        /// Gets all selected nodes of type BaseRecipeDefinitionNode.
        /// Recipe nodes are not contained.
        /// </summary>
        internal IList<BaseRecipeDefinitionNode> SelectedNodes
        {
            get
            {
                return GetSelectedNodes<BaseRecipeDefinitionNode>(null);
            }
        }

        private IList<T> GetSelectedNodes<T>(Predicate<T> optPredicate)
            where T : BaseRecipeDefinitionNode
        {
            var retval = new List<T>();
            foreach (TreeTableViewNode selected in _ttv.SelectedNodes)
            {
                T node = _ttv.GetModelNode(selected) as T;
                if (node != null)
                {
                    if (optPredicate == null || optPredicate(node))
                        retval.Add(node);
                }
            }
            return retval;
        }

        /// <summary>
        /// The model node that is selected in the tree table view.
        /// In case of multiple selection: if only one data node is selected, this node.
        /// In any other case: null.
        /// </summary>
        internal ITreeTableNode SelectedTreeTableNodeInView
        {
            get
            {
                SelectedTreeTableViewNodeCollection nodes = _ttv.SelectedNodes;
                if (nodes.Count == 1)
                {
                    foreach (TreeTableViewNode ttvNode in nodes)
                        return _ttv.GetModelNode(ttvNode);
                }
                return null;
            }
        }

        /// <summary>
        /// The number of selected data nodes in the tree table view.
        /// </summary>
        internal int NumberOfSelectedNodes
        {
            get
            {
                return _ttv.SelectedNodes.Count;
            }
        }

        /// <summary>
        /// Checks if all nodes (including empty nodes) are selected, i.e., whether everything is selected.
        /// </summary>
        internal bool AllNodesAreSelected
        {
            get
            {
                // we hope that _ttv.SelectedNodes is in order, i.e., contains them in the order
                // they are visually arranged
                SelectedTreeTableViewNodeCollection selectedNodes = _ttv.SelectedNodes;
                if (selectedNodes.Count == _ttv.VisibleRowCount)
                    return true;
                if (selectedNodes.Count == _ttv.VisibleRowCount - 1)
                {
                    // check if the missing node is the empty node
                    if (RecipeModel.Sentinel.ChildCount > 0)
                    {
                        HorizontalRecipeDefinitionNode emptyNode = RecipeModel.Sentinel.GetChild(RecipeModel.Sentinel.ChildCount - 1) as HorizontalRecipeDefinitionNode;
#if DEBUG
                        Debug.Assert(emptyNode != null);
#endif
                        if (emptyNode.IsEmptyNode)
                        {
                            TreeTableViewNode visibleNode = _ttv.GetViewNode(emptyNode);
                            if (visibleNode.Selected)
                                return false;
                            return true;
                            
                        }
                    }
                    foreach (TreeTableViewNode node in selectedNodes)
                    {
                        if (((BaseRecipeDefinitionNode) _ttv.GetModelNode(node)).IsEmptyNode)
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Deals with the currently selected nodes.
        /// In case that only one empty node is selected, the index of this empty node is returned.
        /// In any other case -1.
        /// </summary>
        internal int EmptyLineOnlySelectedIndex
        {
            get
            {
                if (_ttv.SelectedNodes.Count != 1)
                    return -1;
                TreeTableViewNode node = _ttv.SelectedNodes[0];
                if (((BaseRecipeDefinitionNode) _ttv.GetModelNode(node)).IsEmptyNode)
                    return node.Index;
                return -1;
            }
        }

        internal RecipeIdentificationAndLocation[] SelectedRecipes
        {
            get
            {
                if (_ttv.SelectedNodes.Count > 0)
                {
                    IRecipeDefinitionObject obj = GetImplementationObject(false);
                    if (obj != null)
                    {
                        int iColumnIndex;
                        _ttv.GetFocusedNode(out iColumnIndex);
                        int recipeIndex = iColumnIndex - (int)EditorColumns.CURVAL_COLUMN - 1;
                        if (recipeIndex >= 0 && recipeIndex < obj.Recipes.Count)
                        {
                            IRecipe2 recipe2 = obj.Recipes[recipeIndex] as IRecipe2;
                            if (recipe2 != null)
                                return new RecipeIdentificationAndLocation[] { new RecipeIdentificationAndLocation(recipe2.Id, recipeIndex) };
                        }
                    }
                }
                return new RecipeIdentificationAndLocation[0];
            }
        }

        public override bool Equals(object obj)
        {
            var editor = obj as RecipeDefinitionEditor;
            return editor != null && _nProjectHandle == editor._nProjectHandle && _objectGuid == editor._objectGuid && _onlineState.Equals(editor._onlineState);
        }

        public override int GetHashCode()
        {
            return _nProjectHandle.GetHashCode() ^ _objectGuid.GetHashCode() ^ _onlineState.GetHashCode();
        }

        /// <summary>
        /// Setup UI components via VS designer
        /// WARNING: Do not tamper the content of this method unless you know what you are doing!
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RecipeDefinitionEditor));
            _ttv = new ColumnWidthPreservingTreeTableView(_SUB_KEY);
            _toolBarRecipes = new ToolStrip();            
            _btFlatList = new ToolStripButton();
            _btStructuredView = new ToolStripButton();
            _panel_ttv = new System.Windows.Forms.Panel();
            _noteLabel = new System.Windows.Forms.Label();
            _toolBarRecipes.SuspendLayout();
            _panel_ttv.SuspendLayout();
            SuspendLayout();
            // 
            // _ttv
            // 
            _ttv.AllowColumnReorder = false;
            resources.ApplyResources(_ttv, "_ttv");
            _ttv.AutoRestoreSelection = false;
            _ttv.BackColor = SystemColors.Window;
            _ttv.BorderStyle = BorderStyle.Fixed3D;
            _ttv.DoNotShrinkColumnsAutomatically = false;
            _ttv.ForceFocusOnClick = false;
            _ttv.GridLines = true;
            _ttv.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _ttv.ImmediateEdit = true;
            _ttv.Indent = 20;
            _ttv.KeepColumnWidthsAdjusted = false;
            _ttv.Model = null;
            _ttv.MultiSelect = true;
            _ttv.Name = "_ttv";
            _ttv.NoSearchStrings = false;
            _ttv.OnlyWhenFocused = false;
            _ttv.OpenEditOnDblClk = true;
            _ttv.ReadOnly = false;
            _ttv.Scrollable = true;
            _ttv.ShowLines = true;
            _ttv.ShowPlusMinus = false;
            _ttv.ShowRootLines = false;
            _ttv.ToggleOnDblClk = false;            
            _ttv.NodeDrag += OnTreeTableViewNodeDrag;
            _ttv.AfterCollapse += OnAfterExpandOrCollapsed;
            _ttv.AfterExpand += OnAfterExpandOrCollapsed;
            _ttv.Scroll += OnTreeTableViewScroll;
            _ttv.SizeChanged += OnTreeTableViewSizeChanged;
            _ttv.DragDrop += OnDragDrop;
            _ttv.DragEnter += OnDragEnter;
            // 
            // _toolBarRecipes
            // 
            resources.ApplyResources(_toolBarRecipes, "_toolBarRecipes");
            _toolBarRecipes.GripStyle = ToolStripGripStyle.Hidden;
            _toolBarRecipes.Items.AddRange(new ToolStripItem[] {                
                _btFlatList,
                _btStructuredView});
            _toolBarRecipes.Name = "_toolBarRecipes";
            // 
            // _btFlatList
            // 
            _btFlatList.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(_btFlatList, "_btFlatList");
            _btFlatList.Name = "_btFlatList";
            _btFlatList.Click += _btFlatList_Click;
            // 
            // _btStructuredView
            // 
            _btStructuredView.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(_btStructuredView, "_btStructuredView");
            _btStructuredView.Name = "_btStructuredView";
            _btStructuredView.Click += _btStructuredView_Click;
            // 
            // _panel_ttv
            // 
            _panel_ttv.Controls.Add(_noteLabel);
            resources.ApplyResources(_panel_ttv, "_panel_ttv");
            _panel_ttv.Name = "_panel_ttv";
            // 
            // _noteLabel
            // 
            resources.ApplyResources(_noteLabel, "_noteLabel");
            _noteLabel.BackColor = System.Drawing.SystemColors.Info;
            _noteLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _noteLabel.ForeColor = System.Drawing.Color.Blue;            
            _noteLabel.Name = "_noteLabel";
            // 
            // this
            // 
            Controls.Add(_toolBarRecipes);
            Controls.Add(_ttv);
            Controls.Add(_panel_ttv);
            Name = "RecipeDefinitionEditor";
            resources.ApplyResources(this, "$this");            
            _toolBarRecipes.ResumeLayout(false);
            _toolBarRecipes.PerformLayout();
            _panel_ttv.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
            
        }

        public IMetaObject GetObjectToRead()
        {
            if (_metaObject == null)
            {
                _metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
                // Workaround: GetObjectToRead may return NULL here, so the object is retrieved an additional time.
                if (_metaObject == null)
                    _metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);

                // new objects or renamed objects could conatain variables with duplicate IDs
                if (_metaObject != null)
                    CheckForDuplicateIds();
            }
            return _metaObject;
        }

        public Guid ObjectGuid
        {
            get
            {
                return _objectGuid;
            }
        }

        public void Reload()
        {
            if (_bDuringSave)
                return;
            _metaObject = null;
            _undoMgr.Clear();
            var wasOnline = _onlineState.OnlineApplication != Guid.Empty;
            if (wasOnline)
                SwitchToOffline(false);         // prevent loading the implementation twice
            GetObjectToRead();
            var online = true;
            if (wasOnline)
                online = !AdaptOnlineMode(false, true, true);
            if (online)
                ReloadModel(true);
            ShowDownloadMessage();
        }

        public void CheckForDuplicateIds()
        {
            IRecipeDefinitionObject obj = GetImplementationObject(false);
            Hashtable idUsage = new Hashtable();
            bool duplicateFound = false;
            foreach (IRecipeVariable variable in obj.Variables)
            {
                IRecipeVariable3 var = variable as IRecipeVariable3;
                if (var != null)
                {
                    if (!idUsage.ContainsKey(var.Id))
                    {
                        idUsage.Add(var.Id, null);
                    }
                    else
                    {
                        duplicateFound = true;
                        break;
                    }
                }
            }
            if (duplicateFound)
            {
                obj = GetImplementationObject(true);
                if (obj != null)
                {
                    ((IRecipeDefinitionObject3)obj).CreateUniqueIDsForRecipeVariables();
                    APEnvironment.MessageStorage.AddMessage(new RecipeMessageCategory(),
                        new RecipeMessage(Severity.High, Strings.RecipeVariableIdsNotUnique));
                    Save(true);
                }
            }
        }

        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            _metaObject = null;

            _nProjectHandle = nProjectHandle;
            _objectGuid = objectGuid;

            var metaObjectStub = GetObjectToRead();
            if(metaObjectStub != null)
            {
                Guid guid = GuidHelper.CreateNameBasedGuid(PlugInGuidAttribute.FromAssembly(Assembly.GetExecutingAssembly()).Guid, metaObjectStub.ObjectGuid, metaObjectStub.Name, GuidHelper.UUIDVersion.NameBasedSHA1);

                _SUB_KEY = guid.ToString();
            }
           
            _ttv.SetSubKey(_SUB_KEY);

            var treeTableExpandedNodesState = OptionsHelper.RecipeListExpandedNodes;
            if (treeTableExpandedNodesState != null)
            {
                if (treeTableExpandedNodesState.ContainsKey(ObjectGuid))
                {
                    _tempExpandedNodes = treeTableExpandedNodesState[ObjectGuid];
                }
            }

            DisposeModel();
            if (_bFlatView)
                _model = new HorizontalRecipeDefinitionModel(nProjectHandle, objectGuid, this);
            else
                _model = new StructuredRecipeDefinitionModel(nProjectHandle, objectGuid, this);
            _ttv.Model = _model;
            // add typed model helper events
            AttachToModel();

            _ttv.MouseUp += OnMouseUp;
        }

        public int ProjectHandle { get { return _nProjectHandle; } }

        public void Save(bool bCommit)
        {
            try
            {
                _bDuringSave = true;
                if (_metaObject != null && _metaObject.IsToModify)
                {
                    APEnvironment.ObjectMgr.SetObject(_metaObject, bCommit, this);
                    _metaObject = null;
                }
            }
            finally
            {
                _bDuringSave = false;
            }
        }

        public IMetaObject GetObjectToModify()
        {
            try
            {
                if (_metaObject != null && _metaObject.IsToModify)
                    return _metaObject;

                _metaObject = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid);
                return _metaObject;
            }
            catch
            {
                return null;
            }
        }

        public int ComparePositions(long nPosition1, long nPosition2)
        {
            return 0;
        }

        private void AddNodeAndChilds(BaseRecipeDefinitionNode node, List<BaseRecipeDefinitionNode> flatList)
        {
            flatList.Add(node);
            for(int i=0;i<node.ChildCount;i++)
            {
                BaseRecipeDefinitionNode childnode = node.GetChild(i) as BaseRecipeDefinitionNode;
                AddNodeAndChilds(childnode,flatList);
            }
        }

        private List<BaseRecipeDefinitionNode> FlatNodeList()
        {
            List<BaseRecipeDefinitionNode> flatlist = new List<BaseRecipeDefinitionNode>();
            if (!_bFlatView)
            {
                for (int i = 0; i < _model.Sentinel.ChildCount; i++)
                {
                    BaseRecipeDefinitionNode node = _model.Sentinel.GetChild(i) as BaseRecipeDefinitionNode;
                    AddNodeAndChilds(node, flatlist);
                }
            }
            return flatlist;
        }

        public void GetSelection(out long nPosition, out int nLength)
        {
            nPosition = -1;
            nLength = 0;

            IRecipeDefinitionObject recipeObject = GetImplementationObject(false);
            var sourcePosHelper = recipeObject.SourcePositionHelper;
            var spi = sourcePosHelper.CreateNewPositionInfo();
            bool found = false;
            int nCol;

            TreeTableViewNode focusNode = _ttv.GetFocusedNode(out nCol);

            if (focusNode != null)
            {
                BaseRecipeDefinitionNode node = _ttv.GetModelNode(focusNode) as BaseRecipeDefinitionNode;
                if (node != null)
                {
                    if ((nCol == (int) EditorColumns.VARIABLE_COLUMN) ||
                        (nCol == (int) EditorColumns.TYPE_COLUMN) ||
                        (nCol == (int) EditorColumns.NAME_COLUMN) ||
                        (nCol == (int) EditorColumns.MINVAL_COLUMN) ||
                        (nCol == (int) EditorColumns.MAXVAL_COLUMN) ||
                        (nCol == (int) EditorColumns.CURVAL_COLUMN)
                        )
                    {
                        foreach (IRecipeVariable var in recipeObject.Variables)
                        {
                            IRecipeVariable3 var3 = var as IRecipeVariable3;
                            if (var3 != null)
                            {
                                if (var3.Id != node.VariableId)
                                    continue;
                                spi.Variable = var;
                                break;
                            }
                            if (var.VariableName == node.VariableName)
                            {
                                spi.Variable = var;
                                break;
                            }
                        }
                        switch (nCol)
                        {
                            case (int) EditorColumns.VARIABLE_COLUMN:
                                spi.VariableDetails = VariablePositionInfo.VariableName;
                                found = true;
                                break;
                            case (int) EditorColumns.TYPE_COLUMN:
                                spi.VariableDetails = VariablePositionInfo.DataType;
                                found = true;
                                break;
                            case (int) EditorColumns.NAME_COLUMN:
                                spi.VariableDetails = VariablePositionInfo.COMMENT;
                                found = true;
                                break;
                            case (int) EditorColumns.MINVAL_COLUMN:
                                spi.VariableDetails = VariablePositionInfo.MIN_VALUE;
                                found = true;
                                break;
                            case (int) EditorColumns.MAXVAL_COLUMN:
                                spi.VariableDetails = VariablePositionInfo.MAX_VALUE;
                                found = true;
                                break;
                        }
                    }
                    if (nCol >= BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE && nCol < _model.ColumnCount)
                    {
                        foreach (IRecipe recipe in recipeObject.Recipes)
                        {
                            if (recipe.Name == _model.GetColumnName(nCol))
                            {
                                spi.Recipe = recipe;
                                if (_bFlatView)
                                    spi.RecipeValueNumber = _model.Sentinel.GetIndex(node);
                                else
                                {
                                    List<BaseRecipeDefinitionNode> flatList = FlatNodeList();
                                    for (int n = 0; n < flatList.Count; n++)
                                    {
                                        if (flatList[n] == node)
                                        {
                                            spi.RecipeValueNumber = n;
                                            break;
                                        }
                                    }
                                }
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (found)
            {
                nPosition = sourcePosHelper.GetSourcePosition(spi);

                nLength = 0;
                var content = recipeObject.GetContentString(ref nPosition, ref nLength, false);
                nLength = content.Length;
            }
        }

        public void Select(long nPosition, int nLength)
        {
            // deselect all
            TreeTableViewNode[] selectedNodes = new TreeTableViewNode[_ttv.SelectedNodes.Count];
            _ttv.SelectedNodes.CopyTo(selectedNodes, 0);
            foreach (TreeTableViewNode node in selectedNodes)
                node.Selected = false;

            // get the node to select
            ISourcePositionInfo spi = GetImplementationObject(false).SourcePositionHelper.GetPositionInfo(nPosition);
            if (spi.Recipe != null)
            {
                IRecipe recipe = spi.Recipe;

                BaseRecipeDefinitionNode node = null;
                if (_bFlatView && spi.RecipeValueNumber >= 0 && spi.RecipeValueNumber < _model.Sentinel.ChildCount)
                    node = _model.Sentinel.GetChild(spi.RecipeValueNumber) as BaseRecipeDefinitionNode;
                else
                {
                    List<BaseRecipeDefinitionNode> flatList = FlatNodeList();
                    if (spi.RecipeValueNumber >= 0 && spi.RecipeValueNumber < flatList.Count)
                        node = flatList[spi.RecipeValueNumber];
                }
                if (node != null)
                {
                    for (int nColumn = BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE; nColumn < _model.ColumnCount; nColumn++)
                    {
                        if (recipe.Name == _model.GetColumnName(nColumn))
                        {
                            TreeTableViewNode actNode = _ttv.GetViewNode(node);
                            if (actNode != null)
                            {
                                actNode.Focus(nColumn, true);
                                actNode.Selected = true;
                                return;
                            }
                        }
                    }
                }
            }
            else if (spi.Variable != null)
            {
                ITreeTableNode varNode = FindVariableNodeBySourcePosition(spi);
                if (varNode != null)
                {
                    TreeTableViewNode actNode = _ttv.GetViewNode(varNode);
                    if (actNode != null)
                    {
                        switch (spi.VariableDetails)
                        {
                            case VariablePositionInfo.COMMENT:
                                actNode.Focus((int) EditorColumns.NAME_COLUMN, true);
                                break;
                            case VariablePositionInfo.MIN_VALUE:
                                actNode.Focus((int) EditorColumns.MINVAL_COLUMN, true);
                                break;
                            case VariablePositionInfo.MAX_VALUE:
                                actNode.Focus((int) EditorColumns.MAXVAL_COLUMN, true);
                                break;
                            default:
                                actNode.Focus((int) EditorColumns.VARIABLE_COLUMN, true);
                                break;
                        }
                        actNode.Selected = true;
                    }
                }
            }
        }

        private ITreeTableNode FindVariableNodeBySourcePosition(ISourcePositionInfo spi)
        {
            Debug.Assert(spi != null, "spi != null");
            if (_bFlatView)
            {
                ITreeTableNode node = FindVariableNodeByPredicate(node1 =>
                {
                    var variable3 = spi.Variable as IRecipeVariable3;
                    return variable3 != null && variable3.Id == node1.VariableId;
                });
                if (node != null)
                    return node;
                // use fall back
                return FindVariableNodeByPredicate(node1 => spi.Variable != null && spi.Variable.VariableName == node1.VariableName);
            }
            ITreeTableNode node2 =
                FindBaseNodeByPredicate(_model.Sentinel, node1 =>
                    {
                        var variable3 = spi.Variable as IRecipeVariable3;
                        return variable3 != null && variable3.Id == node1.VariableId;            
                    }    
                    );
            if (node2 != null)
                return node2;
            // use fall back
            return FindBaseNodeByPredicate(_model.Sentinel,node1 => spi.Variable != null && spi.Variable.VariableName == node1.VariablePathToNode);
        }

        private ITreeTableNode FindVariableNodeByPredicate(Predicate<HorizontalRecipeDefinitionNode> predicate)
        {
            for (int i = 0; i < _model.Sentinel.ChildCount; i++)
            {
                HorizontalRecipeDefinitionNode node = _model.Sentinel.GetChild(i) as HorizontalRecipeDefinitionNode;
                if (node != null)
                {
                    if (predicate(node))
                        return node;
                }
            }
            return null;
        }

        private BaseRecipeDefinitionNode FindBaseNodeByPredicate(ITreeTableNode parent, Predicate<BaseRecipeDefinitionNode> predicate)
        {
            Debug.Assert(parent != null, "parent != null");
            Debug.Assert(predicate != null, "predicate != null");
            for (int i = 0; i < parent.ChildCount; i++)
            {
                var node = (BaseRecipeDefinitionNode)parent.GetChild(i);
                if (predicate(node))
                    return node;
                node = FindBaseNodeByPredicate(node, predicate);
                if (node != null)
                    return node;
            }
            return null;
        }

        public void UnmarkAll(object tag)
        {}

        public IEditor Editor
        {
            get { return this; }
        }

        public void Mark(long nPosition, int nLength, object tag)
        {}

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            if (commandGuid == Guids.EditCut)
                return IsAtLeastOneVariableNodeSelected && !IsOnline;
            if (commandGuid == Guids.EditCopy)
                return IsAtLeastOneVariableNodeSelected;
            if (commandGuid == Guids.EditPaste)
                return CanPaste && !IsOnline;
            if (commandGuid == Guids.EditDelete)
                return IsAtLeastOneVariableNodeSelected && !IsOnline;
            if (commandGuid == Guids.EditSelectAll)
                return CanSelectAll;
            if (commandGuid == Guids.EditUndo)
                return _undoMgr.CanUndo;
            if (commandGuid == Guids.EditRedo)
                return _undoMgr.CanRedo;
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
            if (commandGuid == Guids.EditCut)
                Cut();
            else if (commandGuid == Guids.EditCopy)
                Copy();
            else if (commandGuid == Guids.EditPaste)
                Paste();
            else if (commandGuid == Guids.EditDelete)
                Delete();
            else if (commandGuid == Guids.EditSelectAll)
                SelectAll();
            else if (commandGuid == Guids.EditUndo)
                Undo();
            else if (commandGuid == Guids.EditRedo)
                Redo();
        }

        public Control[] Panes { get { return null; } }

        public Control Control { get { return this; } }

        public Icon LargeIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeDefinitionLarge.ico");
            }
        }

        public string Description
        {
            get
            {
                return APEnvironment.ObjectMgr.GetFullName(_nProjectHandle, _objectGuid);
            }
        }

        public string Caption
        {
            get { return APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid).Name; }
        }

        public DockingPosition DefaultDockingPosition
        {
            get { return DockingPosition.Document; }
        }

        public Icon SmallIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.RecipeManEditor.Resources.RecipeDefinitionSmall.ico");
            }
        }

        public DockingPosition PossibleDockingPositions
        {
            get { return DockingPosition.Document; }
        }

        internal bool IsOnline
        {
            get { return _onlineAccess != null; }
        }


        /// <summary>
        /// Gets a value indicating whether the editor shows the structured view.
        /// </summary>
        internal Boolean EditorShowsStructuredView
        {
            get { return !_bFlatView; }
        }

        internal bool IsAtLeastOneVariableNodeSelected
        {
            get
            {
                if (_ttv.SelectedNodes.Count > 1)
                    return true;
                if (_ttv.SelectedNodes.Count == 1)
                {
                    var node = _ttv.GetModelNode(_ttv.SelectedNodes[0]) as BaseRecipeDefinitionNode;
                    if (node != null && !node.IsEmptyNode)
                        return true;
                }
                return false;
            }
        }

        #region Standard commands

        private void Cut()
        {
            Copy();
            Delete();
        }

        private void Copy()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                IRecipeDefinitionObject obj = GetImplementationObject(false);
                var variables = obj.Variables as IRecipeVariableList2;
                if (variables == null)
                    return;

                var recipeVariableInfo = new List<RecipeVariableInformation>();
                foreach (var location in SelectedVariables)
                {
                    IRecipeVariable3 var3 = variables.GetVariableById(location.VariableId);
                    if (var3 != null)
                        recipeVariableInfo.Add(new RecipeVariableInformation(var3, variables, obj.Recipes));
                }

                // Create clipboard data and put it to clipboard.
                ClipboardData clipboardData = new ClipboardData(recipeVariableInfo);
                IArchiveWriter writer = APEnvironment.CreateBinaryArchiveWriter();
                Debug.Assert(writer != null);
                MemoryStream stream = new MemoryStream();
                writer.Initialize(stream, Encoding.Unicode);
                writer.Save(clipboardData);
                stream.Close();
                byte[] buffer = stream.GetBuffer();
                Clipboard.SetDataObject(new DataObject("RecipeData", buffer), true);
                return;
            }
            catch (Exception e)
            {
                APEnvironment.Engine.MessageService.Error(e.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private bool CanPaste
        {
            get
            {
                try
                {
                    return OurClipboardFormatPresent || StringValueClipboardPresent;
                }
                catch
                {
                    return false;
                }
            }
        }

        private bool OurClipboardFormatPresent
        {
            get
            {
                try
                {
                    IDataObject data = Clipboard.GetDataObject();
                    return data != null && (data.GetData("RecipeData") is byte[]);
                }
                catch
                {
                    return false;
                }
            }
        }

        private bool StringValueClipboardPresent
        {
            get
            {
                return Clipboard.ContainsText();
            }
        }

        /// <summary>
        /// Add variables by string. Recognized syntax is the syntax, that can be seen in the code generation editor:
        /// i_Iterator : UINT := 0;
        /// i_Var2 : USINT := 1;
        /// 
        /// Wrong syntax will insert the string as a single variable is the text clipboard (useful for arrays, etc.)
        /// 
        /// Insertion will always happen immediately. Use this only inside of brackets of BeginUpdate/EndUpdate.
        /// </summary>
        /// <param name="modifiableDefinition">The definition to modify for adding variables</param>
        /// <param name="iInsertIndex">The index the first variable shall be inserted</param>
        private void PasteStringClipboardFormat(IRecipeDefinitionObject modifiableDefinition, int iInsertIndex)
        {
            Debug.Assert(modifiableDefinition != null);
            string text = Clipboard.GetText();
            if (String.IsNullOrEmpty(text))
                return;

            bool dataHasBeenPasted = false;

            var scanner = APEnvironment.LanguageModelMgr.CreateScanner(text, false, false, false, false);
            var parser = APEnvironment.LanguageModelMgr.CreateParser(scanner) as IParser3;
            if (parser != null)
            {
                var signatures = parser.ParseGlobalVarlist("temp");
                if (signatures.Messages.Length == 0)
                {
                    var vars = signatures.All;
                    Array.Reverse(vars);
                    foreach (var var in vars)
                    {
                        var helper = new AddVariableHelper(this, iInsertIndex);
                        helper.AddRecipeVariables(modifiableDefinition, var.OrgName, modifiableDefinition.MetaObject.ObjectGuid);
                    }
                    dataHasBeenPasted = true;
                }
            }
            if (!dataHasBeenPasted)
            {
                string[] lines = text.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                Array.Reverse(lines);
                foreach (string line in lines)
                {
                    if (line.Trim().Length != 0)
                    {
                        var helper = new AddVariableHelper(this, iInsertIndex);
                        helper.AddRecipeVariables(modifiableDefinition, line.Trim(), modifiableDefinition.MetaObject.ObjectGuid);
                    }
                }
            }
        }

        private void PasteOurClipboardFormat(int iInsertIndex)
        {
            IDataObject data = Clipboard.GetDataObject();
            byte[] buffer = data != null ? data.GetData("RecipeData") as byte[] : null;
            if (data != null)
            {
                MemoryStream stream = new MemoryStream(buffer);
                IArchiveReader reader = APEnvironment.CreateBinaryArchiveReader();
                Debug.Assert(reader != null);
                reader.Initialize(stream);
                ClipboardData clipboardData = reader.Load() as ClipboardData;
                if (clipboardData != null && clipboardData.StoredInfo != null)
                {
                    RecipeVariableInformation[] variablesInfo = new RecipeVariableInformation[clipboardData.StoredInfo.Count];
                    clipboardData.StoredInfo.CopyTo(variablesInfo, 0);
                    if (_bFlatView)
                        Array.Reverse(variablesInfo);
                    bool first = true;
                    foreach (RecipeVariableInformation varInfo in variablesInfo)
                    {
                        if (_bFlatView)
                            PerformUndoAction(new InsertVariableAndRecipeValuesUndoAction(this, varInfo, iInsertIndex, true));
                        else
                        {
                            PerformUndoAction(new InsertVariableAndRecipeValuesUndoAction(this, varInfo, iInsertIndex, SelectionVariable, first));
                            first = false;
                        }
                    }
                }
            }
        }

        private void Paste()
        {
            int index = -1;
            int col;
            TreeTableViewNode node = _ttv.GetFocusedNode(out col);
            if (node != null)
                index = node.Index;
            bool ourClipboardFormat = OurClipboardFormatPresent;
            bool stringValue = StringValueClipboardPresent;
            if (ourClipboardFormat || stringValue)
            {
                IRecipeDefinitionObject obj = GetImplementationObject(true);
                if (obj == null)
                    return;
                try
                {
                    _undoMgr.BeginCompoundAction("Paste");
                    // begin update of _ttv for multiple changes at the same time
                    _ttv.BeginUpdate();

                    if (ourClipboardFormat)
                    {
                        if (index == -1) // insert at the end?
                            index = _ttv.GetNodeCount(false) - 1;
                        PasteOurClipboardFormat(index);
                        return;
                    }
                    if (stringValue)
                    {
                        PasteStringClipboardFormat(obj, index);
                        return;
                    }
                }
                finally
                {
                    _ttv.EndUpdate();
                    _undoMgr.EndCompoundAction();
                }
            }
        }

        private void Delete()
        {
            if (!_bFlatView)
            {
                DeleteInStructuredView();
                return;
            }
            if (GetImplementationObject(true) == null)
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                // begin update of _ttv for multiple changes at the same time
                _ttv.BeginUpdate();

                PerformUndoAction(new RemoveRecipeVariablesUndoAction(this, GetSelectedVariables(), true));

                if (_ttv.Nodes.Count > 0 && _ttv.SelectedNodes.Count == 0)
                {
                    int last = _ttv.Nodes.Count - 1;
                    _ttv.Nodes[last].Selected = true;
                    _ttv.Nodes[last].Focus(0);
                }
            }
            catch (Exception e)
            {
                APEnvironment.Engine.MessageService.Error(e.Message);
            }
            finally
            {
                _ttv.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        private void DeleteInStructuredView()
        {
            if (GetImplementationObject(true) == null)
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                // begin update of _ttv for multiple changes at the same time
                _ttv.BeginUpdate();
                _undoMgr.BeginCompoundAction("Delete");

                RecipeVariableIdentificationAndLocation[] selected = SelectedStructuredViewVariables;
                // sort selected values by index descending
                Array.Sort(selected, (RecipeVariableIdentificationAndLocation var1, RecipeVariableIdentificationAndLocation var2) => { return var2.Index - var1.Index; });

                foreach (var location in selected)
                    PerformUndoAction(new RemoveRecipeVariablesUndoAction(this, location));
                if (_ttv.Nodes.Count > 0 && _ttv.SelectedNodes.Count == 0)
                {
                    int last = _ttv.Nodes.Count - 1;
                    _ttv.Nodes[last].Selected = true;
                    _ttv.Nodes[last].Focus(0);
                }
            }
            catch (Exception e)
            {
                APEnvironment.Engine.MessageService.Error(e.Message);
            }
            finally
            {
                _undoMgr.EndCompoundAction();
                _ttv.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        private bool CanSelectAll
        {
            get
            {
                return _ttv.Nodes.Count > 1; // allow empty node to be not selected
            }
        }

        private void SelectAll()
        {
            try
            {
                _ttv.BeginUpdate();
                for (TreeTableViewNode node = _ttv.Nodes.Count > 0 ? _ttv.Nodes[0] : null; node != null; node = node.NextVisibleNode)
                {
                    if (node.NextVisibleNode != null) // do not select the last (empty) node
                        node.Selected = true;
                }
            }
            finally
            {
                _ttv.EndUpdate();
            }
        }

        private void Undo()
        {
            if (GetImplementationObject(true) != null)
            {
                try
                {
                    _ttv.BeginUpdate();
                    _undoMgr.Undo();
                    ShowDownloadMessage();
                }
                finally
                {
                    _ttv.EndUpdate();
                }
            }
        }

        private void Redo()
        {
            if (GetImplementationObject(true) != null)
            {
                try
                {
                    _ttv.BeginUpdate();
                    _undoMgr.Redo();
                    ShowDownloadMessage();
                }
                finally
                {
                    _ttv.EndUpdate();
                }
            }
        }

        #endregion

        internal object PerformUndoAction(AbstractUndoAction action)
        {
            object retVal = action.Redo();
            _undoMgr.AddAction(action);
            return retVal;
        }

        internal object PerformSelectionUndoAction(AbstractSelectionUndoAction action)
        {
            object retVal = action.Redo();
            _undoMgr.AddAction(action);
            return retVal;
        }

        /// <summary>
        /// Enables the monitoring mode for all rows visible in the tree-table-view
        /// (after the editor is attached to an application).
        /// Is only running if the monitoring state is active in a visible editor.
        /// </summary>
        internal void EnableMonitoringNodes()
        {
            if (_bDuringEnableMonitoring)
                return;
            try
            {
                _bDuringEnableMonitoring = true;
                if (!_onlineVisiblityInfo.VisibilityInfoActive || _bVisible)
                {
                    TreeTableViewNode node = _ttv.TopNode;
                    var nodes = new List<ITreeTableNode>();
                    for (; node != null && node.Displayed; node = node.NextVisibleNode)
                    {
                        HorizontalRecipeDefinitionNode recipeNode = _ttv.GetModelNode(node) as HorizontalRecipeDefinitionNode;
                        if (recipeNode != null)
                            nodes.Add(recipeNode);
                    }
                    _model.EnableMonitoring(nodes);
                }
                else
                    _model.EnableMonitoring(new ITreeTableNode[0]);
            }
            finally
            {
                _bDuringEnableMonitoring = false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateColumnWidths(true);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                APEnvironment.Engine.Frame.DisplayContextMenu(Guid.Empty, null, null, _ttv, new Point(e.X, e.Y));
        }

        private void OnVariableRemoved(object sender, EventArgs e)
        {
            if (sender.Equals(_model))
            {
                TreeTableModelEventArgs args = e as TreeTableModelEventArgs;
                Debug.Assert(args != null);
                HorizontalRecipeDefinitionNode node = (HorizontalRecipeDefinitionNode)args.Child;
                if (GetImplementationObject(true) != null)
                    PerformUndoAction(new RemoveRecipeVariablesUndoAction(this, new RecipeVariableIdentificationAndLocation(node)));
                else
                    SmartReload();
            }
        }

        internal void AddVariableHelp(string stVariableName, HorizontalRecipeDefinitionNode node)
        {
            IRecipeDefinitionObject obj = GetImplementationObject(true);
            if (obj != null)
            {
                try
                {
                    Cursor = Cursors.WaitCursor;
                    _undoMgr.BeginCompoundAction("Add");
                    _ttv.BeginUpdate();
                    _model.BeginUpdate();

                    ExecuteShowDownloadMessage = false;

                    if (_bFlatView)
                    {
                        var helper = new AddVariableHelper(this, node);
                        helper.AddRecipeVariables(obj, stVariableName, obj.MetaObject.ObjectGuid);
                    }
                    else
                    {
                        var helper = new AddVariableHelper(this, null);
                        helper.StructuredView = true;
                        helper.AddRecipeVariables(obj, stVariableName, obj.MetaObject.ObjectGuid);
                    }
                }
                finally
                {
                    ExecuteShowDownloadMessage = true;
                    ShowDownloadMessage();

                    _model.EndUpdate();
                    _ttv.EndUpdate();
                    _undoMgr.EndCompoundAction();
                    Cursor = Cursors.Default;
                }
            }
            else
                SmartReload();
        }

        private void OnNewVariableAdded(object sender, EventArgs e)
        {
            if (sender.Equals(_model))
            {
                TreeTableModelEventArgs args = e as TreeTableModelEventArgs;
                Debug.Assert(args != null);
                HorizontalRecipeDefinitionNode node = args.Child as HorizontalRecipeDefinitionNode;
                AddVariableHelp(node.VariableName, node);
            }
        }

        private bool ContainsKeyWithPrefixCheck(Dictionary<string, object> dictVariableNames, string stVariableName)
        {
            // Every variable of a GVL is without a prefix in its VariableName, because program
            // instances are added to the list with prefix.
            if (dictVariableNames.ContainsKey(stVariableName))
                return true;

            // To check the adding of the prefix there is the possiblitiy to find out whether the
            // variable is part of the same program. However, this will allow the same variable to
            // be part of different program instances, if both variables are inside of the same
            // list. (This case is allowed by the compiler whereas an variable of a GVL is only
            // once available. Additionally the fact that we cannot find out whether a variable is
            // part of a program instance is the same situation as we look at the DeviceView atm...
            // so we will stick with this solution for now.
            int iIndex = stVariableName.IndexOf(".");
            if (iIndex >= 0)
            {
                string stVariableNameWithoutPrefix = stVariableName.Substring(iIndex + 1);
                if (dictVariableNames.ContainsKey(stVariableNameWithoutPrefix))
                    return true;
            }
            return false;
        }

        public void UpdateStructuredVariables()
        {
            bool bRecipesInPlc = false;
            IRecipeDefinitionObject recipeDefinition = GetImplementationObject(false);
            IRecipeManObject3 pRecipeMan = GetRecipeManToRead();
            if (pRecipeMan != null)
                bRecipesInPlc = pRecipeMan.RecipesInPlc;
            
            bool bSelectionUpdateReload = true;
            string[] astringSelectedNodes = null; // Only available in structured view.
            Dictionary<int, HorizontalRecipeDefinitionNode> rgSelectedVariables = null; // Not available in structured view because of variables assigned to structures.
            if (EditorShowsStructuredView)
            {
                astringSelectedNodes = SelectedStructuredNodes;
                if (astringSelectedNodes.Length == 0)
                    astringSelectedNodes = null;
                else if (AllNodesAreSelected)
                    astringSelectedNodes = null;
                else
                {
                    rgSelectedVariables = SelectedStructuredVariables;
                    bSelectionUpdateReload = false;
                }
            }

            AddVariableHelper helper = new AddVariableHelper(this, null);
            Dictionary<string, object> dictVarMatch = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<UpdateStructuredVariablesInformation> rgSelectedUpdateVariables = helper.GetUpdateStructuredVariablesInformation(recipeDefinition, dictVarMatch, astringSelectedNodes);

            int[] aiVariableCounters = new int[5];
            List<string> listNodesFBs = new List<string>();
            List<string> listNodesArrays = new List<string>();
            List<string> listNodesGVLs = new List<string>();
            List<string> listNodesPRGs = new List<string>();
            List<string> listNodesVarParent = new List<string>();
            List<RecipeVariableIdentificationAndLocation> listVarsToRemove = new List<RecipeVariableIdentificationAndLocation>();

            var selectedVariablesNames = new HashSet<string>();
            IRecipeVariableList variables = recipeDefinition.Variables;
            int idxVarCntr = 0;
            if (EditorShowsStructuredView && astringSelectedNodes != null)
            {
                foreach (var kvp in rgSelectedVariables)
                {
                    HorizontalRecipeDefinitionNode selectedVariable = kvp.Value;
                    if (selectedVariable != null)
                    {
                        if (!dictVarMatch.ContainsKey(selectedVariable.VariablePathToNode))
                        {
                            listVarsToRemove.Add(new RecipeVariableIdentificationAndLocation(selectedVariable.VariableName, selectedVariable.VariableId, idxVarCntr));
                            listNodesVarParent.Add(selectedVariable.VariablePathToNode);
                            selectedVariablesNames.Add(selectedVariable.VariableName);
                        }
                        else
                        {
                            if (dictVarMatch[selectedVariable.VariablePathToNode] != null)
                            {
                                listVarsToRemove.Add(new RecipeVariableIdentificationAndLocation(selectedVariable.VariableName, selectedVariable.VariableId, idxVarCntr));
                                listNodesVarParent.Add(selectedVariable.VariablePathToNode);
                                selectedVariablesNames.Add(selectedVariable.VariableName);
                            }
                            dictVarMatch[selectedVariable.VariablePathToNode] = 1;
                        }
                        idxVarCntr++;
                    }
                }
            } 
            else
            {
                foreach (IRecipeVariable var in variables)
                {
                    if (!dictVarMatch.ContainsKey(var.VariableName) && var is IRecipeVariable3)
                    {
                        listVarsToRemove.Add(new RecipeVariableIdentificationAndLocation(var.VariableName, ((IRecipeVariable3)var).Id, idxVarCntr));
                        listNodesVarParent.Add(var.VariableName);
                        selectedVariablesNames.Add(var.VariableName);
                    }
                    else
                    {
                        if (dictVarMatch[var.VariableName] != null)
                        {
                            listVarsToRemove.Add(new RecipeVariableIdentificationAndLocation(var.VariableName, ((IRecipeVariable3)var).Id, idxVarCntr));
                            listNodesVarParent.Add(var.VariableName);
                            selectedVariablesNames.Add(var.VariableName);
                        }
                        dictVarMatch[var.VariableName] = 1;
                    }
                    idxVarCntr++;
                }
            }
            aiVariableCounters[(int)UpdateStructuredVariablesType.Remove] = listNodesVarParent.Count;
            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateStructsFBs] = 0;
            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateArrays] = 0;
            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateGVLs] = 0;
            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdatePRGs] = 0;

            dictVarMatch.Clear();
            foreach (IRecipeVariable var in variables)
            {
                if (!dictVarMatch.ContainsKey(var.VariableName))
                    dictVarMatch.Add(var.VariableName, null);
            }

            // Loop over all regarding variable elements.
            foreach (var uavTemp in rgSelectedUpdateVariables)
            {
                switch (uavTemp.UpdateFlag)
                {
                    case UpdateStructuredVariablesFlag.UpdateStructsFBs:
                        #region Structs & FBs
                        if (!ContainsKeyWithPrefixCheck(dictVarMatch, uavTemp.VariableName))
                        {
                            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateStructsFBs]++;
                            listNodesFBs.Add(uavTemp.VariableName);
                        }
                        #endregion
                        break;
                    case UpdateStructuredVariablesFlag.UpdateArrays:
                        #region Arrays
                        if (!ContainsKeyWithPrefixCheck(dictVarMatch, uavTemp.VariableName))
                        {
                            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateArrays]++;
                            listNodesArrays.Add(uavTemp.VariableName);
                        }
                        #endregion
                        break;
                    case UpdateStructuredVariablesFlag.UpdateGVLs:
                        #region GVLs
                        if (!ContainsKeyWithPrefixCheck(dictVarMatch, uavTemp.VariableName))
                        {
                            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateGVLs]++;
                            listNodesGVLs.Add(uavTemp.VariableName);
                        }
                        #endregion
                        break;
                    case UpdateStructuredVariablesFlag.UpdatePRGs:
                        #region PRGS
                        if (!ContainsKeyWithPrefixCheck(dictVarMatch, uavTemp.VariableName))
                        {
                            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdatePRGs]++;
                            listNodesPRGs.Add(uavTemp.VariableName);
                        }
                        #endregion
                        break;
                    default:
                        break;
                }
            }

            Guid guidDlgObj = new Guid("{1E5962B2-13FC-4706-9BD7-4C784610EBE7}");
            UpdateStructuredVariablesDialog udlg = new UpdateStructuredVariablesDialog(bRecipesInPlc);
            DialogHelper.RestoreStateWithPosition(udlg, guidDlgObj);

            // Show dialog window to select which nodes should be updated.
            listNodesVarParent.Sort();
            listNodesFBs.Sort();
            listNodesArrays.Sort();
            listNodesGVLs.Sort();
            listNodesPRGs.Sort();

            udlg.SetVarCountForUpdateStructuredVariables(aiVariableCounters,
                listNodesVarParent.ToArray(), listNodesFBs.ToArray(), listNodesArrays.ToArray(),
                listNodesGVLs.ToArray(), listNodesPRGs.ToArray());

            // Show Update Structured Variables Dialog.
            DialogResult dlgRes = udlg.ShowDialog(CommandHelper.RecipeEdInFront.Control);
            DialogHelper.StoreState(udlg, guidDlgObj);

            if (dlgRes == DialogResult.Cancel)
                return;

            recipeDefinition = GetImplementationObject(true);
            if (recipeDefinition != null)
            {
                IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
                try
                {
                    Cursor = Cursors.WaitCursor;
                    progressCallback.NextTask(Strings.UpdateVariablesPreparations, -1, string.Empty);
                    _ttv.BeginUpdate();
                    _undoMgr.BeginCompoundAction("UpdateStructuredVariables");

                    if (_onlineState.OnlineApplication != Guid.Empty)
                        PerformUndoAction(new HandleOnlineAccessAction(this, true));

                    List<UpdateStructuredVariablesInsertionInfo> listUvsiiInsertInformation = new List<UpdateStructuredVariablesInsertionInfo>();
                    long lUpdateMode = udlg.GetUpdateStructuredVariablesFlags;
                    if (lUpdateMode > (long)UpdateStructuredVariablesFlag.RemoveNotExistingVars)
                    {
                        if (aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateStructsFBs] > 0 || aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateArrays] > 0 ||
                            aiVariableCounters[(int)UpdateStructuredVariablesType.UpdateGVLs] > 0 || aiVariableCounters[(int)UpdateStructuredVariablesType.UpdatePRGs] > 0)
                        {
                            dictVarMatch.Clear();
                            int iInsertIndex = 0;
                            idxVarCntr = 0;
                            foreach (IRecipeVariable3 recipeVariable in recipeDefinition.Variables)
                            {
                                string stVariableName = recipeVariable.VariableName;
                                if (!selectedVariablesNames.Contains(stVariableName))
                                {
                                    dictVarMatch.Add(stVariableName, new TempRecipeVarInsertionInfo(recipeVariable, idxVarCntr, iInsertIndex));
                                    iInsertIndex++;
                                }
                                idxVarCntr++;
                            }
                            bool bVarsInSameOrder = true;
                            iInsertIndex = 0;
                            foreach (UpdateStructuredVariablesInformation uavTemp in rgSelectedUpdateVariables)
                            {
                                object oTempInfo;
                                dictVarMatch.TryGetValue(uavTemp.VariableName, out oTempInfo);
                                if (uavTemp.UpdateFlag == UpdateStructuredVariablesFlag.None)
                                {
                                    TempRecipeVarInsertionInfo insertionInfo = oTempInfo as TempRecipeVarInsertionInfo;
                                    if (insertionInfo != null)
                                    {
                                        if (bVarsInSameOrder && iInsertIndex != insertionInfo.IndexWithoutRemove)
                                            bVarsInSameOrder = false;
                                        if (!bVarsInSameOrder)
                                        {
                                            IRecipeVariable3 movedVariable = insertionInfo.RecipeVariable;
                                            listVarsToRemove.Add(new RecipeVariableIdentificationAndLocation(movedVariable.VariableName, movedVariable.Id, insertionInfo.Index));
                                            RecipeNameAndValue[] recNameAndValues = new RecipeNameAndValue[recipeDefinition.Recipes.Count];
                                            idxVarCntr = 0;
                                            foreach (IRecipe recipe in recipeDefinition.Recipes)
                                            {
                                                recNameAndValues[idxVarCntr] = new RecipeNameAndValue(recipe.Name, recipe.RecipeValues[insertionInfo.Index].Value);
                                                idxVarCntr++;
                                            }
                                            listUvsiiInsertInformation.Add(new UpdateStructuredVariablesInsertionInfo(iInsertIndex, uavTemp, movedVariable, recNameAndValues));
                                        }
                                        iInsertIndex++;
                                        continue;
                                    }
                                }
                                if ((((long)uavTemp.UpdateFlag) & lUpdateMode) > 0)
                                {
                                    if (listNodesFBs.Contains(uavTemp.VariableName) ||
                                        listNodesArrays.Contains(uavTemp.VariableName) ||
                                        listNodesGVLs.Contains(uavTemp.VariableName) ||
                                        listNodesPRGs.Contains(uavTemp.VariableName))
                                    {
                                        listUvsiiInsertInformation.Add(new UpdateStructuredVariablesInsertionInfo(iInsertIndex, uavTemp, null, null));
                                        iInsertIndex++;
                                    }
                                }
                            }
                        }
                    }

                    if (lUpdateMode > 0 && listVarsToRemove.Count > 0)
                    {
                        RemoveRecipeVariablesUndoAction removeAction = new RemoveRecipeVariablesUndoAction(this, listVarsToRemove, true);
                        removeAction.SetProgressCallback(progressCallback);
                        PerformUndoAction(removeAction);
                    }
                    if (listUvsiiInsertInformation.Count > 0)
                        PerformUndoAction(new InsertVariablesUndoAction(this, listUvsiiInsertInformation, progressCallback, false));

                    if (_onlineState.OnlineApplication != Guid.Empty)
                        PerformUndoAction(new HandleOnlineAccessAction(this, false));

                    ShowDownloadMessage();
                }
                finally
                {
                    _ttv.EndUpdate();
                    _undoMgr.EndCompoundAction();
                    Cursor = Cursors.Default;
                    progressCallback.Finish();
                }
                if (_onlineState.OnlineApplication == Guid.Empty)
                {
                    if (bSelectionUpdateReload)
                    {
                        SmartReload();
                        return;
                    }
                }
            }
            else
            {
                SmartReload();
            }
        }

        private void OnModelChange(object sender, EventArgs e)
        {
            if (sender.Equals(_model))
            {
                TreeTableModelEventArgs args = e as TreeTableModelEventArgs;
                HorizontalRecipeDefinitionNode node = args.Child as HorizontalRecipeDefinitionNode;
                IRecipeDefinitionObject obj = GetImplementationObject(true);
                if (obj != null)
                {
                    if (IsVariableTypeChanged(obj, node))
                    {
                        try
                        {
                            _undoMgr.BeginCompoundAction("Edit");
                            _ttv.BeginUpdate();
                            ExecuteShowDownloadMessage = false;
                            var variables = (IRecipeVariableList2)obj.Variables;
                            int index = variables.IndexOf(variables.GetVariableById(node.VariableId));
                            PerformUndoAction(new RemoveRecipeVariablesUndoAction(this, new RecipeVariableIdentificationAndLocation(node)));
                            var helper = new AddVariableHelper(this, index);
                            helper.AddRecipeVariables(obj, node.VariableName, _objectGuid);
                            if (_bFlatView && _ttv.Nodes.Count > index)
                                APEnvironment.Engine.InvokeInPrimaryThread(new SetFocusDelegate(SetFocus), new object[] { index, 0 }, true);
                        }
                        finally
                        {
                            ExecuteShowDownloadMessage = true;
                            ShowDownloadMessage();
                            _ttv.EndUpdate();
                            _undoMgr.EndCompoundAction();
                        }
                    }
                    else
                        PerformUndoAction(new EditRecipeVariableUndoAction(this, node));
                }
                else
                    SmartReload();
            }
        }

        internal void SetFocus(int iIndex, int iFocusColumn)
        {
            // use try/ catch-block, as this method is called by the primary thread with delay,
            // which might cause exceptions because index and column may not exist anymore!
            try
            {
                _ttv.DeselectAll();
                _ttv.Nodes[iIndex].Selected = true;
                _ttv.Nodes[iIndex].Focus(iFocusColumn);
            }
            catch
            { }
        }

        private bool IsVariableTypeChanged(IRecipeDefinitionObject recipeDefinition, HorizontalRecipeDefinitionNode nodeCurrent)
        {
            Debug.Assert(recipeDefinition != null);
            Debug.Assert(nodeCurrent != null);
            IRecipeVariable3 variable = ((IRecipeVariableList2)recipeDefinition.Variables).GetVariableById(nodeCurrent.VariableId);
            if (variable == null)
                return false;
            IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty);
            IExpressionInfo info = pcc.GetExpressionInfo(recipeDefinition.MetaObject.ObjectGuid, nodeCurrent.VariableName);
            if (info != null && info.Type != null && info.Type.Class != variable.Type)
            {
                // check for Alias or Enum types
                IType realType;
                string stQualifiedTypeName = Utilities.CreateQualifiedTypename(info.Type, recipeDefinition.MetaObject.ObjectGuid, nodeCurrent.VariableName);
                if (Utilities.IsEnumDataType(recipeDefinition.MetaObject.ObjectGuid, pcc, stQualifiedTypeName, out realType) ||
                    Utilities.IsAliasDataType(recipeDefinition.MetaObject.ObjectGuid, pcc, stQualifiedTypeName, out realType))
                {
                    // alias or enum: check for real base type
                    if (variable.Type == realType.Class)
                        return false;
                }
                if (info.Type.Class == TypeClass.Subrange)
                {
                    // check for subrange type
                    ISubrangeType2 subRange = info.Type as ISubrangeType2;
                    if (subRange != null && variable.Type == subRange.BaseType.Class)
                        return false;
                }                
                return true;
            }
            return false;
        }

        /// <summary>
        ///  Gets the underlying object for read or write access as an interface
        /// </summary>
        /// <param name="bToModify">'True' if the returned object is to be modified, 'False' otherwise</param>
        /// <returns>The object for read or write access</returns>
        internal IRecipeDefinitionObject GetImplementationObject(bool bToModify)
        {
            IMetaObject metaObject = null;
            if (bToModify)
            {
                metaObject = GetObjectToModify();
                if (metaObject != null && !(((IRecipeDefinitionObject)metaObject.Object).Variables is IRecipeVariableList2))
                {
                    APEnvironment.Engine.MessageService.Error(Strings.ModificationsOnlyOnNewObjectPlugin);
                    return null;
                }
            }
            else
                metaObject = GetObjectToRead();
            if (metaObject != null)
                return (IRecipeDefinitionObject)metaObject.Object;
            return null;
        }

        internal IRecipeManObject3 GetRecipeManToRead()
        {
            try
            {
                var metaThis = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
                var metaParent = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, metaThis.ParentObjectGuid);
                if (metaParent != null)
                    return metaParent.Object as IRecipeManObject3;
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Re-loads the model for the current recipe definition.
        /// </summary>
        /// <param name="bInitialColumnWidths">Whether it is an intial call to load column widths from persistence.</param>
        private void ReloadModel(bool bInitialColumnWidths)
        {
            try
            {
                _ttv.BeginUpdate();
                IRecipeDefinitionObject obj = GetImplementationObject(false);
                if (obj != null)
                {
                    DisposeModel();
                    if (_model != null)
                    {
                        // remove typed model helper events
                        DetachFromModel();
                        _model = null;
                        _ttv.Model = null;
                    }

                    if (_bFlatView)
                        _model = new HorizontalRecipeDefinitionModel(_nProjectHandle, _objectGuid, this);
                    else
                        _model = new StructuredRecipeDefinitionModel(_nProjectHandle, _objectGuid, this);

                    AttachToModel();

                    _model.Load(obj, _onlineAccess);

                    _ttv.Model = _model;

                    if (_onlineAccess != null)
                    {
                        Utilities.CheckForInvalidTypes(obj);
                        EnableMonitoringNodes();
                    }
                    if (CompilerVersions.GE_35_5)
                    {
                        Utilities.CheckForDuplicates(obj, _nProjectHandle, _objectGuid);
                    }
                    if (!_bFlatView)
                        RestoreExpandedNodes();
                }
                UpdateColumnWidths(bInitialColumnWidths);
            }
            finally
            {
                _ttv.EndUpdate();
            }
        }

        private void ReloadModelForOnlineMode(bool bInitialColumnWidths)
        {
            try
            {
                _ttv.BeginUpdate();
                IRecipeDefinitionObject obj = GetImplementationObject(false);
                if (obj != null)
                {
                    _model.UpdateOnlineMode(obj, _onlineAccess);
                    if (_onlineAccess != null)
                    {
                        Utilities.CheckForInvalidTypes(obj);
                        EnableMonitoringNodes();
                    }
                    UpdateColumnWidths(bInitialColumnWidths);
                }
            }
            finally
            {
                _ttv.EndUpdate();
            }
        }

        private void AttachToModel()
        {
            // add typed model helper events
            _model.VariableChanged += OnModelChange;
            _model.RecipeChanged += OnModelChange;
            _model.VariableAdded += OnNewVariableAdded;
            _model.VariableRemoved += OnVariableRemoved;
        }

        private void DetachFromModel()
        {
            _model.VariableChanged -= OnModelChange;
            _model.RecipeChanged -= OnModelChange;
            _model.VariableAdded -= OnNewVariableAdded;
            _model.VariableRemoved -= OnVariableRemoved;
        }

        private void DisposeModel()
        {
            if (_model != null && _model is IDisposable)
                ((IDisposable)_model).Dispose();
        }

        private void UpdateColumnWidths(bool bInitial)
        {
            if (!IsHandleCreated)
                return;

            if (bInitial)
            {
                if (_ttv.TTVColumnWidths.Length == 0)
                {
                    int[] widths = new int[_ttv.Columns.Count];
                    widths[0] = VARIABLE_COLUMN_DEFAULT;
                    widths[1] = TYPE_COLUMN_DEFAULT;
                    widths[2] = NAME_COLUMN_DEFAULT;
                    widths[3] = COMMENT_COLUMN_DEFAULT;
                    widths[4] = MINVAL_COLUMN_DEFAULT;
                    widths[5] = MAXVAL_COLUMN_DEFAULT;
                    widths[6] = CURVAL_COLUMN_DEFAULT;
                    for (int i = BaseRecipeDefinitionNode.COLUMNINDEX_FIRSTRECIPE; i < widths.Length; i++)
                        widths[i] = RECIPE_COLUMN_DEFAULT;
                    _ttv.TTVColumnWidths = widths;
                }
            }
            LoadColumnWidths();
        }

        private void LoadColumnWidths()
        {
            _ttv.UpdateColumnWidths();
        }

        private class SelectionStore
        {
            private Hashtable _SelectedNodeIndices = new Hashtable();
            private int _iFocusedColumn = -1;
            private int _iFocusedNodeIndex = -1;

            public SelectionStore(TreeTableView ttv)
            {
                TreeTableViewNode node = ttv.GetFocusedNode(out _iFocusedColumn);
                if (node != null)
                    _iFocusedNodeIndex = ttv.GetRowOfNode(node);
                foreach (TreeTableViewNode selected in ttv.SelectedNodes)
                    _SelectedNodeIndices.Add(ttv.GetRowOfNode(selected), 0);
            }

            public void ResetSelection(TreeTableView ttvDest)
            {
                int i = 0;
                foreach (TreeTableViewNode node in ttvDest.Nodes)
                {
                    node.Selected = false;
                    if (_SelectedNodeIndices.ContainsKey(i))
                        node.Selected = true;
                    if (i == _iFocusedNodeIndex
                        && _iFocusedColumn >= 0
                        && _iFocusedColumn < ttvDest.Columns.Count)
                        node.Focus(_iFocusedColumn);
                    ++i;
                }
            }
        }

        internal void SmartReload()
        {
            try
            {
                _ttv.BeginUpdate();
                SelectionStore store = new SelectionStore(_ttv);
                ReloadModel(true); // trigger new loading of the model
                store.ResetSelection(_ttv);
            }
            finally
            {
                _ttv.EndUpdate();
            }
        }

        private void OnTreeTableViewSizeChanged(object sender, EventArgs e)
        {
            // we want to store the changed column widths
            UpdateColumnWidths(false);
            EnableMonitoringNodes();
        }

        private void OnAfterExpandOrCollapsed(object sender, EventArgs e)
        {
            EnableMonitoringNodes();
        }

        private void OnTreeTableViewScroll(object sender, EventArgs e)
        {
            EnableMonitoringNodes();
        }

        /// <summary>
        /// Removes all nodes (in all columns) that are associated with the given variable.
        /// </summary>
        /// <param name="id">The id of the variable.</param>
        internal void RemoveVariableById(int id)
        {
            _model.RemoveVariableNode(id);
        }

        /// <summary>
        /// Adds the recipe variables to the model, adding all values for onlineaccess.
        /// </summary>
        internal void AddVariableToView(IRecipeVariable3 var, IRecipeVariableList varList, IRecipeList recipes, int iIndex)
        {
            _model.AddVariableNode(var, varList, recipes, iIndex);
        }

        /// <summary>
        /// Updates all cells of a row with the new definitions.
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="varList"></param>
        /// <param name="recipes"></param>
        internal void UpdateRecipeVariable(IRecipeVariable3 variable, IRecipeVariableList varList, IRecipeList recipes)
        {
            _model.UpdateRecipeVariable(variable, varList, recipes);
        }

        /// <summary>
        /// Starts editing a node.
        /// </summary>
        internal void StartEditing(int rowIndex, int column)
        {
            _ttv.Nodes[rowIndex].BeginEdit(column);
        }

        public bool SelectOnlineState(IOnlineUIServices uiServices, out OnlineState onlineState)
        {
            onlineState = new OnlineState();
            onlineState.InstancePath = null;
            Guid app = Utilities.GetParentApplication(_nProjectHandle, _objectGuid);
            if (Utilities.IsApplicationOnline(app))
                onlineState.OnlineApplication = app;
            else
                onlineState.OnlineApplication = Guid.Empty;
            return true;
        }

        public OnlineState OnlineState
        {
            get
            {
                return _onlineState;
            }

            set
            {
                _onlineState = value;
                if (value.OnlineApplication != Guid.Empty)
                {
                    int handle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                    var appStub = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, _onlineState.OnlineApplication);
                    var pouStub = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, appStub.ParentObjectGuid);
                    var pouInstanceStub = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, pouStub.ParentObjectGuid);
                    _onlineState.InstancePath = pouInstanceStub.Name + "." + appStub.Name;
                }
                else
                    _onlineState.InstancePath = null;
                if (IsHandleCreated)
                {
                    if (_onlineVisiblityInfo.DelayAdaptOnlineMode())
                        return;
                    AdaptOnlineMode(true, false);
                }
                APEnvironment.Engine.Frame.UpdateCaption(this);
            }
        }

        public bool NotifyOnly()
        {
            return true;
        }

        /// <summary>
        /// The online access.
        /// Used by column width saving method.
        /// </summary>
        internal IRecipeDefinitionOnlineAccess OnlineAccess
        {
            get
            {
                return _onlineAccess;
            }
        }

        /// <summary>
        /// Adapts the online mode of the recipe definition editor. Switches the online mode on or off.
        /// </summary>
        /// <param name="bClearUndoManager">If true, the undo manager gets cleared.</param>
        internal bool AdaptOnlineMode(bool bClearUndoManager, bool initColumnWidths, bool bFullReload = false)
        {
            var obj = GetImplementationObject(false) as IRecipeDefinitionObject2;
            if (obj == null)
                return false;
            if (_onlineState.OnlineApplication != Guid.Empty && _onlineAccess == null)
            {
                _onlineAccess = obj.CreateOnlineAccess();
                if (bClearUndoManager)
                    _undoMgr.Clear();
                if (bFullReload)
                    ReloadModel(initColumnWidths);
                else
                    ReloadModelForOnlineMode(initColumnWidths);
                return true;
            }
            if (_onlineState.OnlineApplication == Guid.Empty && _onlineAccess != null)
            {
                if (bClearUndoManager)
                    _undoMgr.Clear();
                return SwitchToOffline(true);
            }
            return false;
        }

        internal bool SwitchToOffline(bool doReload)
        {
            if (_onlineAccess != null)
            {
                _onlineAccess.Dispose();
                _onlineAccess = null;
                if (doReload)
                {
                    ReloadModelForOnlineMode(false);
                    return true;
                }
            }
            return false;
        }

        public void OnVisibilityChanged(bool bVisible)
        {
            _bVisible = bVisible;
            _onlineVisiblityInfo.NotifyVisibilityChanged(bVisible);
        }

        /// <summary>
        /// Enables the notification of visibility changes for the other members of IEditorView
        /// In saturate mode the visibility changes are not sent!
        /// This method should only be called once from the EditorFactory!
        /// </summary>
        public void EnableVisibilityChangeNotification()
        {
            _onlineVisiblityInfo.Enable();
        }

        public void AssignRecipeValues(int iRecipeId, Dictionary<int, string> dictVarId2Value)
        {
            if (GetImplementationObject(true) == null)
                return;
            try
            {
                _undoMgr.BeginCompoundAction("AssignRecipeValues");
                foreach (KeyValuePair<int, string> kvp in dictVarId2Value)
                    PerformUndoAction(new EditRecipeVariableUndoAction(this, kvp.Key, iRecipeId, kvp.Value, false));
            }
            finally
            {
                _undoMgr.EndCompoundAction();
            }
            ShowDownloadMessage();
        }

        public void AssignRecipeValues(int iRecipeId, Dictionary<int, IRecipeLoadedEntry> dictVarId2Value, IRecipeManagerStorageSettings storageSettings)
        {
            if (GetImplementationObject(true) == null)
                return;
            try
            {
                _undoMgr.BeginCompoundAction("AssignRecipeValues");
                foreach (KeyValuePair<int, IRecipeLoadedEntry> kvp in dictVarId2Value)
                    PerformUndoAction(new EditRecipeVariableUndoAction(this, kvp.Key, iRecipeId, kvp.Value, storageSettings, false));
            }
            finally
            {
                _undoMgr.EndCompoundAction();
            }
            ShowDownloadMessage();
        }

        internal void InsertNewVariable(int index)
        {
            if (GetImplementationObject(true) == null)
                return;
            PerformUndoAction(new InsertNewVariableUndoAction(this, "NewVariable", index, true, true, "", ""));
        }

        internal void BeginUpdate()
        {
            _ttv.BeginUpdate();
        }

        internal void EndUpdate()
        {
            _ttv.EndUpdate();
        }

        #region Tool Bar methods + helpers

        private void _btFlatList_Click(object sender, EventArgs e)
        {
            _bFlatView = true;
            OptionsHelper.UseFlatRecipeList = true;
            UpdateViewToolButtonsAndTtv();
            StoreExpandedNodes();
            ReloadModel(false);
        }

        private void _btStructuredView_Click(object sender, EventArgs e)
        {
            _bFlatView = false;
            OptionsHelper.UseFlatRecipeList = false;
            UpdateViewToolButtonsAndTtv();
            ReloadModel(false);
        }

        private void UpdateViewToolButtonsAndTtv()
        {
            if (_bFlatView)
            {
                _btFlatList.CheckState = CheckState.Checked;
                _btStructuredView.CheckState = CheckState.Unchecked;

                _ttv.ShowPlusMinus = false;
                _ttv.ShowRootLines = false;
                _ttv.ShowLines = true;
            }
            else
            {
                _btFlatList.CheckState = CheckState.Unchecked;
                _btStructuredView.CheckState = CheckState.Checked;

                _ttv.ShowPlusMinus = true;
                _ttv.ShowRootLines = true;
                _ttv.ShowLines = false;
            }
        }

        /// <summary>
        /// Select single node but do not deselect other nodes and set focus in structured view.
        /// </summary>
        internal void SelectSingleNodeAndSetFocus(ITreeTableNode modelNode)
        {
            _ttv.DeselectAll();
            var ttNode = _ttv.GetViewNode(modelNode);
            if (ttNode != null)
            {
                ttNode.Focus(0, true);
                ttNode.Selected = true;
                ttNode.Collapse();
            }
        }

        /// <summary>
        /// Selects single node and set focus in structured view.
        /// </summary>
        internal void SelectSingleNodeAndSetFocusAndKeepOtherSelection(ITreeTableNode modelNode)
        {
            var ttNode = _ttv.GetViewNode(modelNode);
            if (ttNode != null)
            {
                ttNode.Focus(0, true);
                ttNode.Selected = true;
            }
        }

        /// <summary>
        /// Selects single node in structured view.
        /// </summary>
        internal void SelectSingleNode(ITreeTableNode modelNode)
        {
            var ttNode = _ttv.GetViewNode(modelNode);
            if (ttNode != null)
            {
                ttNode.Selected = true;
            }
        }

        /// <summary>
        /// Deselects all nodes in structured view.
        /// </summary>
        internal void DeselectAllNodes()
        {
            _ttv.DeselectAll();
        }

        /// <summary>
        /// Selects (not deselect other nodes) nodes and set focus in structured view.
        /// </summary>
        internal void SelectNodesAndSetFocus(ITreeTableNode[] modelNodes)
        {
            _ttv.DeselectAll();
            for (int i = 0; i < modelNodes.Length; i++)
            {
                var ttNode = _ttv.GetViewNode(modelNodes[i]);
                if (ttNode != null)
                {
                    if (i == 0)
                        ttNode.Focus(0, true);
                    ttNode.Selected = true;
                }
            }
        }

        /// <summary>
        /// Select the nodes in the tree table view by node ids and sets focus in structured view.
        /// This method is close to but does not work like the SelectNodesAndSetFocus() method.
        /// </summary>
        private void DelayedSelectNodes(IEnumerable<long> nodeIdsToSelect)
        {
            Debug.Assert(nodeIdsToSelect != null, "nodeIdsToSelect != null");
            try
            {
                _ttv.BeginUpdate();
                _ttv.DeselectAll();
                foreach (var nodeId in nodeIdsToSelect)
                {
                    if (_model is StructuredRecipeDefinitionModel)
                    {
                        BaseRecipeDefinitionNode node = ((StructuredRecipeDefinitionModel)(_model)).FindNodeByNodeId(nodeId);
                        if (node != null)
                        {
                            var ttNode = _ttv.GetViewNode(node);
                            if (ttNode != null)
                            {
                                ttNode.Selected = true;
                            }
                        }
                    }
                }
            }
            finally
            {
                _ttv.EndUpdate();
            }
        }

        internal void AddVariableToStructuredViewAndObject(string stVariableName)
        {
            IRecipeDefinitionObject obj = GetImplementationObject(true);
            if (obj == null)
                return;
            _undoMgr.BeginCompoundAction("Add");
            var helper = new AddVariableHelper(this, null);
            helper.StructuredView = true;
            helper.AddRecipeVariables(obj, stVariableName, obj.MetaObject.ObjectGuid);
            _undoMgr.EndCompoundAction();
        }


        private void StoreExpandedNodes()
        {
            if (_bInRestoreExpandedNodes)
                return;
            if (_ttv.Nodes.Count == 0)
                return;
            _tempExpandedNodes = CollectExpandedNodes(_ttv.Nodes);
            Dictionary<Guid, string> expandedNodesDict = OptionsHelper.RecipeListExpandedNodes;

            if (expandedNodesDict != null)
            {
                expandedNodesDict[ObjectGuid] = _tempExpandedNodes;
                OptionsHelper.RecipeListExpandedNodes = expandedNodesDict;
            }
            else
            {
                expandedNodesDict = new Dictionary<Guid, string>();
                expandedNodesDict[ObjectGuid] = _tempExpandedNodes;
                OptionsHelper.RecipeListExpandedNodes = expandedNodesDict;
            }
        }

        private void RestoreExpandedNodes()
        {
            try
            {
                _bInRestoreExpandedNodes = true;
                if (_tempExpandedNodes != null)
                {
                    string[] nodes = _tempExpandedNodes.Split(',');
                    if (nodes != null)
                    {
                        foreach (var str in nodes)
                        {
                            if (!String.IsNullOrWhiteSpace(str))
                            {
                                long id = Convert.ToInt64(str);
                                StructuredRecipeVariableNode node = ((StructuredRecipeDefinitionModel)(_model)).FindStructNodeByStructNodeId(id);
                                if (node != null)
                                {
                                    var ttNode = _ttv.GetViewNode(node);
                                    if (ttNode != null)
                                    {
                                        ttNode.Expand();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                _bInRestoreExpandedNodes = false;
            }
        }

        private string CollectExpandedNodes(TreeTableViewNodeCollection nodes)
        {
            string list = String.Empty;
            foreach (TreeTableViewNode node in nodes)
            {
                if (node.Expanded)
                {
                    StructuredRecipeVariableNode structNode = _ttv.GetModelNode(node) as StructuredRecipeVariableNode;
                    if (structNode != null)
                    {
                        list = list + structNode.StructNodeId.ToString();
                        list = list + ",";
                    }
                }
                list = list + CollectExpandedNodes(node.Nodes);
            }
            return list;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible && _model != null && !_bFlatView)
            {
                StoreExpandedNodes();
            }
        }

        private delegate void DelayedSelectionDelegate(IEnumerable<long> nodeIdsToSelect);

        /// <summary>
        /// Selects the nodes delayed by using a delegate. This is required to make the select working with the designer and to help, that data is already loaded.
        /// </summary>
        /// <param name="nodeIdsToSelect">The node id's that should be selected.</param>
        internal void SelectNodesByNodeId(IEnumerable<long> nodeIdsToSelect)
        {
            List<long> listOfNodeIdsToSelect = new List<long>(nodeIdsToSelect);
            APEnvironment.Engine.InvokeInPrimaryThread(
                new DelayedSelectionDelegate(
                    DelayedSelectNodes), new object[] { listOfNodeIdsToSelect }, true);
        }

        #endregion
    }
}
