/*
 * Groups recipes in the diff tree, either for a whole recipe definition or for one variable's
 * per-recipe values. InsertAndDeleteFromList asks the viewer for this node's parent to choose
 * between the two. Under a variable it only writes the values of inserted recipe nodes into the
 * same-named recipes at the variable's position. Under a category it orders existing and inserted
 * recipes by virtual index and drops deleted ones. It then clears and refills the definition's
 * recipe list, reusing existing recipe objects and creating the others by name.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.ProjectCompare;
using System.Collections.Generic;
using System.Diagnostics;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  internal sealed class RecipesDiffNode : IconStringDiffNode, IDiffGenericListNode, IDiffGenericListMemberNode
  {
    /// <summary>
    /// -1 until set from outside; a parent list would use it to place this group.
    /// </summary>
    private int _virtualIndex = -1;
    #region Construction

    internal RecipesDiffNode(IDiffGenericContentProviderBase provider) : base(provider, PELTELOR.ElreVia.RecipeManEditor.Strings.Recipes, Icons.RecipeDefSmall)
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
      // Any two groups are treated as matching, so differences surface only in the recipe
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
      return PELTELOR.ElreVia.RecipeManEditor.Strings.Recipes;
    }

    public int VirtualIndex
    {
      get
      {
        return _virtualIndex;
      }
      set
      {
        _virtualIndex = value;
      }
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
      IRecipeList recipeList = recipeDefinition.Recipes;

      bool isDefinitionRecipeList = false;
      // If either side of the parent pair is a category node, this group stands for the
      // definition's own recipe list.
      IDiffGenericNodePair parentNode = _provider.ParentViewer.GetParentNode(this);
      if(parentNode.Left != null && parentNode.Left is CategoryDiffNode || parentNode.Right != null && parentNode.Right is CategoryDiffNode)
      {
        isDefinitionRecipeList = true;
      }
      else
      {
        // Otherwise the variable is taken from the right side of the parent pair.
        RecipeVariableDiffNode recipeVariableNode = null;
        if(parentNode.Right != null && parentNode.Right is RecipeVariableDiffNode)
        {
          recipeVariableNode = parentNode.Right as RecipeVariableDiffNode;
        }

        //Get the index of the recipe variable
        IRecipeVariableList recipeVariableList = recipeDefinition.Variables;
        // The variable's position is found by name, not by id, and the first match wins; for
        // example, with variables A, B and C and node variable B, the index is 1.
        int iIndexOfVariable = -1;
        int iCounter = 0;
        foreach (IRecipeVariable variable in recipeVariableList)
        {
          if (variable.VariableName == recipeVariableNode.RecipeVariable.VariableName)
          {
            iIndexOfVariable = iCounter;
            break;
          }
          iCounter++;
        }
        Debug.Assert(iIndexOfVariable >= 0);

        // Each inserted recipe node only updates values of existing recipes with the same name; no
        // recipe is added or removed in this branch, and deletions are not applied.
        foreach (IDiffGenericListMemberNode insert in insertions)
        {
          RecipeDiffNode recipeNode = insert as RecipeDiffNode;
          foreach (IRecipe2 recipe in recipeList)
          {
            if (recipeNode.Recipe.Name == recipe.Name)
            {
              RecipeValueNode recipeValueNode = recipeNode.ChildNodes[0] as RecipeValueNode;
              recipe.RecipeValues[iIndexOfVariable].Value = recipeValueNode.Value.ToString();
            }
          }
        }
        // Returning here skips the list rebuild below, which applies only to the definition's
        // recipe list.
        return;
      }

      // The current recipe objects are captured before the list is cleared, so the refill can tell
      // reused recipes from inserted ones.
      List<IRecipe> recipeObjects = new List<IRecipe>();
      SortedList<int, IRecipe2> virtIndex2Recipe = new SortedList<int, IRecipe2>();
      foreach (IRecipe2 recipe in recipeList)
      {
        recipeObjects.Add(recipe);
      }

      {
        InsertRecipesAtVirtualIndex(recipeDefinition, virtIndex2Recipe);
        foreach (IDiffGenericListMemberNode inserted in insertions)
        {
          Debug.Assert(!virtIndex2Recipe.ContainsKey(inserted.VirtualIndex), "!virtIndex2Recipe.ContainsKey(inserted.VirtualIndex)");
          RecipeDiffNode recipeNode = inserted as RecipeDiffNode;
          Debug.Assert(recipeNode != null, "recipeNode != null");
          virtIndex2Recipe.Add(inserted.VirtualIndex, recipeNode.Recipe);
        }
        foreach (IDiffGenericListMemberNode deleted in deletions)
        {
          virtIndex2Recipe.Remove(deleted.VirtualIndex);
        }
      }

      if (isDefinitionRecipeList)
      {
        while (recipeDefinition.Recipes.Count > 0)
        {
          IRecipe removed = recipeDefinition.Recipes[0];
          recipeDefinition.Recipes.Remove(removed);
        }

        //Add our new recipes
        foreach (IRecipe2 recipe in virtIndex2Recipe.Values)
        {
          // A recipe already in the definition is added back as the same object; any other recipe
          // is replaced by a new one created from its name alone, so its values are not copied.
          if (recipeObjects.Contains(recipe))
          {
            recipeDefinition.Recipes.Add(recipe);
          }
          else
          {
            IRecipe newRecipe = recipeDefinition.CreateRecipe(recipe.Name);
            recipeDefinition.Recipes.Add(newRecipe);
          }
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
    /// Every recipe in the definition must have a matching child node, because DeriveVirtualIndex
    /// throws otherwise; a repeated key makes Add throw.
    /// </summary>
    private void InsertRecipesAtVirtualIndex(IRecipeDefinitionObject recipeDefinition, SortedList<int, IRecipe2> virtIndex2Recipe)
    {
      Debug.Assert(null != recipeDefinition, "recipeDefinition != null");
      Debug.Assert(null != virtIndex2Recipe, "virtIndex2Recipe != null");

      foreach (IRecipe2 recipe in recipeDefinition.Recipes)
      {
        int nVirtualIndex = DeriveVirtualIndex(recipe);
        Debug.Assert(!virtIndex2Recipe.ContainsKey(nVirtualIndex), "!virtIndex2Recipe.ContainsKey(index)");
        virtIndex2Recipe.Add(nVirtualIndex, recipe);
      }
    }

    /// <summary>
    /// Children are matched by recipe id and are all expected to be RecipeDiffNode; an id with no
    /// matching child throws InvalidOperationException.
    /// </summary>
    private int DeriveVirtualIndex(IRecipe2 recipe)
    {
      Debug.Assert(null != recipe, "recipe != null");
      for (int childIndex = 0; childIndex < ChildNodes.Count; childIndex++)
      {
        RecipeDiffNode recipeNode = ChildNodes[childIndex] as RecipeDiffNode;
        Debug.Assert(recipeNode != null, "recipeNode != null");
        if (recipeNode.Recipe.Id == recipe.Id)
        {
          return recipeNode.VirtualIndex;
        }
      }
      Debug.Fail("Unexpected recipe for deriving virtual index");
      throw new System.InvalidOperationException("Unexpected recipe for deriving virtual index");
    }
  }
}
