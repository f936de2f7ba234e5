/*
 * Keeps the tree model behind the structured cross view of a recipe definition. Each variable's
 * dotted name, such as a.b[2].c, is split into segments that become nested structure nodes, array
 * container nodes and index nodes, with a HorizontalRecipeDefinitionNode row for the variable
 * itself as the leaf. Load clears the tree and passes every variable through AddRequiredNodes,
 * while AddNewNodesForRecipeVar adds one variable later and can select or focus the new nodes.
 * Existing structure nodes are matched by the text in their variable column, so variables sharing
 * a prefix share one branch. An empty row is kept at the end of the root list, and later root
 * inserts go just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;
using System.Diagnostics;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    /// <summary>
    /// Implements methods to maintain data for the structured crossview
    /// </summary>
    internal class StructuredRecipeDefinitionModel : BaseRecipeDefinitionModel, IRecipeDefinitionModel, ITreeTableModel
    {
        #region attributes
        /// <summary>
        /// internal counter for building unique ids for the nodes during the crossview building process
        /// </summary>
        private long _lUniqueIdCounter = 100000;
        #endregion
        #region constructors
        public StructuredRecipeDefinitionModel(int nProjectHandle, Guid objectGuid, RecipeDefinitionEditor parentEditor) 
            : base(nProjectHandle, objectGuid, parentEditor)
        {}
        #endregion
        #region methods
        /// <summary>
        /// Method to increment the UniqueId counter
        /// </summary>
        /// <returns></returns>
        internal long UniqueId()
        {
            // Pre-increment, so the first id handed out is 100001 and each call returns one more;
            // ids are unique only within this model instance.
            return ++_lUniqueIdCounter;
        }
        /// <summary>
        /// adds a base node to the specified parent struct node at the specified index
        /// </summary>
        /// <param name="parentNodeId">the specified parent struct node</param>
        /// <param name="index">the specified index</param>
        /// <param name="node">the base node to insert</param>
        internal void InsertNodeInStructNode(long parentNodeId, int index, BaseRecipeDefinitionNode node, string PathToParentNode)
        {
            Debug.Assert(node != null, "node != null");
            // The model reference is set before the parent is looked up, so it stays set even when
            // no parent is found below and nothing is inserted.
            node.Model = this;
            // -1 marks the top level; for any other value the parent is found through
            // PathToParentNode, not through parentNodeId.
            if (parentNodeId == -1)
                UnderlyingModel.InsertRootNode(index, node);
            else
            {
                StructuredRecipeVariableNode structNode = FindStructNodeByVariableName(PathToParentNode);
                // When no node has that path, the node is dropped without any error.
                if (structNode != null)
                    structNode.InsertChild(index, node);
            }
        }
        /// <summary>
        /// adds a new nodes for the specified recipe variable
        /// </summary>
        /// <param name="var">the variable</param>
        /// <param name="varList">the list of variables</param>
        /// <param name="recipes"> the list of recipes</param>
        /// <param name="bFocusNewNode">flag if new node should be focused</param>
        /// <param name="stSelectionVariable">variable to select</param>
        /// <param name="bCalledFromInsertVariable">flag if nodes should be added for inserting a new variable</param>
        internal void AddNewNodesForRecipeVar(IRecipeVariable var, IRecipeVariableList varList, IRecipeList recipes, bool bFocusNewNode, string stSelectionVariable, bool bCalledFromInsertVariable)
        {
            // Passes bUpdateTtv as true, so root nodes go before the trailing empty row; Load
            // passes false and simply appends while it rebuilds.
            AddRequiredNodes(var, varList, recipes, true, bFocusNewNode, stSelectionVariable, bCalledFromInsertVariable);
        }

        /// <summary>
        /// The lookups below all walk the whole tree from Sentinel and return the first match or
        /// null; when several nodes share a value, the one reached first in pre-order wins.
        /// </summary>
        internal BaseRecipeDefinitionNode FindBaseNodeByVariableId(long variableId)
        {
            return FindChildNodeByPredicate(Sentinel, node => (node.VariableId == variableId));
        }
        internal BaseRecipeDefinitionNode FindNodeByNodeId(long nodeId)
        {
            return FindChildNodeByPredicate(Sentinel, node => (node.StructNodeId == nodeId));
        }
        internal BaseRecipeDefinitionNode FindBaseNodeByVariableName(string stVariableName)
        {
            return FindChildNodeByPredicate(Sentinel, node => (node.VariablePathToNode == stVariableName));
        }
        public StructuredRecipeVariableNode FindStructNodeByVariableName(string stVariableName)
        {
            // Unlike the id lookup below, the match is not filtered by node type, so the cast
            // expects the first node with this path to be a StructuredRecipeVariableNode.
            return (StructuredRecipeVariableNode)FindChildNodeByPredicate(Sentinel, node => (node.VariablePathToNode == stVariableName));
        }
        internal StructuredRecipeVariableNode FindStructNodeByStructNodeId(long lId)
        {
            // Testing the type first means the cast only ever sees a structure node or null.
            return (StructuredRecipeVariableNode)FindChildNodeByPredicate(Sentinel, node => (node is StructuredRecipeVariableNode && node.StructNodeId == lId));
        }

        /// <summary>
        /// Pre-order depth-first search: each child is tested before its subtree, and the subtree
        /// is searched before the next sibling, so for roots A (with child A1) and B the order is
        /// A, A1, B.
        /// </summary>
        private BaseRecipeDefinitionNode FindChildNodeByPredicate(ITreeTableNode parent, System.Predicate<BaseRecipeDefinitionNode> predicate)
        {
            Debug.Assert(parent != null, "parent != null");
            Debug.Assert(predicate != null, "predicate != null");
            for (int i = 0; i < parent.ChildCount; i++)
            {
                // Every descendant of parent must be a BaseRecipeDefinitionNode, or this cast
                // throws.
                BaseRecipeDefinitionNode child = (BaseRecipeDefinitionNode)parent.GetChild(i);
                if (predicate(child))
                    return child;
                // A non-null result from the subtree ends the whole search at once.
                child = FindChildNodeByPredicate(child, predicate); //recursive call to visit all children
                if (child != null)
                    return child;
            }
            // Reached when nothing in this subtree matches, including when parent has no children.
            return null;
        }
        /// <summary>
        /// removes all nodes belonging to the specified variableId
        /// </summary>
        /// <param name="id">the variableid</param>
        public void RemoveVariableNode(int id)
        {
            ITreeTableNode structParent;
            // The node comes from the id cache, not from a tree walk, so a variable that is not in
            // the cache stays in the tree.
            ITreeTableNode node = FindNodeById(id);
            // Only recipe rows are removed; a structure node left without children stays where it
            // is.
            if (node != null && node is HorizontalRecipeDefinitionNode)
            {
                structParent = node.Parent; 
                // No parent means the row sits at the top level.
                if (structParent == null)
                    UnderlyingModel.RemoveRootNode(node);
                else if (structParent is StructuredRecipeVariableNode)
                {
                    StructuredRecipeVariableNode parentNode = structParent as StructuredRecipeVariableNode;
                    // The parent is looked up again by its path, which yields the first structure
                    // node with that path in pre-order.
                    StructuredRecipeVariableNode structNode = FindStructNodeByVariableName(parentNode.VariablePathToNode);
                    if (structNode != null)
                        structNode.RemoveChild(node);
                }
                else
                    UnderlyingModel.RemoveRootNode(node);
            }
            // The cache entry is dropped even when no node was found, and a missing cache is
            // tolerated.
            if (CachedIdToNode != null)
                CachedIdToNode.Remove(id);
            // Keeps the trailing empty row at the end of the root list after the removal.
            EnsureEmptyNode();
        }

        /// <summary>
        /// Adds nodes for the new variable
        /// </summary>
        /// <param name="var">the variable</param>
        /// <param name="varList">the new varList</param>
        /// <param name="recipes">the recipes</param>
        /// <param name="iIndex">the index</param>
        public void AddVariableNode(IRecipeVariable3 var, IRecipeVariableList varList, IRecipeList recipes, int iIndex)
        {
        }
        /// <summary>
        /// finds the node of the specified varialeid
        /// </summary>
        /// <param name="id">the variableid</param>
        /// <returns>the node or null if not found</returns>
        private ITreeTableNode FindNodeById(int id)
        {
            // While no cache exists every id lookup yields null.
            if (CachedIdToNode == null) return null;
            ITreeTableNode node;
            if (CachedIdToNode.TryGetValue(id, out node))
                return node;
            return null;
        }
        /// <summary>
        /// checks if the struct node specified by stStructVariable already exists
        /// </summary>
        /// <param name="stStructVariable">the name of the structure variable</param>
        /// <returns>the structnode if exists else null</returns>
        internal StructuredRecipeVariableNode StructureNodeAlreadyExists(string stStructVariable)
        {
            // Only the direct children of the sentinel are scanned, so a nested structure node
            // with the same name is not found here.
            for (int i = 0; i < UnderlyingModel.Sentinel.ChildCount; i++)
            {
                StructuredRecipeVariableNode node = UnderlyingModel.Sentinel.GetChild(i) as StructuredRecipeVariableNode;
                // Recipe rows drop out through the as-cast; the name comparison is ordinal and
                // case-sensitive.
                if (node != null && node.GetValue(BaseRecipeDefinitionNode.COLUMNINDEX_VARIABLE).ToString() == stStructVariable )
                    return node;
            }
            return null;
        }

        /// <summary>
        /// checks if child struct node with the specified name exists
        /// </summary>
        /// <param name="stStructVariable">the name of the childstructnode</param>
        /// <param name="ParentNode">the parent structnode</param>
        /// <returns>the child structnode if exists else null</returns>
        internal StructuredRecipeVariableNode ChildStructNodeAlreadyExists(string stStructVariable, StructuredRecipeVariableNode ParentNode)
        {
            // ParentNode must not be null; only its direct children are checked, one level down.
            if (ParentNode.HasChildren)
            {
                for (int i = 0; i < ParentNode.ChildCount; i++)
                {
                    StructuredRecipeVariableNode node = ParentNode.GetChild(i) as StructuredRecipeVariableNode;
                    if (node != null && node.GetValue(BaseRecipeDefinitionNode.COLUMNINDEX_VARIABLE).ToString() == stStructVariable)
                        return node;
                }
            }
            return null;
        }
        /// <summary>
        /// loads model
        /// </summary>
        /// <param name="definition">the recipe definition</param>
        /// <param name="onlineAccess">the onlineaccess</param>
        public void Load(IRecipeDefinitionObject definition, IRecipeDefinitionOnlineAccess onlineAccess)
        {
            // A null definition is rejected before any state is touched.
            if (definition == null)
                throw new ArgumentNullException("definition");
            try
            {
                // Batches the rebuild; the finally block pairs it with EndUpdate and resets the
                // cursor even when building throws.
                this.BeginUpdate();
                if (this.ParentEditor != null)
                    this.ParentEditor.Cursor = Cursors.WaitCursor;
                this.OnlineAccess = onlineAccess;
                // Clears the rows being monitored, since ClearRootNodes below discards every node
                // they could point to.
                this.CurrentMonitoringNodes = new HorizontalRecipeDefinitionNode[0];
                this.UnderlyingModel.ClearRootNodes();
                // Caches are invalidated and recipe columns rebuilt before any node is created.
                this.InvalidateCaches();
                this.RebuildRecipeColumns(definition.Recipes);
                IRecipeVariableList variables = definition.Variables;
                // A fresh id cache for each load; RemoveVariableNode and UpdateNodesOnlineMode
                // read it.
                this.CachedIdToNode = new Dictionary<int, ITreeTableNode>();
                // Variables are handled in list order with bUpdateTtv false, so roots are appended
                // and nothing is selected or focused.
                foreach (IRecipeVariable var in variables)
                    AddRequiredNodes(var, variables, definition.Recipes, false, false, null, false);
                // Only without online access is the trailing empty row added; online, the tree
                // ends with the last variable.
                if (onlineAccess == null)
                    EnsureEmptyNode();
                // Online access makes the model read-only.
                this.ReadOnly = this.OnlineAccess != null;
            }
            finally
            {
                this.EndUpdate();
                if (this.ParentEditor != null)
                    this.ParentEditor.Cursor = Cursors.Default;
            }
        }
        protected override void UpdateNodesOnlineMode()
        {
            // Needs the cache to exist, as Load creates it; each cached recipe row refreshes its
            // online value, and other node types are skipped.
            foreach (ITreeTableNode node in this.CachedIdToNode.Values)
            {
                HorizontalRecipeDefinitionNode horizNode = node as HorizontalRecipeDefinitionNode;
                if (horizNode != null)
                {
                    horizNode.UpdateOnlineVar();
                    // do not need to invalidate ttv
                    this.UnderlyingModel.RaiseChanged(new TreeTableModelEventArgs(horizNode.Parent, (int)horizNode.IndexInParent, horizNode));
                }
            }
        }
        /// <summary>
        /// Adding needed Nodes for the new variable
        /// </summary>
        /// <param name="var">the variable</param>
        /// <param name="varList">the new varList</param>
        /// <param name="recipes">the recipes</param>
        private void AddRequiredNodes(IRecipeVariable var, IRecipeVariableList varList, IRecipeList recipes, bool bUpdateTtv, bool bFocusNewNode, string stSelectionVariable, bool bCalledFromInsertVariable)
        {
            // stPathOfVar holds the part of the name still to be placed, stComponentOfNode the
            // full path built so far, and tempChildStructNode the structure node new children go
            // under, where null means the next node is a root.
            string stPathOfVar = var.VariableName;
            string stTempPathOfVar = string.Empty;
            string stComponentOfNode = string.Empty;
            // For a.b[2].c the segments are a, b[2] and c.
            string[] pathParts = stPathOfVar.Split('.');
            StructuredRecipeVariableNode tempChildStructNode = null;

            // Set when the root array container for the first segment exists but its index node
            // does not; the loop then reuses that container once and clears the flag.
            bool bChildStructNodeExist = false;
            // Once a structure node on the path has taken focus, the row added later for the same
            // variable does not take it.
            bool bFocusContinue = false;

            // Focusing without an explicit selection targets the variable's own full name.
            if (bFocusNewNode && string.IsNullOrEmpty(stSelectionVariable))
                stSelectionVariable = stPathOfVar;
            // if Object has structure
            if (pathParts != null && !string.IsNullOrEmpty(pathParts[0]))
            {
                // For a dotted name, look for an existing root that already holds the first
                // segment so that it is not created twice.
                if (!string.IsNullOrEmpty(pathParts[0]) && pathParts.Length > 1)
                {
                    bool bStructNodeAlreadyExists = true;
                    string stStructPath = pathParts[0];
                    // For arr[2].x the root container is arr and the index node under it is
                    // arr[2].
                    if (stStructPath.Contains("["))
                    {
                        stStructPath = stStructPath.Substring(0, stStructPath.IndexOf('['));
                        tempChildStructNode = this.StructureNodeAlreadyExists(stStructPath);
                        if (tempChildStructNode != null)
                        {
                            StructuredRecipeVariableNode tempStructNode = this.ChildStructNodeAlreadyExists(pathParts[0], tempChildStructNode);
                            if (tempStructNode != null)
                                tempChildStructNode = tempStructNode;
                            else
                            {
                                // arr exists but arr[2] does not: the segments stay whole and the
                                // loop creates arr[2] under the found container.
                                bStructNodeAlreadyExists = false;
                                bChildStructNodeExist = true;
                            }
                        }
                    }
                    else
                        tempChildStructNode = this.StructureNodeAlreadyExists(stStructPath);
                    if (tempChildStructNode != null)
                    {
                        if (bStructNodeAlreadyExists)
                        {
                            stComponentOfNode += pathParts[0];
                            stComponentOfNode += ".";
                            // The first segment is consumed: for a.b.c with root a present,
                            // stComponentOfNode becomes a. and the segments become b and c, with a
                            // as parent.
                            stPathOfVar = var.VariableName.Substring(pathParts[0].Length + 1);

                            pathParts = stPathOfVar.Split('.');
                            // A name such as a. leaves nothing after the prefix, so no node is
                            // added.
                            if (pathParts == null || string.IsNullOrEmpty(pathParts[0]))
                                return;
                        }
                    }
                }

                // create the necessary structurenodes
                for (int i = 0; i < pathParts.Length; i++)
                {

                    stTempPathOfVar = pathParts[i];
                    // stComponentOfNode now ends in the current segment, e.g. a.b[2] while
                    // handling the second segment of a.b[2].c.
                    stComponentOfNode += pathParts[i];
                    bool bCaseIsWithExistingStructNode = false;
                    // if selection should be handled and no empty selection
                    if (bCalledFromInsertVariable && !string.IsNullOrEmpty(stSelectionVariable) && stSelectionVariable.Equals(stComponentOfNode))
                        bCaseIsWithExistingStructNode = true;
                    // parent needs structure
                    if (tempChildStructNode != null)
                    {
                        // child node does not exist yet and the node is not the last (atomic) node
                        if (!bChildStructNodeExist && pathParts.Length > 1 && i < (pathParts.Length - 1))
                        {
                            // falls Bezeichnung mit [] verwendet wird
                            StructuredRecipeVariableNode tempStructNode = null;
                            // An indexed segment is found in two steps, the container by its bare
                            // name under the parent and then the index node by the full segment
                            // under that container, because the same index text can occur under
                            // different containers.
                            string structpath = stTempPathOfVar;
                            if (structpath.Contains("["))
                            {
                                structpath = structpath.Substring(0, structpath.IndexOf('['));
                                tempStructNode = this.ChildStructNodeAlreadyExists(structpath, tempChildStructNode);
                                // WICHTIG!!! 
                                // Falls nicht der letzte Knoten und mit [] umfasst dann rekursiv aufrufen, da der Wert des Knotens mehrfach auftritt!!! 
                                // zB applic.p1[2].p2.p4
                                if (tempStructNode != null)
                                    tempStructNode = this.ChildStructNodeAlreadyExists(stTempPathOfVar, tempStructNode);
                            }
                            else 
                                tempStructNode = this.ChildStructNodeAlreadyExists(stTempPathOfVar, tempChildStructNode);
                            // An existing node is reused: descend into it, extend the path with a
                            // dot and skip creation for this segment.
                            if (tempStructNode != null)
                            {
                                tempChildStructNode = tempStructNode;
                                if (bCaseIsWithExistingStructNode)
                                    SelectSingleNode(tempChildStructNode);
                                stComponentOfNode += ".";
                                continue;
                            }
                        }
                        // last node of the path
                        if (i == pathParts.Length - 1)
                        {
                            // if last node has structure create childstructnode and racipenode
                            if (stTempPathOfVar.Contains("["))
                            {
                                // Last segment with an index, e.g. v[3]: the row goes under a
                                // container v below the current parent, created if missing.
                                string stStructPath = stTempPathOfVar;
                                stStructPath = stStructPath.Substring(0, stStructPath.IndexOf('['));
                                StructuredRecipeVariableNode tempTwoStructNode = null;
                                // if childstructnode doesnt already exist
                                if (!bChildStructNodeExist)
                                    tempTwoStructNode = this.ChildStructNodeAlreadyExists(stStructPath, tempChildStructNode);
                                else
                                {
                                    tempTwoStructNode = tempChildStructNode;
                                    bChildStructNodeExist = false;
                                }
                                if (tempTwoStructNode == null)
                                {
                                    // Cuts the path at the last bracket so the container's path
                                    // names the array, e.g. s.v[3] becomes s.v.
                                    stComponentOfNode = stComponentOfNode.Substring(0, stComponentOfNode.LastIndexOf('['));
                                    tempTwoStructNode = new StructuredRecipeVariableNode(this,
                                                                                       null,
                                                                                       stStructPath,
                                                                                       tempChildStructNode,
                                                                                       stComponentOfNode,
                                                                                       StructuredNodeType.structNode);
                                    tempChildStructNode.AddChildNode(tempTwoStructNode, bUpdateTtv);
                                }
                                HorizontalRecipeDefinitionNode horizontalNode = new HorizontalRecipeDefinitionNode(
                                                                        tempTwoStructNode,
                                                                        this,
                                                                        var,
                                                                        varList,
                                                                        recipes,
                                                                        null,
                                                                        StructuredNodeType.recipeNode);
                                tempTwoStructNode.AddChildNode(horizontalNode, bUpdateTtv);
                                this.UpdateNodeIdStructuredView(horizontalNode);
                                // An insert selects the container rather than the new row;
                                // otherwise the row is focused unless a structure node already
                                // took focus.
                                if (bCalledFromInsertVariable)
                                    SelectSingleNode(tempTwoStructNode);
                                else if (bFocusNewNode && !bFocusContinue)
                                    SelectAndFocusNode(horizontalNode);
                            }
                            // else just add reciprnode
                            else
                            {
                                // Plain last segment: the recipe row hangs directly under the
                                // current structure node.
                                HorizontalRecipeDefinitionNode horizontalNode = new HorizontalRecipeDefinitionNode(
                                                                            tempChildStructNode,
                                                                            this,
                                                                            var,
                                                                            varList,
                                                                            recipes,
                                                                            null);
                                tempChildStructNode.AddChildNode(horizontalNode, bUpdateTtv);
                                this.UpdateNodeIdStructuredView(horizontalNode);
                                if (bCalledFromInsertVariable)
                                    SelectSingleNode(horizontalNode);
                                else if (bFocusNewNode && !bFocusContinue)
                                    SelectAndFocusNode(horizontalNode); 
                            }
                        }
                        // node has structure but is not last node in path
                        else
                        {
                            // Not the last segment: a structure node is created here, since the
                            // reuse check above found none, and it becomes the parent for the next
                            // segment.
                            StructuredRecipeVariableNode newTempChildStructNode;
                            // falls Bezeichnung mit [] verwendet wird
                            if (stTempPathOfVar.Contains("["))
                            {
                                string stStructPath = stTempPathOfVar;
                                stStructPath = stStructPath.Substring(0, stStructPath.IndexOf('['));
                                StructuredRecipeVariableNode tempChildRealStructNode = null;
                                if (!bChildStructNodeExist)
                                    tempChildRealStructNode = this.ChildStructNodeAlreadyExists(stStructPath, tempChildStructNode);
                                else
                                {
                                    tempChildRealStructNode = tempChildStructNode;
                                    bChildStructNodeExist = false;
                                }
                                if (tempChildRealStructNode == null)
                                {
                                    // The container path drops the index, e.g. s.v[3] gives s.v.
                                    string stArrayNodePath = stComponentOfNode.Substring(0, stComponentOfNode.LastIndexOf('['));
                                    tempChildRealStructNode = new StructuredRecipeVariableNode(
                                                                                        this,
                                                                                        null,
                                                                                        stStructPath,
                                                                                        tempChildStructNode,
                                                                                        stArrayNodePath,
                                                                                        StructuredNodeType.structNode);
                                    tempChildStructNode.AddChildNode(tempChildRealStructNode, bUpdateTtv);
                                }
                                // The index node is typed as a recipe node yet holds children and
                                // becomes the parent for the next segment.
                                newTempChildStructNode = new StructuredRecipeVariableNode(
                                                                                        this, 
                                                                                        null,
                                                                                        stTempPathOfVar,
                                                                                        tempChildRealStructNode,
                                                                                        stComponentOfNode,
                                                                                        StructuredNodeType.recipeNode);
                                tempChildRealStructNode.AddChildNode(newTempChildStructNode, bUpdateTtv);
                                tempChildStructNode = newTempChildStructNode;
                            }
                            else 
                            {
                                newTempChildStructNode = new StructuredRecipeVariableNode(
                                                                                        this,
                                                                                        null,
                                                                                        stTempPathOfVar,
                                                                                        tempChildStructNode,
                                                                                        stComponentOfNode);
                                tempChildStructNode.AddChildNode(newTempChildStructNode, bUpdateTtv);
                                tempChildStructNode = newTempChildStructNode;
                            }
                            
                            // When inserting, the new node is selected after any selection made
                            // just before it.
                            if (bCaseIsWithExistingStructNode)
                                SelectSingleNode(tempChildStructNode);
                            if (bCalledFromInsertVariable)
                                SelectSingleNode(newTempChildStructNode);
                            else if (bFocusNewNode && newTempChildStructNode.VariablePathToNode.Equals(stSelectionVariable))
                            {
                                SelectAndFocusNode(newTempChildStructNode);
                                // Blocks later rows for this variable from taking focus.
                                bFocusContinue = true;
                            }
                        }   
                    }
                    // if structnode doesnt exist but structure
                    else if (pathParts != null && !string.IsNullOrEmpty(pathParts[0]) && pathParts.Length > 1)
                    {
                        // No parent yet and more segments follow, so the first segment becomes a
                        // root; this branch only runs for the first segment.
                        if (stTempPathOfVar.Contains("["))
                        {
                            string stStructPath = stTempPathOfVar;
                            stStructPath = stStructPath.Substring(0, stStructPath.IndexOf('['));
                            StructuredRecipeVariableNode rootStructNode = null;
                            // The array container is looked up among the roots by its bare name.
                            rootStructNode = this.StructureNodeAlreadyExists(stStructPath);
                            if (rootStructNode == null)
                            {
                                string stArrayNodePath = stComponentOfNode.Substring(0, stComponentOfNode.LastIndexOf('['));
                                rootStructNode = new StructuredRecipeVariableNode(
                                                                    this,
                                                                    null,
                                                                    stStructPath,
                                                                    null,
                                                                    stArrayNodePath,
                                                                    StructuredNodeType.structNode);
                                // While loading, roots are appended; otherwise the empty row is
                                // ensured and the root goes just before it: with roots A, B and
                                // the empty row, ChildCount is 3 and the new root lands at index
                                // 2.
                                if (!bUpdateTtv)
                                    this.UnderlyingModel.AddRootNode(rootStructNode);
                                else
                                {
                                    EnsureEmptyNode();//Damit der Index richtig berechnet werden kann muss das emptyNode vorhanden sein
                                    int iNdx = this.UnderlyingModel.Sentinel.ChildCount - 1;
                                    this.UnderlyingModel.InsertRootNode(iNdx, rootStructNode);
                                }
                            }
                            StructuredRecipeVariableNode currentNode = rootStructNode;

                            // The index node, e.g. arr[2], sits under the root container and
                            // becomes the parent for the next segment.
                            StructuredRecipeVariableNode indexNode = new StructuredRecipeVariableNode(
                                                                                this, 
                                                                                null,
                                                                                stTempPathOfVar,
                                                                                currentNode,
                                                                                stComponentOfNode,
                                                                                StructuredNodeType.recipeNode);
                            currentNode.AddChildNode(indexNode, bUpdateTtv);
                            tempChildStructNode = indexNode;
                            if (bCalledFromInsertVariable)
                                SelectSingleNode(rootStructNode);
                            else if (bFocusNewNode && stStructPath.Equals(stSelectionVariable))
                            {
                                SelectAndFocusNode(rootStructNode);
                                bFocusContinue = true;
                            }
                        }
                        else
                        {
                            // Plain first segment: a new root structure node that becomes the
                            // parent for the next segment.
                            StructuredRecipeVariableNode rootStructNode = null;
                            rootStructNode = new StructuredRecipeVariableNode(
                                                this,
                                                null,
                                                stTempPathOfVar,
                                                null,
                                                stComponentOfNode);
                            if (!bUpdateTtv)
                                this.UnderlyingModel.AddRootNode(rootStructNode);
                            else
                            {
                                EnsureEmptyNode();//Damit der Index richtig berechnet werden kann muss das emptyNode vorhanden sein
                                int iNdx = this.UnderlyingModel.Sentinel.ChildCount - 1;
                                this.UnderlyingModel.InsertRootNode(iNdx, rootStructNode);
                            }
                            tempChildStructNode = rootStructNode;
                            if (bCalledFromInsertVariable)
                                SelectSingleNode(rootStructNode);
                            else if (bFocusNewNode && tempChildStructNode.VariablePathToNode.Equals(stSelectionVariable))
                            {
                                SelectAndFocusNode(rootStructNode);
                                bFocusContinue = true;
                            }
                        }
                    }
                    // no structure 2 cases: atomic recipenode or structnode, or path only one element long
                    else
                    {
                        // Single-segment name with no parent: a top-level variable.
                        HorizontalRecipeDefinitionNode horizontalNode;
                        // falls Bezeichnung mit [] verwendet wird
                        if (stTempPathOfVar.Contains("["))
                        {
                            string stStructPath = stTempPathOfVar;
                            stStructPath = stStructPath.Substring(0, stStructPath.IndexOf('['));
                            StructuredRecipeVariableNode rootStructNode = null;
                            // An indexed top-level variable shares its root container with the
                            // other indexes of the same array.
                            rootStructNode = this.StructureNodeAlreadyExists(stStructPath);
                            if (rootStructNode == null)
                            {
                                string stArrayNodePath = stComponentOfNode.Substring(0, stComponentOfNode.LastIndexOf('['));
                                rootStructNode = new StructuredRecipeVariableNode(
                                                                    this,
                                                                    null,
                                                                    stStructPath,
                                                                    null,
                                                                    stArrayNodePath,
                                                                    StructuredNodeType.structNode);
                                if (!bUpdateTtv)
                                    this.UnderlyingModel.AddRootNode(rootStructNode);
                                else
                                {
                                    EnsureEmptyNode();//Damit der Index richtig berechnet werden kann muss das emptyNode vorhanden sein
                                    int iNdx = this.UnderlyingModel.Sentinel.ChildCount - 1;
                                    this.UnderlyingModel.InsertRootNode(iNdx, rootStructNode);
                                }
                            }
                            StructuredRecipeVariableNode currentNode = rootStructNode;

                            horizontalNode = new HorizontalRecipeDefinitionNode(
                                                                                currentNode,
                                                                                this,
                                                                                var,
                                                                                varList,
                                                                                recipes,
                                                                                null,
                                                                                StructuredNodeType.recipeNode);
                            currentNode.AddChildNode(horizontalNode, bUpdateTtv);
                            UpdateNodeIdStructuredView(horizontalNode);
                            if (bCalledFromInsertVariable)
                                SelectSingleNode(rootStructNode);
                            else if (bFocusNewNode)
                            {
                                if (!bFocusContinue)
                                    SelectAndFocusNode(rootStructNode);
                            }
                        }
                        else
                        {
                            // Plain top-level variable: the row itself is a root with no parent
                            // node.
                            horizontalNode = new HorizontalRecipeDefinitionNode(
                                                                                    null,
                                                                                    this,
                                                                                    var,
                                                                                    varList,
                                                                                    recipes,
                                                                                    null);
                            // zweiter Fall: ticket 18826, anpassung funktioniert auch online (also bei neuer variable online)
                            if (!bUpdateTtv)
                                UnderlyingModel.AddRootNode(horizontalNode);
                            else
                            {
                                // As for the roots above, the row goes just before the trailing
                                // empty row.
                                EnsureEmptyNode();
                                int iNdx = this.UnderlyingModel.Sentinel.ChildCount - 1;
                                UnderlyingModel.InsertRootNode(iNdx, horizontalNode);
                            }
                        }

                        // Registers the new top-level row in both the indexed and the plain case.
                        UpdateNodeIdStructuredView(horizontalNode);
                        if (bCalledFromInsertVariable)
                            SelectSingleNode(horizontalNode);
                        else if (bFocusNewNode)
                        {
                            SelectAndFocusNode(horizontalNode);
                        }
                    }
                    // Separates the next segment in the built path, e.g. a becomes a. before b is
                    // appended.
                    stComponentOfNode += ".";
                }
            }
        }
        /// <summary>
        /// ensures that the empty node is added at the end of model, only if we didnt already has an empty child node at the end of model
        /// </summary>
        override public void EnsureEmptyNode()
        {
            // A new empty row is added when there are no roots, when the last root is a structure
            // node, or when the last row is not an empty row.
            bool bNewEmptyNodeNeeded = true;
            if (Sentinel.ChildCount > 0)
            {
                ITreeTableNode node = Sentinel.GetChild(Sentinel.ChildCount - 1);
                if (node is HorizontalRecipeDefinitionNode)
                {
                    HorizontalRecipeDefinitionNode lastNode = node as HorizontalRecipeDefinitionNode;
                    Debug.Assert(lastNode != null);
                    bNewEmptyNodeNeeded = !lastNode.IsEmptyNode;
                }
            }
            if (bNewEmptyNodeNeeded)
            {
                // Inserted at index ChildCount, which appends it, with the sentinel as parent, and
                // registered like any other row.
                HorizontalRecipeDefinitionNode newNode = new HorizontalRecipeDefinitionNode(Sentinel, this);
                UnderlyingModel.InsertRootNode(Sentinel.ChildCount, newNode);
                this.UpdateNodeIdStructuredView(newNode);
            }
        }
        #endregion
    }
}
