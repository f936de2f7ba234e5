/*
 * Builds the structured recipe tree for a definition outside any editor and returns its top-level
 * nodes; Initialize must run before RootNodes is read.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    [PELTELOR.ElreVia.Core.Components.TypeGuidAttribute("{07C30034-88A9-44CA-B6B9-EC308A4C6D8E}")]
    public class StructuredTreeBuilder : IStructuredTreeBuilder
    {
        private StructuredRecipeDefinitionModel _model;
      
        #region IStructuredTreeBuilder Member

        /// <summary>
        /// No editor and no online access: the cursor is left alone and a trailing empty row is
        /// added.
        /// </summary>
        public void Initialize(IRecipeDefinitionObject rdo)
        {
            _model = new StructuredRecipeDefinitionModel(rdo.MetaObject.ProjectHandle, rdo.MetaObject.ObjectGuid, null);
            _model.Load(rdo, null);
        }

        public IEnumerable<IRecipeVariableTreeTableNode> RootNodes
        {
            get 
            {
                // A new list on every read, in root order, including the empty row; roots not
                // implementing the interface appear as null.
                List<IRecipeVariableTreeTableNode> lstNodes = new List<IRecipeVariableTreeTableNode>();
                ITreeTableNode node = _model.Sentinel;
                for (int i = 0; i < node.ChildCount; i++)
                {
                    lstNodes.Add(node.GetChild(i) as IRecipeVariableTreeTableNode);
                }
                return lstNodes;
            }
        }
        #endregion
    }
}
