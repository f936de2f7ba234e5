/*
 * Represents one row of a recipe definition tree table that stands for a single recipe variable.
 * InitVariable copies the variable's name, display name, comment, type and bounds into string
 * fields; GetValue serves those fields per column and SetValue takes edits, reporting each change
 * to the model through the Raise methods. A node can be empty: then only the variable column is
 * editable, and typing a non-blank name turns it into a variable node, unless nodes with that
 * variable already exist, in which case those are selected instead. With online access, the node
 * links to an online variable by VariableId, shows its live type and value, and picks a number
 * format from display attributes. String and wstring edits are turned into literals by GetLiteral
 * before they are stored.
 */
using System;

using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Controls.Controls;

using PELTELOR.ElreVia.RecipeManObject;

using System.Windows.Forms;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Members used here but not declared in this class, such as IsEmptyNode, OnlineVar,
    /// VariableId, RecipeCount and the COLUMNINDEX constants, are inherited from
    /// BaseRecipeDefinitionNode.
    /// </summary>
    class HorizontalRecipeDefinitionNode : BaseRecipeDefinitionNode
    {
        /// <summary>
        /// Holds only the last dotted segment under a structured model and the full name under a
        /// horizontal model. All fields start empty, so an empty node has nothing to show.
        /// </summary>
        private string _stVarName = string.Empty;
        private string _stName = string.Empty;
        private string _stComment = string.Empty;
        private string _stType = string.Empty;
        /// <summary>
        /// The min and max fields can become null when copied from the variable's Boundaries, which
        /// is why GetValue maps null to an empty string.
        /// </summary>
        private string _stMinVal = string.Empty;
        private string _stMaxVal = string.Empty;

        /// <summary>
        /// Looks for nodes that already hold the given variable.
        /// </summary>
        /// <param name="stVariable">Variable name to look for</param>
        /// <returns>The found nodes, or null if there are none</returns>
        private ITreeTableNode[] CheckIfVariableNodeExists(string stVariable)
        {
            // Stays null when the model is neither supported type or nothing matches; SetValue
            // treats only null as "not found".
            ITreeTableNode[] ttResult = null;

            if (Model is StructuredRecipeDefinitionModel)
            {
                StructuredRecipeDefinitionModel smModel = Model as StructuredRecipeDefinitionModel;

                ITreeTableNode ttFoundNode = null;

                ttFoundNode = smModel.FindBaseNodeByVariableName(stVariable);
                if (ttFoundNode != null)
                {
                    // The structured model yields at most one node, so it is wrapped in a
                    // one-element array to match the horizontal case.
                    ttResult = new ITreeTableNode[] { ttFoundNode };
                }
            }
            else if (Model is HorizontalRecipeDefinitionModel)
            {
                // The horizontal model's array is passed on as returned.
                ttResult = (Model as HorizontalRecipeDefinitionModel).FindHorizontalNodeByVariableName(stVariable);

            }

            return ttResult;



        }

        /// <summary>
        /// InitVariable fills the cached strings, VariableId and the online link before InitRecipes
        /// is given the variable, the variable list and the recipes. The base receives the full
        /// variable name even where the field keeps only its last segment.
        /// </summary>
        public HorizontalRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model, IRecipeVariable var, IRecipeVariableList varList, IRecipeList recipes, int? index)
            : base(parent, model, index, var.VariableName)
        {
            InitVariable(var);
            InitRecipes(var, varList, recipes);
        }

        /// <summary>
        /// Same as the constructor above, but also passes a StructuredNodeType on to the base.
        /// </summary>
        public HorizontalRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model, IRecipeVariable var, IRecipeVariableList varList, IRecipeList recipes, int? index, StructuredNodeType nodeType)
            : base(parent, model, index, var.VariableName, nodeType)
        {
            InitVariable(var);
            InitRecipes(var, varList, recipes);
        }

        /// <summary>
        /// Empty node
        /// </summary>
        internal HorizontalRecipeDefinitionNode(ITreeTableNode parent, BaseRecipeDefinitionModel model)
            : base(parent, model)
        {

        }

        #region accessing properties
        /// <inheritdoc/>
        public override string VariableName
        {
            // Under a structured model this is only the last segment, e.g. "nSpeed" rather than
            // "Main.stRecipe.nSpeed".
            get { return _stVarName; }
        }

        public string Name
        {
            get { return _stName; }
        }

        public string Comment
        {
            get { return _stComment; }
        }

        public string MinVal
        {
            get { return _stMinVal; }
        }

        public string MaxVal
        {
            get { return _stMaxVal; }
        }
        #endregion

        /// <summary>
        /// Updates the data corresponding to the inserted variable
        /// Is called if the user inserted a new variable to an empty node in the recipe structure.
        /// </summary>
        /// <param name="newVar">Newly inserted variable</param>
        internal void UpdateFromVariable(IRecipeVariable3 newVar, IRecipeVariableList varList, IRecipeList recipes)
        {
            // These checks run only in debug builds; release builds pass null on to InitVariable
            // and InitRecipes.
            System.Diagnostics.Debug.Assert(newVar != null);
            System.Diagnostics.Debug.Assert(varList != null);
            System.Diagnostics.Debug.Assert(recipes != null);

            InitVariable(newVar);
            InitRecipes(newVar, varList, recipes);
            // The node must stop being empty and get its VariableId from InitVariable before the
            // model updates its id and raises Changed.
            IsEmptyNode = false;

            Model.UpdateNodeId(this);
            Model.RaiseChanged(CreateEventArgs());
        }

        /// <inheritdoc/>
        public override object GetValue(int nColumnIndex)
        {
            // An empty node shows an empty string in every column, recipe columns included.
            if (IsEmptyNode)
                return string.Empty;

            switch (nColumnIndex)
            {
                case COLUMNINDEX_VARIABLE:
                    return _stVarName;

                case COLUMNINDEX_TYPE:
                    // The live type from the online reference takes precedence over the cached
                    // type string whenever a link exists.
                    if (Model.OnlineAccess != null && OnlineVar != null && OnlineVar.OnlineVarRef != null)
                        return OnlineVar.OnlineVarRef.Expression.Type.ToString();
                    return _stType;

                case COLUMNINDEX_NAME:
                    return _stName;

                case COLUMNINDEX_COMMENT:
                    return _stComment;

                case COLUMNINDEX_MINVAL:
                    if (_stMinVal == null)
                        return string.Empty;
                    return _stMinVal;

                case COLUMNINDEX_MAXVAL:
                    if (_stMaxVal == null)
                        return string.Empty;
                    return _stMaxVal;

	            // There are four outcomes: offline gives EmptyValueData; online without a link
	            // gives an InvalidExpression error; a valid link gives the live value; any other
	            // link state gives its state message, or "???" when that message is empty.
	            case COLUMNINDEX_CURVAL:
                    if (Model.OnlineAccess != null)
                    {
                        if (OnlineVar != null && OnlineVar.OnlineVarRef != null)
                        {
                            // The overwritten converter is ignored for arrays of udts
                            TypeClass tc;
                            if (OnlineVar.OnlineVarRef.State == VarRefState.Valid)
                            {
                                tc = OnlineVar.OnlineVarRef.Expression.Type.Class;
                                // For arrays the element class is used, so ARRAY OF INT is
                                // formatted with the class of INT rather than as Array.
                                if (tc == TypeClass.Array)
                                {
                                    tc = OnlineVar.OnlineVarRef.Expression.Type.DeRefType.Class;
                                }
                                return new OnlineValueData(OnlineVar.OnlineVarRef.Value, tc, OnlineVar.OnlineVarRef.Forced, GetEffectiveConverter(Model.Converter, OnlineVar.OnlineVarRef));
                            }
                            string message = OnlineVar.OnlineVarRef.GetStateMessage();
                            if (string.IsNullOrEmpty(message))
                                message = "???";
                            return new ErrorValueData(message);
                        }
                        return new ErrorValueData(Strings.InvalidExpression);
                    }
                    return new EmptyValueData();

                default:
                    // Recipe columns and any other columns are answered by the base class.
                    return GetValueDefault(nColumnIndex);
            }
        }

        /// <inheritdoc/>
        public override void SetValue(int nColumnIndex, object value)
        {
            // Writes to any column except the variable column are dropped silently on an empty
            // node.
            if (IsEmptyNode && nColumnIndex != COLUMNINDEX_VARIABLE)
                return;

            switch (nColumnIndex)
            {
                case COLUMNINDEX_VARIABLE:

                    // Set variable name
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (!(value is string))
                        throw new ArgumentException("value must be of type string");

                    // Renaming is refused while online; IsEditable reports the same rule for this
                    // column.
                    if (Model.OnlineAccess != null)
                        throw new InvalidOperationException(
                            "Variable must not be changed in online mode.");

                    string stNewVarName = (string)value;

                    // Only a name that is not blank turns an empty node into a variable node; an
                    // empty node given a blank name falls through to the branch that raises
                    // VariableRemoved.
                    if (IsEmptyNode && stNewVarName.Trim().Length > 0)
                    {
                        // Change empty node to normal node

                        // check if variable with stNewVarName exists already and if so select it !
                        ITreeTableNode[] ttFoundNodes = CheckIfVariableNodeExists(stNewVarName);
                        // Not found: the path is updated from the old name, which is empty for an
                        // empty node, then the name is stored and VariableAdded raised. Found: the
                        // node stays empty, its name is unchanged and the existing nodes get the
                        // focus.
                        if (ttFoundNodes == null)
                        {
                            ReplaceVariableInPath(_stVarName, stNewVarName);

                            _stVarName = stNewVarName;
                            RaiseVariableAdded();
                        }
                        else
                        {
                            Model.SelectNodesAndFocusFirst(ttFoundNodes);
                        }
                    }
                    else if (stNewVarName.Trim().Length == 0)
                    {
                        // Change normal node to empty node
                        ReplaceVariableInPath(_stVarName, stNewVarName);
                        // The blank text is stored untrimmed, so "  " keeps its two spaces.
                        _stVarName = stNewVarName;
                        RaiseVariableRemoved();
                    }
                    else
                    {
                        // ReplaceVariableInPath must see the old name, so it runs before the field
                        // is overwritten.
                        ReplaceVariableInPath(_stVarName, stNewVarName);
                        _stVarName = stNewVarName;
                        RaiseVariableChanged();
                    }

                    break;

                // These columns throw rather than ignore the write; IsEditable reports them as not
                // editable.
                case COLUMNINDEX_TYPE:
                case COLUMNINDEX_CURVAL:
                    throw new InvalidOperationException("This node is read-only.");

                case COLUMNINDEX_NAME:
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (!(value is string))
                        throw new ArgumentException("value must be of type string");

                    _stName = (string)value;
                    RaiseVariableChanged();
                    break;

                case COLUMNINDEX_COMMENT:
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (!(value is string))
                        throw new ArgumentException("value must be of type string");
                    _stComment = (string)value;
                    RaiseVariableChanged();
                    break;
                case COLUMNINDEX_MINVAL:
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (!(value is string))
                        throw new ArgumentException("value must be of type string");
                    System.Diagnostics.Debug.Assert(value != null);
                    // An empty string skips conversion, so clearing a bound stores "". A non-empty
                    // value for a STRING variable, e.g. abc, is stored as the literal
                    // GetLiteralText returns.
                    if (value.ToString().Length > 0)
                    {
                        value = GetLiteral(value);
                    }
                    _stMinVal = value.ToString();
                    RaiseVariableChanged();
                    break;
                case COLUMNINDEX_MAXVAL:
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (!(value is string))
                        throw new ArgumentException("value must be of type string");
                    System.Diagnostics.Debug.Assert(value != null);
                    // Same rule as the min bound: an empty string clears it, and any other text
                    // goes through GetLiteral.
                    if (value.ToString().Length > 0)
                    {
                        value = GetLiteral(value);
                    }
                    _stMaxVal = value.ToString();
                    RaiseVariableChanged();
                    break;

                default:
                    // Recipe columns follow COLUMNINDEX_FIRSTRECIPE; e.g. column
                    // COLUMNINDEX_FIRSTRECIPE + 2 gives recipe index 2, which is valid only when
                    // RecipeCount is at least 3. Unlike the bounds, recipe values always pass
                    // through GetLiteral, even when empty.
                    int nRecipeIndex = nColumnIndex - COLUMNINDEX_FIRSTRECIPE;
                    if (nRecipeIndex >= 0 && nRecipeIndex < RecipeCount)
                    {
                        SetRecipeValue(nRecipeIndex, GetLiteral(value));
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("nColumnIndex");
                    }
                    // Reached only after a successful write, because an out-of-range column throws
                    // first.
                    RaiseRecipeChanged();
                    break;
            }
        }

        /// <inheritdoc/>
        public override int GetIndex(ITreeTableNode node)
        {
            // Under a structured model every node gets index 0; otherwise the model's sentinel
            // node computes the index.
            if (Model is StructuredRecipeDefinitionModel)
            {
                return 0;
            }
            else
            {
                return Model.Sentinel.GetIndex(node);
            }
        }

        /// <inheritdoc/>
        public override bool IsEditable(int nColumnIndex)
        {
            // Only the variable column is editable on an empty node, matching the early return in
            // SetValue.
            if (IsEmptyNode)
            {
                if (nColumnIndex == COLUMNINDEX_VARIABLE)
                    return true;
                return false;
            }

            switch (nColumnIndex)
            {
                case COLUMNINDEX_VARIABLE:
                    // The variable, name, comment and bound columns can be edited only offline.
                    return Model.OnlineAccess == null;
                case COLUMNINDEX_NAME:
                case COLUMNINDEX_COMMENT:
                case COLUMNINDEX_MINVAL:
                case COLUMNINDEX_MAXVAL:
                    return Model.OnlineAccess == null;
                case COLUMNINDEX_TYPE:
                case COLUMNINDEX_CURVAL:
                    return false;
                default:
                    if (IsEmptyNode)
                        return true;
                    int nRecipeIndex = nColumnIndex - COLUMNINDEX_FIRSTRECIPE;
                    if (nRecipeIndex >= 0 && nRecipeIndex < RecipeCount)
                        return true;
                    // Columns past the last recipe throw instead of returning false.
                    throw new ArgumentOutOfRangeException("nColumnIndex");
            }
        }

        /// <summary>
        /// Return the effective converter for a variable n, based on
        /// 1) varRef.Expression ( = variable attributes),
        /// 2) displayMode of type instance (if variable n has no displayMode and is an instance),
        /// 3) converter of recipe manager (if varRef.Expression has no displayMode AND no type instance displayMode)
        /// </summary>
        /// <param name="globalConverter"></param>
        /// <param name="varRef"></param>
        /// <returns></returns>
        private IConverterToIEC GetEffectiveConverter(IConverterToIEC globalConverter, IOnlineVarRef varRef)
        {
            //control callers. Failure is not expected
            try
            {
                // Every missing piece along the lookup, and any exception caught below, falls back
                // to the recipe manager's global converter.
                if (varRef == null) return globalConverter;

                IExpression3 expression = varRef.Expression as IExpression3;
                // The compile context is found through the application that owns the editor's
                // project and object.
                Guid appId = AddVariableHelper.GetApplicationGuid(Model.ParentEditor.ProjectHandle, Model.ParentEditor.ObjectGuid);
                ICompileContext iccontext = APEnvironment.LanguageModelMgr.GetCompileContext(appId);
                if (iccontext == null || expression == null) return globalConverter;

                IScope iscope = iccontext.CreateGlobalIScope();
                if (iscope == null) return globalConverter;

                var variable = expression.GetVariable(iscope);
                if (variable == null) return globalConverter;

                // The variable's own attribute wins. Only when it is absent and the declared type
                // is a user-defined derived function block is the attribute of that type's
                // signature used.
                string result = variable.GetAttributeValue("displaymode");

                if (result == null)
                {
                    if ((variable.OriginalType != null) && (variable.OriginalType.Class == TypeClass.Userdef))
                    {
                        // displayMode is not on variable, but type may have it
                        IUserdefType udt = variable.OriginalType as IUserdefType;
                        ISignature signature = iscope[udt.SignatureId];
                        if (signature != null)
                        {
                            if (signature.GetFlag(SignatureFlag.DerivedFunctionBlock))
                                result = signature.GetAttributeValue("displaymode");
                        }
                    }
                }
                if (result == null) return globalConverter;

                // Matching ignores case, e.g. "HEX" becomes "hex" and selects the hexadecimal
                // converter; an unknown value such as "octal" keeps the global converter.
                switch(result.ToLowerInvariant())
                {
                    case "bin":
                    case "binary":
                        return BaseRecipeDefinitionModel.s_binaryConverter;
                    case "dec":
                    case "decimal":
                        return BaseRecipeDefinitionModel.s_decimalConverter;
                    case "hex":
                    case "hexadecimal":
                        return BaseRecipeDefinitionModel.s_hexadecimalConverter;
                    default:
                        return globalConverter;
                }
            }
            catch
            {
                return globalConverter;
            }
        }

        /// <summary>
        /// Get AddVariable from value if the variable is a string or wstring , because I have to use literals
        /// </summary>
        /// <param name="value">Original Value</param>
        /// <returns>New Value</returns>
        private object GetLiteral(object value)
        {
            // A decimal converter is used only to format string and wstring literals.
            PELTELOR.ElreVia.Core.LanguageModel.IConverterToIEC ic = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, PELTELOR.ElreVia.Core.LanguageModel.DisplayMode.Decimal);
            // The type name is uppercased so the STRING and WSTRING prefix checks ignore case.
            string stTypeUpper = _stType.ToUpper();
            // Value of a string is given as text - must be converted to literal text
            if ((stTypeUpper.StartsWith("__XSTRING")) && (Model.OnlineAccess != null) && (OnlineVar != null) && (OnlineVar.OnlineVarRef != null))
            {
                // For __XSTRING types the live type text replaces the cached type, as returned by
                // ToString and not uppercased.
                stTypeUpper = OnlineVar.OnlineVarRef.Expression.Type.ToString();
            }

            // "WSTRING" does not start with "STRING", so at most one of the two conversions
            // applies. Input 'abc' is kept as it is, while abc is passed to GetLiteralText with
            // TypeClass.String.
            if (stTypeUpper.StartsWith("STRING"))
            {
                String stValue = value.ToString();
                if (stValue.StartsWith("'") && stValue.EndsWith("'"))
                {
                    // Eingabe ist bereits ein String (kein Literal)
                }
                else
                {
                    // Convert input string to literal string
                    value = ic.GetLiteralText(value, TypeClass.String);
                }
            }
            if (stTypeUpper.StartsWith("WSTRING"))
            {
                String stValue = value.ToString();
                // The wstring check uses double quotes, so "abc" is kept and abc is converted with
                // TypeClass.WString.
                if (stValue.StartsWith("\"") && stValue.EndsWith("\""))
                {
                    // Eingabe ist bereits ein WString (kein Literal)
                }
                else
                {
                    // Convert input string to literal string
                    value = ic.GetLiteralText(value, TypeClass.WString);
                }
            }

            // Values of other types, e.g. 5 for an INT variable, are returned unchanged.
            return value;
        }

        private void InitVariable(IRecipeVariable var)
        {
            // A null variable leaves all fields and the online link untouched.
            if (var != null)
            {
                _stName = var.Name;
                // Each optional interface adds data: IRecipeVariable2 provides the comment and
                // IRecipeVariable3 the id. Without IRecipeVariable2 the comment is reset, but
                // without IRecipeVariable3 VariableId keeps its previous value.
                IRecipeVariable2 var2 = var as IRecipeVariable2;
                if (var2 != null)
                {
                    _stComment = var2.Comment;

                    IRecipeVariable3 var3 = var2 as IRecipeVariable3;
                    if (var3 != null)
                    {
                        VariableId = var3.Id;
                    }
                }
                else
                {
                    _stComment = string.Empty;
                }

                if (Model is StructuredRecipeDefinitionModel)
                {
                    // only variablename, no path
                    string[] path = var.VariableName.Split('.');
                    // Keeps only the last segment, e.g. "Main.stRecipe.nSpeed" becomes "nSpeed".
                    // Under any other model type the name is left unchanged.
                    _stVarName = path[path.Length - 1];

                }
                else if (Model is HorizontalRecipeDefinitionModel)
                {
                    _stVarName = var.VariableName;

                }

                IRecipeVariable5 var5 = var as IRecipeVariable5;
                // The user-defined type text is preferred unless it is exactly "Invalid Type", in
                // which case the plain type text is used.
                if ((var5 != null) && (!(var5.UserDefTypeAsString.Equals("Invalid Type"))))
                {
                    _stType = var5.UserDefTypeAsString;
                }
                else
                {
                    _stType = var.TypeAsString;
                }

                // Without Boundaries the previous bounds stay, which for a new node means empty
                // strings.
                if (var.Boundaries != null)
                {
                    _stMinVal = var.Boundaries.LowerBound;
                    _stMaxVal = var.Boundaries.UpperBound;
                }

                // Needs VariableId to be set above, since the online variable is looked up by that
                // id.
                UpdateOnlineVar();
            }
        }

        /// <summary>
        /// Updates link to online variable
        /// </summary>
        internal void UpdateOnlineVar()
        {
            // The new online variable is fetched before the old one is detached, then the node
            // subscribes to its reference's Changed event. Offline, the node keeps no online
            // variable.
            if (Model.OnlineAccess != null)
            {
                // Links herstellen
                IRecipeOnlineVariable newOnlineVar = Model.OnlineAccess.GetOnlineVariable(VariableId);
                if (OnlineVar != null)
                    DetachFromOnlineVar();
                OnlineVar = newOnlineVar;
                if (OnlineVar != null && OnlineVar.OnlineVarRef != null)
                {
                    OnlineVar.OnlineVarRef.Changed += OnValueChanged;
                }
            }
            else
            {
                OnlineVar = null;
            }
            
        }

        /// <summary>
        /// Forwards every change of the linked reference to RaiseOnlineValueChanged without looking
        /// at which reference fired.
        /// </summary>
        private void OnValueChanged(IOnlineVarRef varRef)
        {
            RaiseOnlineValueChanged();
        }

    }
}
