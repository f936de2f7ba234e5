/*
 * Root list node for recipe variables in the diff tree, labeled with a fixed resource string.
 * InsertAndDeleteFromList rebuilds a recipe definition's variable list once insertions and
 * deletions are known. It keys every current variable by the virtual index of its matching child
 * node, adds inserted nodes at their own virtual indexes and removes deleted ones. It then clears
 * the list, reinserts the variables in ascending key order, and writes each variable's recipe
 * values into the slot of its new position. Values for recipe names missing from the definition go
 * to the content provider instead.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.ProjectCompare;
using System.Collections.Generic;
using System.Diagnostics;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  internal sealed class RecipeVariablesDiffNode : IconStringDiffNode, IDiffGenericListNode
  {
    #region Construction

    internal RecipeVariablesDiffNode(IDiffGenericContentProviderBase provider) : base(provider, PELTELOR.ElreVia.RecipeManEditor.Strings.RecipeVariables, Icons.VarsSmall)
    {
    }

    #endregion

    /// <summary>
    /// Is flat equality
    /// </summary>
    /// <param name="other">node to be compared with this</param>
    /// <returns>true if flat equal</returns>
    public override bool EqualsFlat(IDiffGenericNode other)
    {
      // Any two nodes of this kind are treated as matching, so differences surface only in their
      // children.
      return true;
    }

    /// <summary>
    /// Get a string that represents the node's denotation.
    /// </summary>
    /// <returns>
    /// String that represents the node's denotation
    /// </returns>
    public override string GetString()
    {
      return PELTELOR.ElreVia.RecipeManEditor.Strings.RecipeVariables;
    }

    /// <summary>
    /// Insert and delete child nodes in the list of an object.
    /// Doesn't have to do anything except reordering.
    /// </summary>
    /// <param name="obj">object with list - has to be the one of the model when the nodes were built</param>
    /// <param name="insertions">nodes to be inserted</param>
    /// <param name="deletions">nodes to be deleted</param>
    public void InsertAndDeleteFromList(IObject obj, IEnumerable<IDiffGenericListMemberNode> insertions, IEnumerable<IDiffGenericListMemberNode> deletions)
    {
      IRecipeDefinitionObject recipeDefinition = obj as IRecipeDefinitionObject;
      Debug.Assert((null != recipeDefinition), "recipeDefinition != null");
      // The SortedList orders variables by virtual index; a repeated key makes Add throw
      // ArgumentException, and the asserts flag this first in debug builds.
      SortedList<int, RecipeVariableInformationDiff> virtIndex2RecipeVariable = new SortedList<int, RecipeVariableInformationDiff>();
      {
        // Current variables are keyed first, so a deletion removes a key whether it came from the
        // definition or from an insertion; removing an absent key does nothing.
        InsertRecipeVariablesAtVirtualIndex(recipeDefinition, virtIndex2RecipeVariable);
        foreach (IDiffGenericListMemberNode inserted in insertions)
        {
          Debug.Assert(!virtIndex2RecipeVariable.ContainsKey(inserted.VirtualIndex), "!virtIndex2RecipeVariable.ContainsKey(inserted.VirtualIndex)");
          RecipeVariableDiffNode rvNode = inserted as RecipeVariableDiffNode;
          Debug.Assert(rvNode != null, "rvNode != null");
          virtIndex2RecipeVariable.Add(inserted.VirtualIndex, new RecipeVariableInformationDiff(rvNode));
        }
        foreach (IDiffGenericListMemberNode deleted in deletions)
        {
          virtIndex2RecipeVariable.Remove(deleted.VirtualIndex);
        }
      }
      // Clears the list by always removing the first item until Count is zero.
      while (recipeDefinition.Variables.Count > 0)
      {
        IRecipeVariable removed = recipeDefinition.Variables[0];
        recipeDefinition.Variables.Remove(removed);
      }
      // Example: surviving keys 0, 2 and 5 are appended as positions 0, 1 and 2, and those
      // positions are also the RecipeValues slots that receive their values.
      int nVariableIndex = 0;
      foreach (RecipeVariableInformationDiff diffValue in virtIndex2RecipeVariable.Values)
      {
        ((IRecipeVariableList2)recipeDefinition.Variables).InsertVariableAt(diffValue.Variable, recipeDefinition.Variables.Count);
        AssignRecipeValuesToVariable(recipeDefinition.Recipes, diffValue.RecipeValues, nVariableIndex++, _provider as RecipeBaseDiffContentProvider);
      }
    }

    /// <summary>
    /// For each name and value pair, the value goes to the first recipe with that name; if no
    /// recipe has that name, the value is handed to the provider with its recipe name and slot.
    /// </summary>
    private void AssignRecipeValuesToVariable(IRecipeList recipes, RecipeNameAndValue[] recipeValues, int nVariableIndex, RecipeBaseDiffContentProvider provider)
    {
      Debug.Assert((null != recipes));
      Debug.Assert(recipeValues != null);
      foreach (RecipeNameAndValue diffValue in recipeValues)
      {
        bool hasRecipeAssignedValue = false; //In some cases (Recipe Load from xml) a diff value hasn't a corresponding IRecipe in the definition view model
        foreach (IRecipe recipe in recipes)
        {
          if (recipe.Name == diffValue.RecipeName)
          {
            recipe.RecipeValues[nVariableIndex].Value = diffValue.Value;
            hasRecipeAssignedValue = true;
            break;
          }
        }
        if (!hasRecipeAssignedValue)
        {
          provider.AddAdditionalRecipeValue(new AdditionalRecipeValues(diffValue.RecipeName, nVariableIndex, diffValue.Value));
        }
      }
    }

    class SortByVirtualIndexComparer : IComparer<IDiffGenericListMemberNode>
    {
      public int Compare(IDiffGenericListMemberNode x, IDiffGenericListMemberNode y)
      {
        if (x == y) { return 0; }
        if (x != null && y == null) { return 1; }
        if (x == null && y != null) { return -1; }
        return x.VirtualIndex - y.VirtualIndex;
      }
    }

    /// <summary>
    /// Every variable in the definition must have a matching child node, because DeriveVirtualIndex
    /// throws otherwise.
    /// </summary>
    private void InsertRecipeVariablesAtVirtualIndex(IRecipeDefinitionObject recipeDefinition, SortedList<int, RecipeVariableInformationDiff> virtIndex2RecipeVariable)
    {
      Debug.Assert(null != recipeDefinition, "recipeDefinition != null");
      Debug.Assert(null != virtIndex2RecipeVariable, "virtIndex2RecipeVariable != null");

      foreach (IRecipeVariable3 recipeVariable in recipeDefinition.Variables)
      {
        int nVirtualIndex = DeriveVirtualIndex(recipeVariable);
        Debug.Assert(!virtIndex2RecipeVariable.ContainsKey(nVirtualIndex), "!virtIndex2RecipeVariable.ContainsKey(index)");
        virtIndex2RecipeVariable.Add(nVirtualIndex, new RecipeVariableInformationDiff(recipeDefinition, recipeVariable));
      }
    }

    /// <summary>
    /// Children are matched by variable id, not by name, and all children are expected to be
    /// RecipeVariableDiffNode; an id with no matching child throws InvalidOperationException.
    /// </summary>
    private int DeriveVirtualIndex(IRecipeVariable3 recipeVariable)
    {
      Debug.Assert(null != recipeVariable, "recipeVariable != null");
      for (int childIndex = 0; childIndex < ChildNodes.Count; childIndex++)
      {
        RecipeVariableDiffNode rvNode = ChildNodes[childIndex] as RecipeVariableDiffNode;
        Debug.Assert(rvNode != null, "rvNode != null");
        if (rvNode.RecipeVariable.Id == recipeVariable.Id)
        {
          return rvNode.VirtualIndex;
        }
      }
      Debug.Fail("Unexpected recipe variable for deriving virtual index");
      throw new System.InvalidOperationException("Unexpected recipe variable for deriving virtual index");
    }
  }
}
