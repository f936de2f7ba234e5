/*
 * Represents one recipe as a node in the generic diff tree, shown by its name. A node is built
 * either as a plain recipe entry, or as an entry under a recipe variable that holds one child
 * value node for that variable. The ChildOfVariableNode flag decides how flat comparison works:
 * under a variable only names are compared, elsewhere the names, the value counts and each value's
 * type and text must all match. VirtualIndex holds a position set from outside, and
 * RecipesDiffNode uses it to order recipes.
 */
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.RecipeManObject;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  internal sealed class RecipeDiffNode : IconStringDiffNode, IDiffGenericListMemberNode, IDiffGenericNodeWithSimpleValue
  {
    private readonly IDiffGenericModificationsTable _modificationsTable;
    private IRecipe2 _recipe;
    private bool _bChildOfVariableNode;
    /// <summary>
    /// -1 means no position has been set yet; RecipesDiffNode.DeriveVirtualIndex returns this value
    /// as the sort key of the recipe.
    /// </summary>
    private int _virtualIndex = -1;

    /// <summary>
    /// The base initializer reads recipe.Name before the asserts run, so a null recipe throws there
    /// rather than reaching the assert.
    /// </summary>
    internal RecipeDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipe2 recipe, bool bChildOfVariableNode) : base(provider, recipe.Name, null)
    {
      Debug.Assert((modificationsTable != null), "modificationsTable != null");
      Debug.Assert((recipe != null), "recipe != null");

      _modificationsTable = modificationsTable;
      _recipe = recipe;
      _bChildOfVariableNode = bChildOfVariableNode;
    }

    /// <summary>
    /// RecipeVariableDiffNode passes a RecipeValueNode as node, and code elsewhere reads it back as
    /// ChildNodes[0]; a null node leaves the recipe with no children.
    /// </summary>
    internal RecipeDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipe2 recipe, IDiffGenericNode node, bool bChildOfVariableNode) : base(provider, recipe.Name, null)
    {
      Debug.Assert((modificationsTable != null), "modificationsTable != null");
      Debug.Assert((recipe != null), "recipe != null");

      _modificationsTable = modificationsTable;
      _recipe = recipe;
      if (node != null)
      {
        AddChild(node);
      }

      _bChildOfVariableNode = bChildOfVariableNode;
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

    public void AssignValue(IObject modifiableObject, object value)
    {
      
    }

    internal bool ChildOfVariableNode
    {
      get
      {
        return _bChildOfVariableNode;
      }
    }

    public override bool EqualsFlat(IDiffGenericNode other_)
    {
      RecipeDiffNode other = other_ as RecipeDiffNode;
      if (other == null)
      {
        return false;
      }
      // Under a variable the values are compared by the RecipeValueNode child, so here only names
      // matter; for example, recipes "A" and "A" are equal even if their values differ.
      if (_bChildOfVariableNode)
      {
        return (_recipe.Name == other._recipe.Name);
      }
      else {

        // The value loop can only return false; when all values match, the result is decided by
        // name, and recipes with a different number of values differ.
        if (_recipe.Name == other._recipe.Name && _recipe.RecipeValues.Length == other._recipe.RecipeValues.Length)
        {
          for (int i = 0; i < _recipe.RecipeValues.Length; i++)
          {
            // Values are matched by type and by ToString text, not by reference; two distinct
            // values of the same type whose text is "5" count as equal.
            if (_recipe.RecipeValues[i].Type != other._recipe.RecipeValues[i].Type ||
              _recipe.RecipeValues[i].Value.ToString() != other._recipe.RecipeValues[i].Value.ToString())
            {
              return false;
            }
          }
        }
        return (_recipe.Name == other._recipe.Name && _recipe.RecipeValues.Length == other._recipe.RecipeValues.Length);
      }
    }

    public override string GetString()
    {
      return _recipe.Name;
    }

    public IRecipe2 Recipe
    {
      get
      {
        return _recipe;
      }
    }

    /// <summary>
    /// Value that may be used to set the name.
    /// </summary>
    public object Value
    {
      get
      {
        // Returns the same text as GetString, so the simple value of this node is the recipe name.
        return (_recipe.Name);
      }
    }
  }
}
