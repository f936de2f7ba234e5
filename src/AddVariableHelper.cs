using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation;

namespace PELTELOR.ElreVia.RecipeManEditor
{
#pragma warning disable 612,618
    public class AddVariableHelper
#pragma warning restore 612,618
    {
        /// <summary>
        /// Three-state answer to "is this member a property": known not to be, known to be, or not
        /// yet determined, in which case the precompile context is asked.
        /// </summary>
        private enum PropertyVariableInfo
        {
            NoProperty,
            IsProperty,
            Undefined
        }

        /// <summary>
        /// Per-walk state: a stack of lower-cased type names on the current expansion path, a stack
        /// of signature ids of the structured types being expanded, and a property cache per
        /// signature keyed by member name.
        /// </summary>
        class WalkTypeContextInfo
        {
            /// <summary>
            /// Callers push lower-cased type names, and Stack.Contains compares with the default
            /// string equality, so the lower-casing is what makes the recursion test ignore case.
            /// </summary>
            private Stack<string> _recursionStack = new Stack<string>();
            /// <summary>
            /// Holds -1 for containers that are not user-defined types; the top entry selects which
            /// property cache is active.
            /// </summary>
            private Stack<int> _signatureIdStack = new Stack<int>();
            /// <summary>
            /// Inner dictionaries ignore case and map a member name to its property type, with null
            /// recorded for "not a property".
            /// </summary>
            private Dictionary<int, Dictionary<string, IType>> _signatureId2PropertyInfo = new Dictionary<int, Dictionary<string, IType>>();

            internal bool ContainsRecursion(string st)
            {
                return _recursionStack.Contains(st);
            }

            internal void PushRecursion(string st)
            {
                _recursionStack.Push(st);
            }

            internal void PopRecursion()
            {
                _recursionStack.Pop();
            }

            /// <summary>
            /// Looks up only the last path component in the active signature's cache: a stored null
            /// gives NoProperty, a stored type gives IsProperty, and a missing entry or no active
            /// signature gives Undefined with propertyType set to null.
            /// </summary>
            private AddVariableHelper.PropertyVariableInfo GetKnownPropertyInfo(string variable, out IType propertyType)
            {
                var nameKnownProperties = GetCurrentSignaturePropertyInfo();
                if (nameKnownProperties != null && nameKnownProperties.TryGetValue(VariableComponent(variable), out propertyType))
                {
                    if (propertyType == null)
                    {
                        return AddVariableHelper.PropertyVariableInfo.NoProperty;
                    }
                    else
                    {
                        return AddVariableHelper.PropertyVariableInfo.IsProperty;
                    }
                }
                propertyType = null;
                return AddVariableHelper.PropertyVariableInfo.Undefined;
            }

            /// <summary>
            /// Returns the text after the last dot, or the whole string when there is none
            /// (LastIndexOf gives -1, so Substring(0)); "a.b[2].c" gives "c", while "a.b[2]" gives
            /// "b[2]".
            /// </summary>
            private string VariableComponent(string variable)
            {
                return variable.Substring(variable.LastIndexOf('.') + 1);
            }

            /// <summary>
            /// Returns null when the stack is empty or its top is -1, so members reached outside a
            /// user-defined container are never cached; otherwise it creates the signature's
            /// dictionary on first use.
            /// </summary>
            private Dictionary<string, IType> GetCurrentSignaturePropertyInfo()
            {
                var sigId = _signatureIdStack.Count == 0 ? -1 : _signatureIdStack.Peek();
                if (sigId != -1)
                {
                    if (!_signatureId2PropertyInfo.TryGetValue(sigId, out var propertyInfo))
                    {
                        propertyInfo = new Dictionary<string, IType>(StringComparer.OrdinalIgnoreCase);
                        _signatureId2PropertyInfo.Add(sigId, propertyInfo);
                    }
                    return propertyInfo;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Does nothing when there is no active signature; otherwise it overwrites any earlier
            /// answer for the same member name.
            /// </summary>
            private void PutKnownProperty(string variable, IType propertyType)
            {
                var sigInfo = GetCurrentSignaturePropertyInfo();
                if (sigInfo != null)
                {
                    sigInfo[VariableComponent(variable)] = propertyType;
                }
            }

            /// <summary>
            /// Unwraps one reference level to its base, then pushes the signature id for a
            /// user-defined type or -1 for anything else; every push must be matched by
            /// PopUserdefType after the member walk returns.
            /// </summary>
            internal void PushUserdefType(IType type)
            {
                if (type is IReferenceType rt)
                {
                    type = rt.Base;
                }
                if (type is IUserdefType ut)
                {
                    _signatureIdStack.Push(ut.SignatureId);
                }
                else
                {
                    _signatureIdStack.Push(-1);
                }
            }

            internal void PopUserdefType()
            {
                _signatureIdStack.Pop();
            }

            /// <summary>
            /// Answers from the per-signature cache first. On a miss it queries the precompile
            /// context with an empty guid and counts the name as a property only when the first
            /// identifier info has a variable with the property attribute; that variable's type
            /// comes back as propType. The answer, or null, is then cached under the member name,
            /// so same-named members of the same signature reuse it.
            /// </summary>
            internal bool IsProperty(IPreCompileContext pcc, string sVariable, out IType propType)
            {
                var knownInfo = GetKnownPropertyInfo(sVariable, out propType);
                if (knownInfo == AddVariableHelper.PropertyVariableInfo.Undefined)
                {
                    var ii = pcc.GetIdentifierInfo(Guid.Empty, sVariable);
                    var isProperty = ii?.Length > 0
                        && ii[0].Variable != null
                        && ii[0].Variable.HasAttribute(CompileAttributes.ATTRIBUTE_PROPERTY);
                    propType = isProperty ? ii[0].Variable.Type : null;
                    PutKnownProperty(sVariable, propType);
                    return isProperty;
                }
                else
                {
                    return knownInfo == AddVariableHelper.PropertyVariableInfo.IsProperty;
                }
            }
        }

        /// <summary>
        /// May be null, in which case AddVariableWithoutIndex creates variables directly on the
        /// recipe object instead of through undo actions.
        /// </summary>
        private RecipeDefinitionEditor _editor = null;
        /// <summary>
        /// Set only by the node constructor; used for the first variable added in append mode and
        /// then cleared, so later variables are appended.
        /// </summary>
        private HorizontalRecipeDefinitionNode _nodeToUpdate = null;
        /// <summary>
        /// Second-step entries, which GetUpdateStructuredVariablesInformation returns after merging
        /// in first-step flags.
        /// </summary>
        private List<UpdateStructuredVariablesInformation> _updateInfos;
        /// <summary>
        /// First-step entries; FindAvailableChilds also collects its candidate children here.
        /// </summary>
        private List<UpdateStructuredVariablesInformation> _updateInfosFirstStep;
        /// <summary>
        /// Flag stamped on every update entry created next; set by callers before each walk and
        /// changed during the walk by ProcessUserdefType, WalkTypeArray and SetCurrentUpdateFlag.
        /// </summary>
        private UpdateStructuredVariablesFlag _currentUpdateFlag;
        /// <summary>
        /// The caller's dictionary, which this class changes: each name emitted in the second step
        /// or by FilterUpdateInfo is added to it, so a name is emitted at most once.
        /// </summary>
        private Dictionary<string, object> _dictNewVarNames;
        private Dictionary<string, object> _dictNewVarNamesFirstStep;
        /// <summary>
        /// Names of the recipe variables that already exist, case-insensitive; a leaf found here is
        /// marked None because it needs no update.
        /// </summary>
        private Dictionary<string, object> _dictVariableNames;
        /// <summary>
        /// Same set as _dictVariableNames, kept separately for the prefix scan in
        /// SetCurrentUpdateFlag.
        /// </summary>
        private Dictionary<string, object> _variableNames;
        /// <summary>
        /// Once set by GetUpdateStructuredVariablesInformation it stays set for this instance,
        /// routing leaves to update entries instead of AddVariable.
        /// </summary>
        private bool _bGetUpdateStructuredVariablesInformation = false;
        /// <summary>
        /// Switches leaf handling from the first-step to the second-step list and changes how
        /// arrays and members choose their flag.
        /// </summary>
        private bool _bUpdateStructuredVariablesSecondStep = false;
        /// <summary>
        /// Set only when the caller passes a structured-view selection; leaves then go through
        /// FilterUpdateInfo and the step flag is ignored.
        /// </summary>
        private bool _bUpdateInfosForStructuredVariables = false;
        private string[] _UpdateFilterSingleNodesSelected;

        /// <summary>
        /// When false, GetUpdateStructuredVariablesInformation starts no progress operation, so no
        /// status is shown and no abort can be requested.
        /// </summary>
        internal bool UseLengthyOperation { get; set; } = true;
        /// <summary>
        /// Passed to RecipeUtilities.GetHashedQualifiedTypenameFromVariable as its lookup table.
        /// </summary>
        private readonly Hashtable _htVariableTypes = new Hashtable();
        /// <summary>
        /// Member lists keyed by a variable name whose numeric index was emptied (for example
        /// "a[]"), so every element of the same array reuses one member lookup.
        /// </summary>
        private Hashtable _htIdentifierInfos = new Hashtable();
        /// <summary>
        /// This and the caches below memoize precompile lookups for the whole instance; name-keyed
        /// ones use the name from Utilities.CreateVariableNameArrayIndex0 when that call succeeds,
        /// otherwise the variable name as given.
        /// </summary>
        private readonly Dictionary<IRecipeVarTypeInfo, List<ArrayDimension>> _EvaluatedArrayDimensions;
        private readonly Dictionary<IRecipeVarTypeInfo, string> _EvaluatedQualifiedTypeNames;
        private readonly Dictionary<string, IType> _EvaluatedPropertyInfos;
        private readonly Dictionary<string, bool> _EvaluatedIsEnumTypes;
        private readonly Dictionary<string, bool> _EvaluatedIsProperty;
        private readonly Dictionary<IType, bool> _EvaluatedBaseTypes;
        private readonly Dictionary<string, IIdentifierInfo[]> _EvaluatedIdentifierInfos;
        private readonly Dictionary<string, IExpressionInfo> _EvaluatedExpressionInfos;
        /// <summary>
        /// Memo of the converted name per variable; an empty value is read as "not converted yet".
        /// </summary>
        private readonly Dictionary<string, string> _VariableNamesArrayIndex0;
        /// <summary>
        /// Per variable, whether some existing recipe variable name starts with it; filled on first
        /// use by SetCurrentUpdateFlag.
        /// </summary>
        private readonly Dictionary<string, bool> _VariableNameStartsWith;

        /// <summary>
        /// Selects the AddVariableUndoAction overload that carries the root variable name and the
        /// first-add flag.
        /// </summary>
        private bool _bStructuredView = false;
        /// <summary>
        /// Non-null only after FindAvailableChilds starts; holds existing children one level below
        /// the search name, and its presence puts leaves into filter mode.
        /// </summary>
        private Dictionary<string, object> _FilterPath = null;
        private string _SearchVariable;
        /// <summary>
        /// When false, a trailing index is cut off so every element of an array reduces to the
        /// array name itself.
        /// </summary>
        private bool _bSiblingsForArrayChild;
        private IProgressCallback _progressCallback = null;

        /// <summary>
        /// Keeps the insertion index at -1, so added variables are appended, and the first one may
        /// refresh the given node.
        /// </summary>
        internal AddVariableHelper(RecipeDefinitionEditor editor, HorizontalRecipeDefinitionNode optFirstVarNode)
            : this(editor)
        {
            _nodeToUpdate = optFirstVarNode;
        }

        /// <summary>
        /// Inserts added variables one after another, starting at iInsertionIndex.
        /// </summary>
        internal AddVariableHelper(RecipeDefinitionEditor editor, int iInsertionIndex)
            : this(editor)
        {
            _iInsertionIndex = iInsertionIndex;
        }


        /// <summary>
        /// True until the first structured-view add, which tells that undo action it is the first
        /// of the batch.
        /// </summary>
        private bool _bFirstAdding = true;
        /// <summary>
        /// Root variable name from AddRecipeVariables, passed on to structured-view undo actions.
        /// </summary>
        private string _sVariable = string.Empty;
        /// <summary>
        /// -1 means append mode in AddVariable; any other value is the next insertion position.
        /// </summary>
        private int _iInsertionIndex = -1;

        /// <summary>
        /// Allocates every cache, so both public constructors start with empty caches.
        /// </summary>
        private AddVariableHelper(RecipeDefinitionEditor editor)
        {
            _editor = editor;
            _EvaluatedArrayDimensions = new Dictionary<IRecipeVarTypeInfo, List<ArrayDimension>>();
            _EvaluatedQualifiedTypeNames = new Dictionary<IRecipeVarTypeInfo, string>();
            _EvaluatedPropertyInfos = new Dictionary<string, IType>();
            _EvaluatedIdentifierInfos = new Dictionary<string, IIdentifierInfo[]>();
            _EvaluatedExpressionInfos = new Dictionary<string, IExpressionInfo>();
            _EvaluatedIsEnumTypes = new Dictionary<string, bool>();
            _EvaluatedIsProperty = new Dictionary<string, bool>();
            _VariableNamesArrayIndex0 = new Dictionary<string, string>();
            _VariableNameStartsWith = new Dictionary<string, bool>();
            _EvaluatedBaseTypes = new Dictionary<IType, bool>();
        }


        /// <summary>
        /// Write-only; read in AddVariableWithoutIndex to choose the undo action form.
        /// </summary>
        internal bool StructuredView
        {
            set { _bStructuredView = value; }
        }

        /// <summary>
        /// Asks RecipeUtilities first and returns true without caching; otherwise memoizes per
        /// IType instance, where only a type whose text is "XWORD" counts as base data.
        /// </summary>
        private bool IsBaseDataType(IType type)
        {
            if (APEnvironment.RecipeUtilities.IsBaseDataType(type.Class))
            {
                return true;
            }
            if (_EvaluatedBaseTypes.ContainsKey(type))
            {
                return _EvaluatedBaseTypes[type];
            }
            var bBaseDataType = false;
            if (type.ToString().Equals("XWORD"))
            {
                bBaseDataType = true;
            }

            _EvaluatedBaseTypes.Add(type, bBaseDataType);

            return bBaseDataType;
        }

        /// <summary>
        /// Climbs the parent chain from the object's own stub until it reaches a stub whose object
        /// type implements IApplicationObject; returns Guid.Empty when a stub lookup yields null or
        /// the chain ends at an empty parent guid.
        /// </summary>
        private static Guid GetApplicationGuid(IObject obj)
        {
            System.Diagnostics.Debug.Assert(obj != null);
            Core.Objects.IMetaObjectStub metaObjectStubInterface =
                APEnvironment.ObjectMgr.GetMetaObjectStub(obj.MetaObject.ProjectHandle,
                obj.MetaObject.ObjectGuid);

            while (metaObjectStubInterface != null &&
                !typeof(ApplicationObject.IApplicationObject).IsAssignableFrom(metaObjectStubInterface.ObjectType))
            {
                if (metaObjectStubInterface.ParentObjectGuid != Guid.Empty)
                {
                    metaObjectStubInterface = APEnvironment.ObjectMgr.GetMetaObjectStub(metaObjectStubInterface.ProjectHandle,
                        metaObjectStubInterface.ParentObjectGuid);
                }
                else
                {
                    metaObjectStubInterface = null;
                }
            }

            return (null != metaObjectStubInterface) ? metaObjectStubInterface.ObjectGuid : Guid.Empty;
        }

        /// <summary>
        /// Same search as the IObject overload, but starting from a project handle and object guid.
        /// </summary>
        public static Guid GetApplicationGuid(int nProjectHandle, Guid guidObject)
        {
            return GetParentObjectOfType(nProjectHandle, guidObject, typeof(ApplicationObject.IApplicationObject));
        }

        /// <summary>
        /// Scans all objects of the project in the order GetAllObjects returns them and returns the
        /// first whose type matches; with a non-empty guidApp it also requires that object's direct
        /// parent to be guidApp, so deeper descendants do not match.
        /// </summary>
        internal static Guid FindFirstObjectOfType(int nProjectHandle, Type t, Guid guidApp)
        {
            System.Diagnostics.Debug.Assert(t != null);
            Guid[] rgObjects = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
            foreach (Guid gdObject in rgObjects)
            {
                Core.Objects.IMetaObjectStub metaObjectStubInterface =
                    APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, gdObject);
                if (t.IsAssignableFrom(metaObjectStubInterface.ObjectType))
                {
                    if (guidApp == Guid.Empty || 
                        metaObjectStubInterface.ParentObjectGuid == guidApp)
                    {
                        return gdObject;
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Starts with the object itself, so it returns gdObject when that already has the wanted
        /// type; otherwise it climbs parents and returns Guid.Empty once a stub has no parent.
        /// </summary>
        internal static Guid GetParentObjectOfType(int nProjectHandle, Guid gdObject, Type t)
        {
            Core.Objects.IMetaObjectStub metaObjectStubInterface =
                APEnvironment.ObjectMgr.GetMetaObjectStub(
                nProjectHandle,
                gdObject);

            while (!t.IsAssignableFrom(metaObjectStubInterface.ObjectType))
            {
                if (metaObjectStubInterface.ParentObjectGuid == Guid.Empty)
                {
                    return Guid.Empty;
                }

                metaObjectStubInterface =
                    APEnvironment.ObjectMgr.GetMetaObjectStub(
                    metaObjectStubInterface.ProjectHandle, // Key
                    metaObjectStubInterface.ParentObjectGuid); // Key
            }

            return metaObjectStubInterface.ObjectGuid;
        }

        /// <summary>
        /// Resolves the application, gets its precompile context and the expression type of
        /// sVariable in the owning object's scope, and expands that type into recipe variables; an
        /// untyped expression is added as a single variable with no type.
        /// </summary>
        public void AddRecipeVariables(IRecipeDefinitionObject obj, string sVariable, Guid guidOwningObject)
        {
            if (obj.MetaObject == null)
            {
                throw new InvalidOperationException("This object does not belong to a meta object.");
            }

            // Both checks throw InvalidOperationException, before anything is changed, when the
            // recipe object has no meta object or lies under no application.
            Guid gdApp = GetApplicationGuid(obj.MetaObject.ProjectHandle, obj.MetaObject.ObjectGuid);
            if (gdApp == Guid.Empty)
            {
                throw new InvalidOperationException("RecipeDefinition.ApplicationGuid, Application not found");
            }

            _sVariable = sVariable;

            IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(gdApp);
            IExpressionInfo ei = GetExpressionInfo(pcc, guidOwningObject, sVariable);
            var walkContext = new WalkTypeContextInfo();
            if (ei != null && ei.Type != null)
            {
                // The root type goes onto the recursion stack, so a member that has the root's own
                // type is not expanded again.
                walkContext.PushRecursion(ei.Type.ToString().ToLowerInvariant());
                WalkType(obj, pcc, ei.Type, sVariable, PropertyVariableInfo.Undefined, guidOwningObject, walkContext);
            }
            else
            {
                AddVariable(obj, sVariable,  null);
            }
            
            // Ends any progress operation still open on this instance; it does nothing when none
            // was started.
            this.FinishLengthyOperation();
        }

        /// <summary>
        /// Returns the direct children of sVariable that its type offers but the recipe does not
        /// hold yet. It first records existing children in _FilterPath, then walks the type in
        /// filter mode, where FilterVariableForAvailableChilds queues unseen children, and returns
        /// those queued with a flag other than None.
        /// </summary>
        public string[] FindAvailableChilds(IRecipeDefinitionObject obj, string sVariable, Guid guidOwningObject, bool bSiblingsForArrayChild)
        {
            if (obj.MetaObject == null)
            {
                throw new InvalidOperationException("This object does not belong to a meta object.");
            }

            Guid gdApp = GetApplicationGuid(obj.MetaObject.ProjectHandle, obj.MetaObject.ObjectGuid);
            if (gdApp == Guid.Empty)
            {
                throw new InvalidOperationException("RecipeDefinition.ApplicationGuid, Application not found");
            }
            this._FilterPath = new Dictionary<string, object>();
            this._SearchVariable = sVariable;
            this._bSiblingsForArrayChild = bSiblingsForArrayChild;

            List<string> lFiltered = new List<string>();

            IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(gdApp);
            IExpressionInfo ei = GetExpressionInfo(pcc, guidOwningObject, sVariable);
            var walkContext = new WalkTypeContextInfo();
            // Fresh first-step structures, so results from an earlier call on this instance do not
            // carry over.
            _dictNewVarNamesFirstStep = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            _updateInfosFirstStep = new List<UpdateStructuredVariablesInformation>();
            _dictVariableNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            // Skips the search name and the dot after it, so the next dot marks the end of the
            // direct child; for "a.b" the search starts at index 4.
            int iFilterStart = _SearchVariable.Length + 1;

            foreach (IRecipeVariable var in obj.Variables)
            {
                var sCompVar = var.VariableName;
                if (sCompVar.StartsWith(_SearchVariable))
                {
                    // Cuts the existing name down to one level below the search name: with search
                    // "a.b", "a.b.c.d" becomes "a.b.c", and "a.b.arr[2].x" becomes "a.b.arr[2]".
                    int iPoint = sCompVar.IndexOf('.', iFilterStart);
                    if (iPoint == -1)
                    {
                        // leaf
                        if (!_bSiblingsForArrayChild)
                        {
                            // Unless siblings of array elements are wanted, "a.b.arr[2]" reduces
                            // to "a.b.arr", so one element already present marks the whole array
                            // as existing.
                            if (sCompVar.EndsWith("]"))
                            {
                                sCompVar = sCompVar.Substring(0, sCompVar.LastIndexOf('['));
                            }
                        }
                    }
                    else
                    {
                        sCompVar = sCompVar.Substring(0, iPoint);
                        if (!_bSiblingsForArrayChild)
                        {
                            if (sCompVar.EndsWith("]"))
                            {
                                sCompVar = sCompVar.Substring(0, sCompVar.LastIndexOf('['));
                            }
                        }
                    }
                    // Duplicates are kept out because several existing variables can share one
                    // direct child.
                    if (!_FilterPath.ContainsKey(sCompVar))
                    {
                        _FilterPath.Add(sCompVar, null);
                    }
                }
            }
            // Nothing is walked for an untyped expression, so the result is then an empty array.
            if (ei != null && ei.Type != null)
            {
                walkContext.PushRecursion(ei.Type.ToString().ToLowerInvariant());
                WalkType(obj, pcc, ei.Type, sVariable, PropertyVariableInfo.Undefined, guidOwningObject, walkContext);
                this.FinishLengthyOperation();
            }
            // Only queued children with a flag other than None are returned.
            foreach (UpdateStructuredVariablesInformation uInfo in _updateInfosFirstStep)
            {
                if (uInfo.UpdateFlag != UpdateStructuredVariablesFlag.None)
                {
                    lFiltered.Add(uInfo.VariableName);
                }
            }
            // A new empty array is returned when nothing qualifies; null is never returned.
            if (lFiltered.Count > 0)
            {
                string[] sAvailableVariables = new string[lFiltered.Count];
                lFiltered.CopyTo(sAvailableVariables);
                return sAvailableVariables;
            }
            return new string[0];
        }

        /// <summary>
        /// Reports whether a recipe variable name still resolves in the precompile context. Answers
        /// are memoized in the caller's table, except the case with no identifier info at all,
        /// which returns false uncached. An array-typed name counts only when it appears among the
        /// element names generated from the evaluated dimensions.
        /// </summary>
        private bool VariableStillExisting(IRecipeDefinitionObject obj, IPreCompileContext pcc, string stVariableName, Hashtable htNotExistingTokens)
        {
            if (htNotExistingTokens.ContainsKey(stVariableName))
            {
                return (bool)htNotExistingTokens[stVariableName];
            }
            //Ticket#11012510000258 Endlose Berechnung in der Paramerterliste bei ARRAY[consts] OF STRING[3]
            var stVariableNameWithoutArrayIndex = stVariableName;
            // One trailing index is removed before the lookup, so "arr[3]" is resolved through
            // "arr".
            if (stVariableNameWithoutArrayIndex.EndsWith("]"))
            {
                stVariableNameWithoutArrayIndex = stVariableNameWithoutArrayIndex.Substring(0, stVariableNameWithoutArrayIndex.LastIndexOf('['));
            }

            IIdentifierInfo[] ii = pcc.GetIdentifierInfo(Guid.Empty, stVariableNameWithoutArrayIndex); //Ticket#20070103_02
            bool bVariableExists = false;
            if (ii.Length > 0)
            {
                if (ii[0].Type != null)
                {
                    if (ii[0].Type is IArrayType arrayType)
                    {
                        // The comparison below is an exact string match against the generated
                        // form, so the name must use the same "arr[1, 2]" spacing that
                        // FillArrayMembers writes.
                        List<ArrayDimension> arrayIndices = GetArrayIndices(obj, arrayType, stVariableName, obj.MetaObject.ObjectGuid);
                        // Test if variable still exists, only if the dimension are definitly known - Constants are known, enumtypes not
                        List<string> arrayIndicesStrings = new List<string>();
                        FillArrayMembers(arrayIndices, arrayIndicesStrings, stVariableNameWithoutArrayIndex); //Ticket#20070103_02
                        if (arrayIndicesStrings.Contains(stVariableName))
                        {
                            bVariableExists = true;
                        }
                    }
                    else
                    {
                        bVariableExists = true;
                    }
                }
                // Results, including false for a name whose identifier has no type, are stored so
                // later prefixes of other variables skip the lookup.
                htNotExistingTokens.Add(stVariableName, bVariableExists);
                return bVariableExists;
            }
            return false;
        }

        /// <summary>
        /// Writes one name per index combination with the last dimension changing fastest: for
        /// dimensions [1..2, 0..1] it writes a[1, 0], a[1, 1], a[2, 0], a[2, 1]. It starts from
        /// each dimension's CurrentPos and leaves the positions at their upper bounds when done.
        /// </summary>
        private void FillArrayMembers(List<ArrayDimension> arrayIndices, List<string> arrayIndicesStrings, string stVariableName)
        {
            // Nothing is written when there are no dimensions or the first dimension has no
            // elements; otherwise TestForEnd advances the positions after each name.
            for (bool bAllIndicesSet = arrayIndices.Count == 0 || arrayIndices[0].Elements <= 0; !bAllIndicesSet; bAllIndicesSet = TestForEnd(arrayIndices))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(stVariableName);
                sb.Append("[");
                for (int i = 0; i < arrayIndices.Count; i++)
                {
                    sb.AppendFormat("{0}", arrayIndices[i].CurrentPos);
                    if (i < arrayIndices.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }
                sb.Append("]");
                arrayIndicesStrings.Add(sb.ToString());
            }

        }

        /// <summary>
        /// Advances the positions like an odometer and returns true once no dimension can advance.
        /// It finds the rightmost dimension below its upper bound, increments it and resets every
        /// dimension to its right to its lower bound. From (1, 1) in [1..2, 0..1] that gives (2,
        /// 0).
        /// </summary>
        private static bool TestForEnd(List<ArrayDimension> arrayIndices)
        {
            bool bAllIndicesSet = true;
            for (int i = arrayIndices.Count - 1; i >= 0; i--)
            {
                if (arrayIndices[i].CurrentPos < arrayIndices[i].UpperBound)
                {
                    // Increment current index
                    arrayIndices[i].CurrentPos++;
                    // Set all following indices to lower bound
                    for (int j = arrayIndices.Count - 1; j > i; j--)
                    {
                        arrayIndices[j].CurrentPos = arrayIndices[j].LowerBound;
                    }
                    // Exit loop
                    bAllIndicesSet = false;
                    break;
                }
            }
            return bAllIndicesSet;
        }

        /// <summary>
        /// Builds the update entries for a recipe definition in two passes. The first walks the
        /// parent path of each recipe variable with the flag UpdateStructsFBs into the first-step
        /// list, and also collects still-resolving prefixes. The second walks each prefix with a
        /// flag chosen from its kind into the returned list. First-step flags are then copied onto
        /// same-named second-step entries.
        /// </summary>
        internal List<UpdateStructuredVariablesInformation> GetUpdateStructuredVariablesInformation(IRecipeDefinitionObject obj, Dictionary<string, object> dictVariableNames, string[] recipeVariablesStructuredView)
		{
			if (obj.MetaObject == null)
			{
				throw new InvalidOperationException("This object does not belong to a meta object.");
			}
			Guid gdApp = GetApplicationGuid(obj.MetaObject.ProjectHandle, obj.MetaObject.ObjectGuid);
			if (gdApp == Guid.Empty)
			{
				throw new InvalidOperationException("RecipeDefinition.ApplicationGuid, Application not found");
			}
			_updateInfos = new List<UpdateStructuredVariablesInformation>();
			_updateInfosFirstStep = new List<UpdateStructuredVariablesInformation>();
			_dictVariableNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			// The caller's dictionary is used as is and receives every name emitted in the second
			// step, which the merge below depends on.
			_dictNewVarNames = dictVariableNames;
			_dictNewVarNamesFirstStep = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			_bGetUpdateStructuredVariablesInformation = true;
			IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(gdApp);
			// With a selection, every leaf in both passes goes through FilterUpdateInfo into
			// _updateInfos, and the first-step list stays empty.
			if (recipeVariablesStructuredView != null)
			{
				_bUpdateInfosForStructuredVariables = true;
				_UpdateFilterSingleNodesSelected = recipeVariablesStructuredView;
			}
			_variableNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (IRecipeVariable var in obj.Variables)
			{
				if (!_dictVariableNames.ContainsKey(var.VariableName))
				{
					_dictVariableNames.Add(var.VariableName, null);
					_variableNames.Add(var.VariableName, null);
				}
			}
			var existingVars = new List<string>();
			// Counts processed variables only for the status display; leaves in this mode never
			// reach AddVariable, so it does not act as an insertion position here.
			_iInsertionIndex = 0;
			// Reuses an operation already open on the instance; a new one is abortable, and
			// WalkType stops descending once an abort is requested.
			if (_progressCallback == null && UseLengthyOperation)
			{
				_progressCallback = APEnvironment.Engine.StartLengthyOperation();
				_progressCallback.NextTask(
					Strings.BuildingUpdateStructuredVariablesInformation,
					obj.Variables.Count, "");
				_progressCallback.Abortable = true;
			}

			// Shared by every VariableStillExisting call in this pass, so each prefix is resolved
			// once.
			Hashtable htNotExistingTokens = new Hashtable();
			foreach (IRecipeVariable var in obj.Variables)
			{
				//only for the status dialog of progress process
				_iInsertionIndex++;
				_progressCallback?.TaskProgress(var.VariableName);

				// Empty parts are dropped, so "a..b" is handled as "a.b" and an empty name yields
				// no parts and is skipped.
				string[] sParts = var.VariableName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries); //Ticket#11014310000260 - remove false entries
				// For n the prefix holds the first n parts (one part when n is 0). For "a.b.c"
				// that means: n=2 walks "a.b" in the first step, n=1 adds "a" if it still
				// resolves, and n=0 finds "a" already listed. The full name itself is never walked
				// here.
				for (int n = sParts.Length - 1; n >= 0; n--)
				{
					string stVarName = sParts[0];
					for (int i = 1; i < n; i++)
					{
						stVarName = stVarName + "." + sParts[i];
					}
					if (n != sParts.Length - 1)
					{
						if (!existingVars.Contains(stVarName) &&
							VariableStillExisting(obj, pcc, stVarName, htNotExistingTokens))
						{
							existingVars.Add(stVarName);
						}
					}
					else
					{
						// With two parts the parent is the first part, which is listed directly
						// without a resolve check.
						if (stVarName == sParts[0])
						{
							if (!existingVars.Contains(stVarName))
							{
								existingVars.Add(stVarName);
							}
						}
						else // Only the whole variablename, not partially
						{
							IExpressionInfo ei = GetExpressionInfo(pcc, obj.MetaObject.ObjectGuid, stVarName);
							WalkTypeContextInfo walkContext = new WalkTypeContextInfo();
							// Members of a walked parent are first-step candidates for structure
							// updates unless the walk changes the flag.
							_currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateStructsFBs;
							if (ei != null && ei.Type != null)
							{
								walkContext.PushRecursion(ei.Type.ToString().ToLowerInvariant());
								WalkType(obj, pcc, ei.Type, stVarName, PropertyVariableInfo.Undefined, obj.MetaObject.ObjectGuid, walkContext);
							}
						}
					}
				}
			}

			//evaluate all the types of the identifiers
			this._bUpdateStructuredVariablesSecondStep = true;
			// Second pass: WalkType now routes leaves to the second-step list, which checks
			// against the caller's dictionary.
			foreach (string varname in existingVars)
			{
				ISignature[] signatures = pcc.FindSignature(varname);//Ticket#20070103_02
				IExpressionInfo ei = GetExpressionInfo(pcc, obj.MetaObject.ObjectGuid, varname);
				WalkTypeContextInfo walkContext = new WalkTypeContextInfo();
				if (ei != null && ei.Type != null)
				{
					// A name matching exactly one signature gets UpdatePRGs when that signature is
					// a program and UpdateGVLs otherwise; other names are classified by the class
					// of their expression type.
					if (signatures != null && signatures.Length == 1)//Ticket#20070103_02
					{
						if (signatures[0].POUType == Operator.Program)
						{
							_currentUpdateFlag = UpdateStructuredVariablesFlag.UpdatePRGs;
						}
						else
						{
							_currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateGVLs;
						}
					}
					else if (ei.Type.Class == TypeClass.Userdef)
					{
						_currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateStructsFBs;
					}
					else if (ei.Type.Class == TypeClass.Array)
					{
						_currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateArrays;
					}
					else
					{
						_currentUpdateFlag = UpdateStructuredVariablesFlag.None;
					}
					// Each prefix walk starts with a fresh context holding only its own type on
					// the recursion stack.
					walkContext.PushRecursion(ei.Type.ToString().ToLowerInvariant());
					WalkType(obj, pcc, ei.Type, varname, PropertyVariableInfo.Undefined, obj.MetaObject.ObjectGuid, walkContext);
				}
			}
			// Ends the progress operation started above, or any that was open before this call.
			this.FinishLengthyOperation();

			//check the updateflags from the first step
			Hashtable htUpdate = new Hashtable();
			// Keeps the first second-step entry per name, which is the one whose flag gets
			// replaced.
			foreach (UpdateStructuredVariablesInformation uInfo in _updateInfos)
			{
				if (!htUpdate.ContainsKey(uInfo.VariableName))
				{
					htUpdate.Add(uInfo.VariableName, uInfo);
				}
			}
			foreach (UpdateStructuredVariablesInformation uInfo in _updateInfosFirstStep)
			{
				// Because the caller's dictionary now also holds every name emitted in the second
				// step, the first-step flag wins for any name present in both lists.
				if (dictVariableNames.ContainsKey(uInfo.VariableName))
				{
					if (htUpdate.ContainsKey(uInfo.VariableName))
					{
						((UpdateStructuredVariablesInformation)htUpdate[uInfo.VariableName]).UpdateFlag = uInfo.UpdateFlag;
					}
				}
			}
			return _updateInfos;
		}

        /// <summary>
        /// Rejects members whose declaration carries any of the six listed flags, so field operator
        /// accessors, overloads, overrides, hidden members and properties are not walked; infos
        /// without a variable pass.
        /// </summary>
        private static bool IsValidType(IIdentifierInfo info)
        {
            IVariable vari = info.Variable;

            // Declaration flags check
            if (vari != null)
            {
                if (vari.GetFlag(VarFlag.FieldOperatorGet) ||
                    vari.GetFlag(VarFlag.FieldOperatorSet) ||
                    vari.GetFlag(VarFlag.Overload) ||
                    vari.GetFlag(VarFlag.Override) ||
                    vari.GetFlag(VarFlag.Hidden) ||
                    vari.GetFlag(VarFlag.Property))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Known states answer directly; only Undefined reaches the context's per-signature lookup.
        /// </summary>
        private bool IsPropertyHelp(IPreCompileContext pcc, string variable, PropertyVariableInfo propertyInfo, WalkTypeContextInfo walkContext)
        {
            switch (propertyInfo)
            {
                case PropertyVariableInfo.NoProperty: return false;
                case PropertyVariableInfo.IsProperty: return true;
                default:
                    IType propType;
                    return walkContext.IsProperty(pcc, variable, out propType);
            }
        }

		/// <summary>
		/// Dispatches on the kind of type. Elementary and enum types are tested first, then arrays,
		/// then subranges, and all other types are expanded as structured types. An abort requested
		/// through the progress operation makes every later call return at once, so the recursion
		/// unwinds without further output.
		/// </summary>
		private void WalkType(IRecipeDefinitionObject obj, IPreCompileContext pcc, IType type, string sVariable, PropertyVariableInfo propertyInfo, Guid guidOwningObject, WalkTypeContextInfo walkContext)
		{
			if (type == null)
			{
				// Avoids problems with constants or empty identifiers
				return;
			}

			if (_progressCallback != null && _progressCallback.Aborting)
			{
				return;
			}

			// IsBaseDataType short-circuits, so the qualified type name and the enum lookup are
			// computed only for types that are not base data.
			if (this.IsBaseDataType(type) || this.IsEnumType(guidOwningObject, pcc, this.GetQualifiedTypeName(type, sVariable, guidOwningObject)))
			{
				this.WalkTypeBaseDataOrEnum(obj, pcc, type, sVariable, propertyInfo, guidOwningObject, walkContext);
				return;
			}
			if (type is IArrayType)
			{
				this.WalkTypeArray(obj, pcc, type, sVariable, propertyInfo, guidOwningObject, walkContext);
				return;
			}
			if (type.Class == TypeClass.Subrange)
			{
				this.WalkTypeSubrange(obj, type, sVariable);
				return;
			}
			this.WalkTypeHandleOtherTypes(obj, pcc, type, sVariable, guidOwningObject, walkContext);
		}

        /// <summary>
        /// Expands a structured type unless the member is a property: a property whose type is
        /// user-defined is never expanded, and any other property is expanded only when a getter
        /// accessor exists.
        /// </summary>
        private void WalkTypeHandleOtherTypes(IRecipeDefinitionObject obj, IPreCompileContext pcc, IType type, string sVariable, Guid guidOwningObject, WalkTypeContextInfo walkContext)
        {
            IType propertyInfo = GetPropertyInfo(walkContext, pcc, sVariable);

            if (propertyInfo is IUserdefType)
            {
                return;
            }
            //Ticket#10100810000078  Schlüsselansicht im Layout Bearbeiten der Rezeptverwaltung funktioniert nicht immer
            if (propertyInfo != null && !PropertyContainsAccessor(pcc, sVariable, true))
            {
                return;
            }
            ProcessUserdefType(obj, pcc, type, sVariable, guidOwningObject, walkContext);
        }

        /// <summary>
        /// Returns the member's property type or null, cached per converted or raw name; null is
        /// cached too, so a non-property is looked up once.
        /// </summary>
        private IType GetPropertyInfo(WalkTypeContextInfo walkContext, IPreCompileContext pcc, string sVariable)
        {
            IType propertyInfo = null;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            // A memoized converted name is used when present; otherwise
            // CreateVariableNameArrayIndex0 decides whether the converted name or the raw name
            // becomes the cache key. The same keying is repeated in the other cached lookups
            // below.
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                if (!_VariableNamesArrayIndex0.ContainsKey(sVariable))
                {
                    _VariableNamesArrayIndex0.Add(sVariable, sVariableNameArrayIndex0);
                }
                if (_EvaluatedPropertyInfos.ContainsKey(sVariableNameArrayIndex0))
                {
                    return _EvaluatedPropertyInfos[sVariableNameArrayIndex0];
                }

                if (walkContext.IsProperty(pcc, sVariable, out propertyInfo))
                {
                    _EvaluatedPropertyInfos.Add(sVariableNameArrayIndex0, propertyInfo);
                }
                else
                {
                    _EvaluatedPropertyInfos.Add(sVariableNameArrayIndex0, null);
                }
            }
            else
            {
                if (_EvaluatedPropertyInfos.ContainsKey(sVariable))
                {
                    return _EvaluatedPropertyInfos[sVariable];
                }

                if (walkContext.IsProperty(pcc, sVariable, out propertyInfo))
                {
                    _EvaluatedPropertyInfos.Add(sVariable, propertyInfo);
                }
                else
                {
                    _EvaluatedPropertyInfos.Add(sVariable, null);
                }
            }
            return propertyInfo;
        }

        /// <summary>
        /// An empty result means no converted name is stored yet, so the caller tries the
        /// conversion again.
        /// </summary>
        private string GetCachedsVariableNameArrayIndex0OrEmpty(string sVariable)
        {
            string sVariableNameArrayIndex0 = string.Empty;
            if (_VariableNamesArrayIndex0.ContainsKey(sVariable))
            {
                sVariableNameArrayIndex0 = _VariableNamesArrayIndex0[sVariable];
            }
            return sVariableNameArrayIndex0;
        }

        /// <summary>
        /// Ends the walk at a leaf. In filter mode the leaf only feeds the child list, without the
        /// property test; otherwise a property lacking either accessor is left out, and any other
        /// leaf is added with its qualified type name or recorded as an update entry.
        /// </summary>
        private void WalkTypeBaseDataOrEnum(IRecipeDefinitionObject obj, IPreCompileContext pcc, IType type, string sVariable, PropertyVariableInfo propertyInfo, Guid guidOwningObject, WalkTypeContextInfo walkContext)
        {
            if (this._FilterPath != null)
            {
                this.FilterVariableForAvailableChilds(sVariable);
                return;
            }
            // Suppress special property members which are not accessible users
            if (!IsProperty(pcc, walkContext, propertyInfo, sVariable))
            {
                if (!this._bGetUpdateStructuredVariablesInformation)
                {
                    string stType = APEnvironment.RecipeUtilities.GetHashedQualifiedTypenameFromVariable(sVariable, _htVariableTypes, type, guidOwningObject, true);
                    AddVariable(obj, sVariable, stType);
                }
                else
                {
                    this.WalkTypeUpdateStructuredVariablesInformation(sVariable);
                }
            }
        }

        /// <summary>
        /// The structured-view selection takes precedence over the step flag; bounds default to
        /// empty strings for leaves that are not subranges.
        /// </summary>
        private void WalkTypeUpdateStructuredVariablesInformation(string sVariable, string stLower = "", string stUpper = "")
        {
            if (this._bUpdateInfosForStructuredVariables)
            {
                this.FilterUpdateInfo(sVariable);
                return;
            }
            if (!this._bUpdateStructuredVariablesSecondStep)
            {
                this.WalkTypeUpdateStructuredVariablesInformationFirstStep(sVariable, stLower, stUpper);
            }
            else
            {
                this.WalkTypeUpdateStructuredVariablesInformationSecondStep(sVariable, stLower, stUpper);
            }
        }

        /// <summary>
        /// Emits each name once per caller dictionary; an existing recipe variable gets None
        /// because it needs no update, and a new one gets the current flag.
        /// </summary>
        private void WalkTypeUpdateStructuredVariablesInformationSecondStep(string sVariable, string stLower, string stUpper)
        {
            if (!this._dictNewVarNames.ContainsKey(sVariable))
            {
                this._dictNewVarNames.Add(sVariable, null);
                if (this._dictVariableNames.ContainsKey(sVariable))
                {
                    this._updateInfos.Add(new UpdateStructuredVariablesInformation(sVariable, UpdateStructuredVariablesFlag.None, stLower, stUpper));
                }
                else
                {
                    this._updateInfos.Add(new UpdateStructuredVariablesInformation(sVariable, this._currentUpdateFlag, stLower, stUpper));
                }
            }
        }

        /// <summary>
        /// Same rule as the second step, but with the first-step list and its own dictionary.
        /// </summary>
        private void WalkTypeUpdateStructuredVariablesInformationFirstStep(string sVariable, string stLower, string stUpper)
        {
            if (!this._dictNewVarNamesFirstStep.ContainsKey(sVariable))
            {
                this._dictNewVarNamesFirstStep.Add(sVariable, null);
                if (this._dictVariableNames.ContainsKey(sVariable))
                {
                    this._updateInfosFirstStep.Add(new UpdateStructuredVariablesInformation(sVariable, UpdateStructuredVariablesFlag.None, stLower, stUpper));
                }
                else
                {
                    this._updateInfosFirstStep.Add(new UpdateStructuredVariablesInformation(sVariable, this._currentUpdateFlag, stLower, stUpper));
                }
            }
        }

        /// <summary>
        /// Sets the flag for the array's elements and restores the saved flag afterwards, so
        /// members walked after this array keep the flag of their container. In the first step the
        /// flag is always UpdateArrays; in the second step SetCurrentUpdateFlag changes it only
        /// when the recipe already holds something under the array name.
        /// </summary>
        private void WalkTypeArray(IRecipeDefinitionObject obj, IPreCompileContext pcc, IType type, string sVariable, PropertyVariableInfo propertyInfo, Guid guidOwningObject, WalkTypeContextInfo walkContext)
        {
            UpdateStructuredVariablesFlag usvfCurrentUpdateFlagBackup = this._currentUpdateFlag; //Ticket:#16534
            if (!this._bUpdateStructuredVariablesSecondStep)
            {
                this._currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateArrays;
            }
            else
            {
                SetCurrentUpdateFlag(sVariable);
            }
            // Suppress special property members which are not accessible users
            if (!IsProperty(pcc, walkContext, propertyInfo, sVariable))
            {
                ProcessArrayType(obj, pcc, (IArrayType)type, sVariable, guidOwningObject, walkContext);
            }
            this._currentUpdateFlag = usvfCurrentUpdateFlagBackup;
        }

        /// <summary>
        /// Sets UpdateArrays when any existing recipe variable name starts with sVariable, and
        /// otherwise leaves the flag unchanged; for "p.arr" an existing "p.arr[2]" matches. The
        /// scan over existing names runs once per variable and its result is memoized.
        /// </summary>
        private void SetCurrentUpdateFlag(string sVariable)
        {
            //Ticket:#16534
            if (!this._VariableNameStartsWith.ContainsKey(sVariable))
            {
                this._VariableNameStartsWith.Add(sVariable, false);
                foreach (string key in _variableNames.Keys)
                {
                    if (key.StartsWith(sVariable))
                    {
                        this._currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateArrays;
                        this._VariableNameStartsWith[sVariable] = true;
                        break;
                    }
                }
            }
            else if (this._VariableNameStartsWith[sVariable])
            {
                this._currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateArrays;
            }
        }

        /// <summary>
        /// Ends the walk at a subrange leaf carrying its border values as bounds. The type written
        /// is the base type's text, not a qualified name. A subrange type that is not
        /// ISubrangeType2 produces nothing.
        /// </summary>
        private void WalkTypeSubrange(IRecipeDefinitionObject obj, IType type, string sVariable)
        {
            ISubrangeType2 subrangeType = type as ISubrangeType2;
            if (subrangeType != null)
            {
                string stLower = Utilities.GetSubRangeBorderValue(subrangeType.LowerBorder);
                string stUpper = Utilities.GetSubRangeBorderValue(subrangeType.UpperBorder);
                string baseType = subrangeType.BaseType.ToString();
                // The bounds are computed before this test, but filter mode uses only the name.
                if (this._FilterPath != null)
                {
                    this.FilterVariableForAvailableChilds(sVariable);
                    return;
                }
                if (!this._bGetUpdateStructuredVariablesInformation)
                {
                    AddVariable(obj, sVariable, baseType, stLower, stUpper);
                }
                else
                {
                    this.WalkTypeUpdateStructuredVariablesInformation(sVariable, stLower, stUpper);
                }
            }
        }

        /// <summary>
        /// Checks for a generated accessor by name: for "fb.Speed" it looks up "fb.__getSpeed" or
        /// "fb.__setSpeed" and requires a typed result. The name must contain a dot; without one
        /// Substring(0, -1) throws ArgumentOutOfRangeException.
        /// </summary>
        private bool PropertyContainsAccessor(IPreCompileContext pcc, string propertyVar, bool getter)
        {
            // better to use code model instead of this client implementation.
            // this implementation can also return unexpected names as getter/setter if there are unexpected names
            int lastDot = propertyVar.LastIndexOf('.');
            var stem = propertyVar.Substring(0, lastDot);
            var propName = propertyVar.Substring(lastDot + 1);
            var accessorName = getter ? "__get" : "__set";
            var accessorInfos = pcc.GetIdentifierInfo(Guid.Empty, $"{stem}.{accessorName}{propName}");
            return (accessorInfos?.Length > 0 && accessorInfos[0].Type != null);
        }

        /// <summary>
        /// Walks each typed member of a structured variable as "sVariable.member". The member list
        /// comes from the index-stripped cache for a numerically indexed name, otherwise from
        /// FindSubelements. Each member walk pushes the resolved member type and the container's
        /// signature, then pops both, so the stacks match again after every member.
        /// </summary>
        private void ProcessUserdefType(IRecipeDefinitionObject obj, IPreCompileContext pcc, IType type, string sVariable, Guid guidOwningObject, WalkTypeContextInfo walkContext)
        {
            string stVariableWithoutIndex = string.Empty;
            IIdentifierInfo[] identifierInfos = GetIdentifierInfoWithoutIndex(sVariable, ref stVariableWithoutIndex);
            if (identifierInfos == null)
            {
                bool bIsFilteredByAttributes = false;
                identifierInfos = pcc.FindSubelements(Guid.Empty, sVariable, FindSubelementsFlags.Variables | FindSubelementsFlags.MethodsFunctions, out bIsFilteredByAttributes);
            }

            if (identifierInfos != null && identifierInfos.Length > 0)
            {
                // Stored only when the name had a numeric index, so every later element of the
                // same array skips FindSubelements.
                if (!string.IsNullOrEmpty(stVariableWithoutIndex) && !_htIdentifierInfos.ContainsKey(stVariableWithoutIndex))
                {
                    _htIdentifierInfos.Add(stVariableWithoutIndex, identifierInfos);
                }
                foreach (IIdentifierInfo ii in identifierInfos)
                {
                    if (ii.Type != null)
                    {
                        string stVar = sVariable + "." + ii.Name;
                        // In the first step every member walk restarts from UpdateStructsFBs, even
                        // after an array member changed it.
                        if (!this._bUpdateStructuredVariablesSecondStep)
                        {
                            this._currentUpdateFlag = UpdateStructuredVariablesFlag.UpdateStructsFBs;
                        }
                        // Check recursion stack for already visited userdefs and inhibit recursive calls, e.g., inheritance from itself!
                        if (!walkContext.ContainsRecursion(ii.Type.ToString().ToLowerInvariant()) && IsValidType(ii))
                        {
                            IType finalType = ii.Type;
                            IType aliasType = CheckForAliasType(pcc, ii.Type, guidOwningObject, sVariable);
                            if (aliasType != null)
                            {
                                finalType = aliasType;
                            }

                            walkContext.PushRecursion(finalType.ToString().ToLowerInvariant());
                            // The container type, not the member's, becomes the active signature,
                            // so IsProperty caches the member's answer under the container.
                            walkContext.PushUserdefType(type);
                            WalkType(obj, pcc, finalType, stVar, PropertyVariableInfo.Undefined, guidOwningObject, walkContext);
                            walkContext.PopUserdefType();
                            walkContext.PopRecursion();
                        }
                    }
                }
            }
            else
            {
                // try to resolve alias types
                IType aliasType = CheckForAliasType(pcc, type, guidOwningObject, sVariable);
                // The alias walk keeps the same variable name, so an alias of an array or of an
                // elementary type is expanded as that type.
                if (aliasType != null)
                {
                    WalkType(obj, pcc, aliasType, sVariable, PropertyVariableInfo.Undefined, guidOwningObject, walkContext);
                }
            }
        }

        /// <summary>
        /// Cuts a walked path down to one level below the search name, with the same rule as
        /// FindAvailableChilds, so it compares with _FilterPath. Each cut name is considered once,
        /// and it is queued with the current flag only when the recipe does not already hold it.
        /// </summary>
        private void FilterVariableForAvailableChilds(string sVariable)
        {
            string stFiltered = sVariable;
            int iFilterStart = _SearchVariable.Length + 1;

            int iPoint = stFiltered.IndexOf('.', iFilterStart);
            if (iPoint == -1)
            {
                // leaf
                if (!_bSiblingsForArrayChild)
                {
                    if (stFiltered.EndsWith("]"))
                    {
                        stFiltered = stFiltered.Substring(0, stFiltered.LastIndexOf('['));
                    }
                }
            }
            else
            {
                stFiltered = stFiltered.Substring(0, iPoint);
                if (!_bSiblingsForArrayChild)
                {
                    if (stFiltered.EndsWith("]"))
                    {
                        stFiltered = stFiltered.Substring(0, stFiltered.LastIndexOf('['));
                    }
                }
            }

            if (!_dictNewVarNamesFirstStep.ContainsKey(stFiltered))
            {
                _dictNewVarNamesFirstStep.Add(stFiltered, null);
                if (!_FilterPath.ContainsKey(stFiltered))
                {
                    _updateInfosFirstStep.Add(new UpdateStructuredVariablesInformation(stFiltered,
                        _currentUpdateFlag, "", ""));
                }
            }
        }

        /// <summary>
        /// Emits a leaf only when it starts with one of the selected prefixes, is not an existing
        /// recipe variable and was not emitted before; subrange bounds given to the router are not
        /// carried into these entries.
        /// </summary>
        private void FilterUpdateInfo(string sVariable)
        {
            bool bSelected = false;
            foreach (string stFilter in _UpdateFilterSingleNodesSelected)
            {
                if (sVariable.StartsWith(stFilter))
                {
                    bSelected = true;
                    break;
                }
            }
            if (bSelected)
            {
                if (!_dictNewVarNames.ContainsKey(sVariable))
                {
                    this._dictNewVarNames.Add(sVariable, null);
                    if (!_dictVariableNames.ContainsKey(sVariable))
                    {
                        this._updateInfos.Add(new UpdateStructuredVariablesInformation(sVariable, this._currentUpdateFlag, "", ""));
                    }
                }
            }
        }

        /// <summary>
        /// Fixed list of elementary type classes; CheckForAliasType uses it to skip alias lookups
        /// for them.
        /// </summary>
        private bool IsBaseType(IType type)
        {
            System.Diagnostics.Debug.Assert(type != null, "type != null");
            switch (type.Class)
            {
                case TypeClass.Bool:
                case TypeClass.Bit:
                case TypeClass.Byte:
                case TypeClass.Word:
                case TypeClass.DWord:
                case TypeClass.LWord:
                case TypeClass.SInt:
                case TypeClass.Int:
                case TypeClass.DInt:
                case TypeClass.LInt:
                case TypeClass.USInt:
                case TypeClass.UInt:
                case TypeClass.UDInt:
                case TypeClass.ULInt:
                case TypeClass.Real:
                case TypeClass.LReal:
                case TypeClass.String:
                case TypeClass.WString:
                case TypeClass.Time:
                case TypeClass.Date:
                case TypeClass.DateAndTime:
                case TypeClass.TimeOfDay:
                case TypeClass.LTime:
                case TypeClass.LDate:
                case TypeClass.LDateAndTime:
                case TypeClass.LTimeOfDay:
                case TypeClass.Char:
                case TypeClass.WChar:
                case TypeClass.LChar:
                case TypeClass.LWChar:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the type an alias stands for, or null when the type is not treated as an alias.
        /// It needs exactly one identifier for the qualified type name, a type-declaration
        /// signature, and a first declared element whose type text differs from the type without
        /// regard to case. Elementary types and arrays of them return null at once.
        /// </summary>
        private IType CheckForAliasType(IPreCompileContext pcc, IType type, Guid owningGuid, string stVarName)
        {
            System.Diagnostics.Debug.Assert(pcc != null, "pcc != null");
            System.Diagnostics.Debug.Assert(type != null, "type != null");
            if (IsBaseType(type))
            {
                return null;
            }
            if (type.Class == TypeClass.Array)
            {
                IArrayType t = type as IArrayType;
                if (IsBaseType(t.Base))
                {
                    return null;
                }
            }
            // Cached per variable name rather than per type, so the first type looked up under a
            // name decides the answer for that name.
            IIdentifierInfo[] ii = GetIdentifierInfos(pcc, type, owningGuid, stVarName);
            if (ii == null || ii.Length != 1)
            {
                return null;
            }

            if (ii[0].Signature == null || !ii[0].Signature.GetFlag(SignatureFlag.TypeDecl))
            {
                return null;
            }
            // Evaluate - really an alias?
            if (ii[0].Signature.All[0].Type != null && ii[0].Signature.All[0].Type.ToString().Equals(type.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // type == alias type
                return null;
            }
            else
            {
                return ii[0].Signature.All[0].Type;
            }
        }

        /// <summary>
        /// Can be called any number of times: it finishes the open operation once and clears the
        /// field, so a later call can start a new one.
        /// </summary>
        private void FinishLengthyOperation()
        {
            if (this._progressCallback != null)
            {
                this._progressCallback.Finish();
                this._progressCallback = null;
            }
        }

        /// <summary>
        /// Generates every element name first, then walks each with the element type,
        /// alias-resolved once. Elements are marked NoProperty, so they skip property lookups. If
        /// the element type is already on the current path, no element is walked and nothing is
        /// added for the array.
        /// </summary>
        private void ProcessArrayType(IRecipeDefinitionObject obj, IPreCompileContext pcc, IArrayType arrayType, string sVariable, Guid guidOwningObject, WalkTypeContextInfo walkContext)
        {
            System.Diagnostics.Debug.Assert(arrayType != null);

            try
            {
                List<ArrayDimension> arrayIndices = GetArrayIndices(obj, arrayType, sVariable, guidOwningObject);
                IType baseType = arrayType.Base;
                List<string> arrayIndicesStrings = new List<string>();
                // All element names are produced before any recursion, so a nested walk that
                // fetches and resets the same cached dimension list cannot disturb this
                // enumeration.
                FillArrayMembers(arrayIndices, arrayIndicesStrings, sVariable);
                if (walkContext.ContainsRecursion(baseType.ToString().ToLowerInvariant()))
                {
                    return;
                }

                walkContext.PushRecursion(baseType.ToString().ToLowerInvariant());
                IType lastType = baseType;
                IType aliasType = CheckForAliasType(pcc, baseType, guidOwningObject, sVariable);
                if (aliasType != null)
                {
                    lastType = aliasType;
                }
                foreach (string stArrayElement in arrayIndicesStrings)
                {
                    WalkType(obj, pcc, lastType, stArrayElement, PropertyVariableInfo.NoProperty, guidOwningObject, walkContext);
                }
                walkContext.PopRecursion();
            }
            catch (LanguageModelUtilities.LanguageModelUtilitiesException)
            {
                // When dimension work throws LanguageModelUtilitiesException, the array is added
                // as one untyped variable in adding and filter modes, and left out in update mode.
                if (!this._bGetUpdateStructuredVariablesInformation)
                {
                    AddVariable(obj, sVariable,  null);
                }
            }
        }

        /// <summary>
        /// Dimension lists are cached per RecipeVarTypeInfo of array type and converted or raw
        /// name; a cached list has its positions reset to the lower bounds because FillArrayMembers
        /// moves them.
        /// </summary>
        private List<ArrayDimension> GetArrayIndices(IRecipeDefinitionObject obj, IArrayType arrayType, string sVariable, Guid guidOwningObject)
        {
            List<ArrayDimension> arrayIndices = null;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                if (!_VariableNamesArrayIndex0.ContainsKey(sVariable))
                {
                    _VariableNamesArrayIndex0.Add(sVariable, sVariableNameArrayIndex0);
                }
                RecipeVarTypeInfo t = new RecipeVarTypeInfo(arrayType, sVariableNameArrayIndex0);
                if (_EvaluatedArrayDimensions.ContainsKey(t))
                {
                    arrayIndices = _EvaluatedArrayDimensions[t];
                    foreach (ArrayDimension ad in arrayIndices)
                    {
                        ad.CurrentPos = ad.LowerBound;
                    }
                    return arrayIndices;
                }
                // Only a freshly evaluated list is added here, so the key is never present twice.
                arrayIndices = EvaluateArrayDimensions(obj, guidOwningObject, arrayType.Dimensions, sVariable);
                _EvaluatedArrayDimensions.Add(t, arrayIndices);
            }
            else
            {
                //Ticket#10091010000003: Wenn im Layout-Bearbeiten  für alle 3 Rezepte den wert für  Typ -> Liste aktivieren wird, 
                //kommt der Fehler - Seitenende ohne Rückkehr. Wenn ich für Rezept 1 das Häkchen entferne, kommt der Fehler nicht
                RecipeVarTypeInfo t = new RecipeVarTypeInfo(arrayType, sVariable);
                if (_EvaluatedArrayDimensions.ContainsKey(t))
                {
                    arrayIndices = _EvaluatedArrayDimensions[t];
                    foreach (ArrayDimension ad in arrayIndices)
                    {
                        ad.CurrentPos = ad.LowerBound;
                    }
                    return arrayIndices;
                }
                arrayIndices = EvaluateArrayDimensions(obj, guidOwningObject, arrayType.Dimensions, sVariable);
                _EvaluatedArrayDimensions.Add(t, arrayIndices);
            }
            return arrayIndices;
        }

        /// <summary>
        /// Caches the qualified type name per type and name; the converted name is only the key,
        /// and CreateQualifiedTypename still receives the original variable name.
        /// </summary>
        private string GetQualifiedTypeName(IType type, string sVariable, Guid guidOwningObject)
        {
            string stResult = string.Empty;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                RecipeVarTypeInfo t = new RecipeVarTypeInfo(type, sVariableNameArrayIndex0);
                if (_EvaluatedQualifiedTypeNames.ContainsKey(t))
                {
                    return _EvaluatedQualifiedTypeNames[t];
                }
                stResult = Utilities.CreateQualifiedTypename(type, guidOwningObject, sVariable);
                _EvaluatedQualifiedTypeNames.Add(t, stResult);
            }
            else
            {
                RecipeVarTypeInfo t = new RecipeVarTypeInfo(type, sVariable);
                if (_EvaluatedQualifiedTypeNames.ContainsKey(t))
                {
                    return _EvaluatedQualifiedTypeNames[t];
                }
                stResult = Utilities.CreateQualifiedTypename(type, guidOwningObject, sVariable);
                _EvaluatedQualifiedTypeNames.Add(t, stResult);
            }
            return stResult;
        }

        /// <summary>
        /// Resolves the type's qualified name in a new precompile scope with an empty guid; null
        /// results are cached as well, so a failed lookup is not repeated.
        /// </summary>
        private IIdentifierInfo[] GetIdentifierInfos(IPreCompileContext pcc, IType type, Guid owningGuid, string sVariable)
        {
            IIdentifierInfo[] iis = null;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                if (!_VariableNamesArrayIndex0.ContainsKey(sVariable))
                {
                    _VariableNamesArrayIndex0.Add(sVariable, sVariableNameArrayIndex0);
                }
                if (_EvaluatedIdentifierInfos.ContainsKey(sVariableNameArrayIndex0))
                {
                    return _EvaluatedIdentifierInfos[sVariableNameArrayIndex0];
                }
                //Ticket#12981310000042
                IPrecompileScope5 precompileScope = pcc.CreatePrecompileScope(Guid.Empty) as IPrecompileScope5;
                string stQualifiedTypename = GetQualifiedTypeName(type, sVariable, owningGuid);
                iis = precompileScope.GetIdentifierInfo(stQualifiedTypename);
                _EvaluatedIdentifierInfos.Add(sVariableNameArrayIndex0, iis);
            }
            else
            {
                if (_EvaluatedIdentifierInfos.ContainsKey(sVariable))
                {
                    return _EvaluatedIdentifierInfos[sVariable];
                }
                //Ticket#12981310000042
                IPrecompileScope5 precompileScope = pcc.CreatePrecompileScope(Guid.Empty) as IPrecompileScope5;
                string stQualifiedTypename = GetQualifiedTypeName(type, sVariable, owningGuid);
                iis = precompileScope.GetIdentifierInfo(stQualifiedTypename);
                _EvaluatedIdentifierInfos.Add(sVariable, iis);
            }
            return iis;
        }

        /// <summary>
        /// Cached per converted or raw name only; guidSignature is not part of the key, so the
        /// first lookup of a name on this instance decides it for every scope.
        /// </summary>
        private IExpressionInfo GetExpressionInfo(IPreCompileContext pcc, Guid guidSignature, string sVariable)
        {
            IExpressionInfo expressionInfo = null;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                if (!_VariableNamesArrayIndex0.ContainsKey(sVariable))
                {
                    _VariableNamesArrayIndex0.Add(sVariable, sVariableNameArrayIndex0);
                }
                if (_EvaluatedExpressionInfos.ContainsKey(sVariableNameArrayIndex0))
                {
                    return _EvaluatedExpressionInfos[sVariableNameArrayIndex0];
                }
                expressionInfo = pcc.GetExpressionInfo(guidSignature, sVariable);
                _EvaluatedExpressionInfos.Add(sVariableNameArrayIndex0, expressionInfo);
            }
            else
            {
                if (_EvaluatedExpressionInfos.ContainsKey(sVariable))
                {
                    return _EvaluatedExpressionInfos[sVariable];
                }
                expressionInfo = pcc.GetExpressionInfo(guidSignature, sVariable);
                _EvaluatedExpressionInfos.Add(sVariable, expressionInfo);
            }
            return expressionInfo;
        }

        /// <summary>
        /// True only for a property that lacks a getter or a setter; a property with both accessors
        /// is walked and added like an ordinary member. The answer is cached per converted or raw
        /// name.
        /// </summary>
        private bool IsProperty(IPreCompileContext pcc, WalkTypeContextInfo walkContext, PropertyVariableInfo propertyInfo, string sVariable)
        {
            bool bIsProperty = false;
            string sVariableNameArrayIndex0 = GetCachedsVariableNameArrayIndex0OrEmpty(sVariable);
            if (!string.IsNullOrEmpty(sVariableNameArrayIndex0) || Utilities.CreateVariableNameArrayIndex0(sVariable, out sVariableNameArrayIndex0))
            {
                if (!_VariableNamesArrayIndex0.ContainsKey(sVariable))
                {
                    _VariableNamesArrayIndex0.Add(sVariable, sVariableNameArrayIndex0);
                }
                if (_EvaluatedIsProperty.ContainsKey(sVariableNameArrayIndex0))
                {
                    return _EvaluatedIsProperty[sVariableNameArrayIndex0];
                }
                // The accessor checks run only after IsPropertyHelp is true, so names that are not
                // properties never reach the dotted-name requirement of PropertyContainsAccessor.
                bIsProperty = IsPropertyHelp(pcc, sVariable, propertyInfo, walkContext)
                    && !(PropertyContainsAccessor(pcc, sVariable, true) && PropertyContainsAccessor(pcc, sVariable, false));
                _EvaluatedIsProperty.Add(sVariableNameArrayIndex0, bIsProperty);
            }
            else
            {
                if (_EvaluatedIsProperty.ContainsKey(sVariable))
                {
                    return _EvaluatedIsProperty[sVariable];
                }
                bIsProperty = IsPropertyHelp(pcc, sVariable, propertyInfo, walkContext)
                    && !(PropertyContainsAccessor(pcc, sVariable, true) && PropertyContainsAccessor(pcc, sVariable, false));
                _EvaluatedIsProperty.Add(sVariable, bIsProperty);
            }
            return bIsProperty;
        }

        /// <summary>
        /// Cached per qualified type name only; the owning object guid is passed on the first
        /// lookup and not used as part of the key.
        /// </summary>
        private bool IsEnumType(Guid guidOwningObject, IPreCompileContext pcc, string stType)
        {
            bool bIsEnumType = false;
            if (_EvaluatedIsEnumTypes.ContainsKey(stType))
            {
                return _EvaluatedIsEnumTypes[stType];
            }
            IType iType;
            bIsEnumType = Utilities.IsEnumDataType(guidOwningObject, pcc, stType, out iType);
            _EvaluatedIsEnumTypes.Add(stType, bIsEnumType);
            return bIsEnumType;
        }

        /// <summary>
        /// Empties the first bracket when its content parses as a long: "arr[12].x" gives "arr[].x"
        /// and returns true. "arr[i]" and "arr[1, 2]" return false, as does a bracket at position 0
        /// or a ']' that comes before the '['.
        /// </summary>
        private bool GetModifiedVariable(string sVariable, ref string sVariableModified)
        {
            int iOpen = sVariable.IndexOf('[');
            int iClose = sVariable.IndexOf(']');
            if (iOpen > 0 && iClose > 0 && iClose > iOpen)
            {
                string s = sVariable.Substring(iOpen + 1, iClose - iOpen - 1);
                long l = 0;
                if (long.TryParse(s, out l))
                {
                    sVariableModified = sVariable.Remove(iOpen + 1, iClose - iOpen - 1);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the cached member list for the index-emptied name, or null when the name has no
        /// numeric index or no list is cached yet; the ref argument is set only when the index was
        /// numeric, which the caller uses as its cache key.
        /// </summary>
        private IIdentifierInfo[] GetIdentifierInfoWithoutIndex(string sVariable, ref string sVariableModified)
        {
            if (sVariable.IndexOf('[') > 0)
            {
                if (GetModifiedVariable(sVariable, ref sVariableModified))
                {
                    //Ticket# 11012510000258 Use cache in IdentifierInfo
                    if (this._htIdentifierInfos.ContainsKey(sVariableModified))
                    {
                        return (IIdentifierInfo[])this._htIdentifierInfos[sVariableModified];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Evaluates each dimension's lower and upper bound into a list in declaration order. When
        /// the language model utilities are present, each dimension gets a new evaluation context
        /// and evaluator. Otherwise the border expressions are evaluated in the owning object's
        /// scope.
        /// </summary>
        private static List<ArrayDimension> EvaluateArrayDimensions(IRecipeDefinitionObject obj, Guid guidOwningObject, IArrayDimension[] dimensions, string stArrayVar)
        {
            System.Diagnostics.Debug.Assert(dimensions != null);
            List<ArrayDimension> arrayIndices = new List<ArrayDimension>();
            for (int i = 0; i < dimensions.Length; i++)
            {
                if (null != APEnvironment.LanguageModelUtilitiesOrNull)
                {
                    LanguageModelUtilities.IPreCompileUtilities pcu = APEnvironment.LanguageModelUtilitiesOrNull.PreCompileUtils;
                    System.Diagnostics.Debug.Assert(pcu != null);
                    LanguageModelUtilities.IPreCompileUtilities3 pcu3 = pcu as LanguageModelUtilities.IPreCompileUtilities3;
                    System.Diagnostics.Debug.Assert(pcu3 != null, "pcu3 != null");
                    // The context is built inside the loop, so it is rebuilt for every dimension
                    // of the same array.
                    var evaluationContext = GetArrayDimEvaluationContext(obj, pcu3, stArrayVar);
                    LanguageModelUtilities.IArrayDimensionEvaluator arrayDimEvaluater = pcu.CreateArrayDimensionEvaluator(evaluationContext);
                    System.Diagnostics.Debug.Assert(arrayDimEvaluater != null);
                    int iLower;
                    int iUpper;
                    arrayDimEvaluater.EvaluateArrayDimension(dimensions[i], out iLower, out iUpper);
                    arrayIndices.Add(new ArrayDimension(iLower, iUpper));
                }
                else
                {
                    // Appends directly to the list, so the dimension order is kept in this branch
                    // too.
                    CompatibilityArrayDimensionEvaluation(guidOwningObject, dimensions[i], arrayIndices);
                }
            }
            return arrayIndices;
        }

        /// <summary>
        /// Prefers the context of the signature that declares the variable in the application;
        /// otherwise it starts from the recipe object's context and moves to a declaring signature
        /// found there, keeping the recipe context when none is found.
        /// </summary>
        private static LanguageModelUtilities.IEvaluationContext GetArrayDimEvaluationContext(IRecipeDefinitionObject obj, LanguageModelUtilities.IPreCompileUtilities3 pcu, string var)
        {
            System.Diagnostics.Debug.Assert(obj != null, "obj != null");
            System.Diagnostics.Debug.Assert(pcu != null, "pcu != null");

            Guid applicationGuid = GetApplicationGuid(obj);
            ISignature declaringSig = GetDeclaringSignature(applicationGuid, var);
            if (declaringSig != null)
            {
                return pcu.GetContextFromSignature(obj.MetaObject.ProjectHandle, declaringSig);
            }
            else
            {
                LanguageModelUtilities.IEvaluationContext pouContext = pcu.CreateContext(applicationGuid, obj.MetaObject.ObjectGuid);
                Guid opt_gdSignature = pcu.GetDeclaringSignature(pouContext, var);
                if (opt_gdSignature != Guid.Empty)
                {
                    return pcu.CreateContext(applicationGuid, opt_gdSignature);
                }
                return pouContext;
            }
        }

        /// <summary>
        /// Returns the signature of the first identifier info for the name, or null when there is
        /// no precompile context, no identifier info or no signature.
        /// </summary>
        private static ISignature GetDeclaringSignature(Guid gdApp, string stVar)
        {
            IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(gdApp);
            if (null != pcc)
            {
                IIdentifierInfo[] named = pcc.GetIdentifierInfo(Guid.Empty, stVar);
                if (null != named && named.Length > 0)
                {
                    if (null != named[0].Signature)
                    {
                        return named[0].Signature;
                    }
                }
            }
            return null;
        }

        private static void CompatibilityArrayDimensionEvaluation(Guid guidOwningObject, IArrayDimension dimension, List<ArrayDimension> arrayIndices)
        {
            IExpression expLower = dimension.LowerBorder;
            IExpression expHigher = dimension.UpperBorder;
            int iLower = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(expLower).GetValue(expLower, guidOwningObject);
            int iUpper = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(expHigher).GetValue(expHigher, guidOwningObject);
            arrayIndices.Add(new ArrayDimension(iLower, iUpper));
        }

        /// <summary>
        /// Uses the list's own name test when IRecipeVariableList4 is available; otherwise it scans
        /// all variables comparing names without regard to case.
        /// </summary>
        private bool ContainsVariable(IRecipeDefinitionObject obj, string stVariable, string stType)
        {
            IRecipeVariableList rvl = obj.Variables;
            if (rvl is IRecipeVariableList4 irvl4)
            {
                return irvl4.ContainsVariableName(stVariable);
            }
            else
            {
                return rvl.Cast<IRecipeVariable>().Any(var => string.Compare(var.VariableName, stVariable, StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        private void AddVariable(IRecipeDefinitionObject obj, string stVariable, string stType, string stLowerBound = "", string stUpperBound = "")
        {
            // -1 means append: duplicates are checked and the variable is added via an undo action
            // or directly. Otherwise each variable is inserted at the next index, with its bounds
            // and type, and the index then moves past it.
            if (this._iInsertionIndex == -1)
            {
                AddVariableWithoutIndex(obj, stVariable, stType, stLowerBound, stUpperBound);
            }
            else
            {
                // In this branch no duplicate check is made; the type is then set on the variable
                // at the insertion index.
                this._editor.PerformUndoAction(new InsertNewVariableUndoAction(this._editor, stVariable, this._iInsertionIndex, true, true, stLowerBound, stUpperBound));
                if (!string.IsNullOrEmpty(stType))
                {
                    ((IRecipeVariable5)obj.Variables[this._iInsertionIndex]).UserDefTypeAsString = stType;
                }
                this._iInsertionIndex++;
            }
        }

        /// <summary>
        /// Appends one variable unless a variable with that name already exists, in which case it
        /// returns silently. Without an editor it creates and adds the variable directly on the
        /// recipe object. With an editor it goes through an undo action, sets the type, and lets
        /// the first added variable refresh the optional node.
        /// </summary>
        private void AddVariableWithoutIndex(IRecipeDefinitionObject obj, string stVariable, string stType, string stLowerBound, string stUpperBound)
        {
            if (ContainsVariable(obj, stVariable, stType))
            {
                return;
            }

            if (this._editor == null)
            {
                var rv = obj.CreateVariable();
                rv.VariableName = stVariable;

                // Boundaries are created only when at least one bound is non-empty, so plain
                // leaves get none.
                if (stLowerBound != string.Empty || stUpperBound != string.Empty)
                {
                    IRecipeVariableBoundaries bounds = rv.CreateBoundaries();
                    bounds.LowerBound = stLowerBound;
                    bounds.UpperBound = stUpperBound;
                    rv.Boundaries = bounds;
                }

                obj.Variables.Add(rv);
            }
            else
            {
                // Only the first variable after the node constructor is placed by the node;
                // clearing _nodeToUpdate below makes every later one append.
                bool bAppend = _nodeToUpdate == null;
                IRecipeVariable5 addedVariable = null;

                if (!_bStructuredView)
                {
                    addedVariable = (IRecipeVariable5)this._editor.PerformUndoAction(
                        new AddVariableUndoAction(this._editor, stVariable, bAppend, true, stLowerBound, stUpperBound));
                }
                else
                {
                    // The structured form receives the root variable name and, only on its first
                    // use, the first-add flag.
                    addedVariable = (IRecipeVariable5)this._editor.PerformUndoAction(
                        new AddVariableUndoAction(this._editor, stVariable, bAppend, this._bFirstAdding, this._sVariable, true, stLowerBound, stUpperBound));
                    this._bFirstAdding = false;
                }

                if (!string.IsNullOrEmpty(stType))
                {
                    addedVariable.UserDefTypeAsString = stType;
                }

                if (!_bStructuredView && _nodeToUpdate != null)
                {
                    _nodeToUpdate.UpdateFromVariable(addedVariable, obj.Variables, obj.Recipes);
                }
                // Cleared in both views, so the node is used at most once per instance, even when
                // the structured view skipped the refresh.
                _nodeToUpdate = null;
            }

            return;
        }
    }
}
