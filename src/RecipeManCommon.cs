using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Controls.Controls;
using System.Diagnostics;
using System.Collections.Generic;
using System;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.Core.Engine;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region Simple helper classes
    
    [TypeGuid("{E6E48FC1-CE24-4b06-BC94-3D3242DBEAA7}")]
    [StorageVersion("3.4.0.0")]
    public class RecipeNameAndValue : GenericObject2
    {
        [DefaultSerialization("RecipeName")]
        [StorageVersion("3.4.0.0")]
        [DefaultDuplication(DuplicationMethod.ReplacingReferences)]
        private string _stRecipeName;

        [DefaultSerialization("Value")]
        [StorageVersion("3.4.0.0")]
        [DefaultDuplication(DuplicationMethod.ReplacingReferences)]
        private string _stValue;

        public RecipeNameAndValue()
            : base()
        { }

        public RecipeNameAndValue(string stRecipeName, string stValue)
        {
            if (stRecipeName == null)
            {
                stRecipeName = string.Empty;
            }
            if (stValue == null)
            {
                stValue = string.Empty;
            }

            _stRecipeName = stRecipeName;
            _stValue = stValue;
        }

        public string RecipeName
        {
            get
            {
                return (_stRecipeName);
            }
        }

        public string Value
        {
            get
            {
                return (_stValue);
            }
        }
    }

    [TypeGuid("{20354AEF-659F-4151-AB1B-C7FA1ABD2922}")]
    [StorageVersion("3.4.0.0")]
    public class RecipeVariableInformation : GenericObject2
    {
        [DefaultSerialization("Variable")]
        [StorageVersion("3.4.0.0")]
        [DefaultDuplication(DuplicationMethod.ReplacingReferences)]
        private object VariableForSerialize
        { // only for serialization
            get { return _variable; }
            set { _variable = (IRecipeVariable3)value; }
        }
        private IRecipeVariable3 _variable; // do not serialize directly!

        [DefaultSerialization("Values")]
        [StorageVersion("3.4.0.0")]
        [DefaultDuplication(DuplicationMethod.ReplacingReferences)]
        private RecipeNameAndValue[] _recipeValues;

        public RecipeVariableInformation()
            : base()
        { }

        internal RecipeVariableInformation(IRecipeVariable3 variableToEdit, IRecipeVariableList2 variableList,
            IRecipeList recipes)
        {
            Debug.Assert(variableToEdit != null);
            Debug.Assert(variableList != null);
            Debug.Assert(recipes != null);

            _variable = (IRecipeVariable3)variableToEdit.Clone();

            int iVariableIndex = variableList.IndexOf(variableToEdit);
            Debug.Assert(iVariableIndex >= 0);

            List<RecipeNameAndValue> valueList = new List<RecipeNameAndValue>();
            foreach (IRecipe recipeIt in recipes)
            {
                valueList.Add(new RecipeNameAndValue(recipeIt.Name, recipeIt.RecipeValues[iVariableIndex].Value));
            }
            _recipeValues = valueList.ToArray();
        }

        public IRecipeVariable3 Variable
        {
            get { return _variable; }
        }

        public RecipeNameAndValue[] RecipeValues
        {
            get { return _recipeValues; }
        }

    }
    #endregion Simple helper classes

    internal class RecipeVariableIdentificationAndLocation
    {
        #region Fields

        private int _id; // PreSerializedVariableId
        private int _index;
        // for possible arrays, struct and struct arrays all children
        // get the same index as their parents. 
        // hence this information becomes irrelevant, but we keep it nevertheless
        private string _stVariableName;

        #endregion Fields

        #region Constructors

        internal RecipeVariableIdentificationAndLocation(HorizontalRecipeDefinitionNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            _id = node.VariableId;
            _index = node.GetIndex(node);
            _stVariableName = node.VariableName;
        }

        // Constructor used for recipe editor paste operation
        internal RecipeVariableIdentificationAndLocation(string stVariableName, int id, int index)
        {
            _id = id;
            _index = index;
            _stVariableName = stVariableName;
        }
        #endregion Constructors

        #region Properties

        public int VariableId
        {
            get { return _id; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public string VariableName
        {
            get
            {
                return _stVariableName;
            }
        }
        #endregion Properties
    }

    internal class NodeIndexStructuredView
    {
        private BaseRecipeDefinitionNode _node;
        private int _nodeIndexInParent;
        private long _parentNodeId;
        private string _PathToParentNode;

        internal NodeIndexStructuredView() { }

        internal NodeIndexStructuredView(BaseRecipeDefinitionNode nodeRemoved, int index, long parentId, string PathToNode)
        {
            _node = nodeRemoved;
            _nodeIndexInParent = index;
            _parentNodeId = parentId;
            _PathToParentNode = PathToNode;
        }

        public BaseRecipeDefinitionNode Node
        {
            get { return _node; }
            set { _node = value; }
        }

        public int NodeIndex
        {
            get { return _nodeIndexInParent; }
            set { _nodeIndexInParent = value; }
        }

        public long ParentId
        {
            get { return _parentNodeId; }
            set { _parentNodeId = value; }
        }

        public string PathToParentNode
        {
            get { return _PathToParentNode; }
            set { _PathToParentNode = value; }
        }
    }

    internal class RecipeIdentificationAndLocation
    {
        #region Fields
        private int _id;
        private int _iRecipeIndex;
        #endregion Fields

        #region Constructors
        internal RecipeIdentificationAndLocation(int id, int iRecipeIndex)
        {
            _id = id;
            _iRecipeIndex = iRecipeIndex;
        }
        #endregion Constructors

        #region Properties
        public int RecipeId
        {
            get { return _id; }
        }

        public int RecipeIndex
        {
            get { return _iRecipeIndex; }
        }
        #endregion Properties
    }

    internal class UpdateStructuredVariablesInformation
    {
        #region Fields
        readonly string _stVariableName;
        UpdateStructuredVariablesFlag _updateFlag;
        readonly string _stOptMinVal;
        readonly string _stOptMaxVal;
        #endregion Fields

        #region Constructors
        internal UpdateStructuredVariablesInformation(string stVariableName, 
            UpdateStructuredVariablesFlag updateFlag, string stLowerBound = "", string stUpperBound = "")
        {
            _stVariableName = stVariableName;
            _updateFlag = updateFlag;
            _stOptMinVal = stLowerBound;
            _stOptMaxVal = stUpperBound;
        }
        #endregion Constructors

        #region Properties
        public string VariableName
        {
            get
            {
                return _stVariableName;
            }
        }

        public UpdateStructuredVariablesFlag UpdateFlag
        {
            get
            {
                return _updateFlag;
            }
            set
            {
                _updateFlag = value;
            }
        }

        public string OptMinVal
        {
            get
            {
                return _stOptMinVal;
            }
        }

        public string OptMaxVal
        {
            get
            {
                return _stOptMaxVal;
            }
        }
        #endregion Properties
    }

    internal class TempRecipeVarInsertionInfo
    {
        readonly IRecipeVariable3 _recipeVariable;
        readonly int _iIndex;
        readonly int _iIndexWithoutRemove; // for paste

        internal TempRecipeVarInsertionInfo(IRecipeVariable3 recipeVariable, int iIndex, int iIndexWithoutRemove)
        {
            _recipeVariable = recipeVariable;
            _iIndex = iIndex;
            _iIndexWithoutRemove = iIndexWithoutRemove;
        }

        internal IRecipeVariable3 RecipeVariable
        {
            get { return (_recipeVariable); }
        }

        internal int Index
        {
            get { return (_iIndex); }
        }

        internal int IndexWithoutRemove // when using paste operation
        {
            get { return (_iIndexWithoutRemove); }
        }
    }

    internal class UpdateStructuredVariablesInsertionInfo
    {
        readonly UpdateStructuredVariablesInformation _updateInfo;
        readonly IRecipeVariable3 _recipeVariable;
        readonly RecipeNameAndValue[] _recipeValues;
        readonly int _iInsertionIndex;
        
        internal UpdateStructuredVariablesInsertionInfo(int iInsertionIndex, UpdateStructuredVariablesInformation updateInfo,
            IRecipeVariable3 recipeVariable=null, RecipeNameAndValue[] recipeValues=null)
        {
            _updateInfo = updateInfo;
            _recipeVariable = recipeVariable;
            _iInsertionIndex = iInsertionIndex;
            _recipeValues = recipeValues;
        }

        internal UpdateStructuredVariablesInformation UpdateInfo
        {
            get { return (_updateInfo); }
        }

        internal IRecipeVariable3 RecipeVariable // do not edit, just retrieve information
        {
            get { return (_recipeVariable); }
        }

        internal RecipeNameAndValue[] RecipeValues
        {
            get { return (_recipeValues); }
        }

        internal int InsertionIndex
        {
            get { return (_iInsertionIndex); }
        }
    }
    
    internal class ColoredLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        private ColoredLabelTreeTableViewRenderer()
            : base(false)
        { }

        protected override System.Drawing.Brush GetBackColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            if (node.Selected)
            {
                return base.GetBackColorBrush(node, nColumnIndex);
            }
            else
            {
                return new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255,255,248,230));
            }
        }

        internal static readonly ColoredLabelTreeTableViewRenderer Singleton = new ColoredLabelTreeTableViewRenderer();
    }
}
