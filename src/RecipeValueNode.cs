/*
 * Represents the value that one recipe holds for one recipe variable, as the leaf under a
 * RecipeDiffNode. Its displayed text, and so its flat equality, comes from the value that the
 * modifications table has accepted for this node, or else from the value captured at construction.
 * AssignValue writes a value back into a target recipe definition: it finds the variable by id and
 * each recipe by name.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.RecipeManObject;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  internal sealed class RecipeValueNode : RecipeManagerDiffNodeBase, IDiffGenericNodeWithSimpleValue
  {
    private readonly IDiffGenericModificationsTable _modificationsTable;

    private IRecipeVariable3 _recipeVariable;
    private IRecipe _recipe;
    private int _iIndex;
    private object _value;

    /// <summary>
    /// Two value nodes may be accepted together when their recipes share a name; the variable and
    /// the values are not considered.
    /// </summary>
    internal static bool CanAcceptSingle(RecipeValueNode left, RecipeValueNode right)
    {
      return left._recipe.Name == right._recipe.Name;
    }

    internal RecipeValueNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeVariable3 recipeVariable, IRecipe recipe, int iIndex, object value) : base(provider)
    {
      _modificationsTable = modificationsTable;
      _recipeVariable = recipeVariable;
      _recipe = recipe;
      _iIndex = iIndex;
      _value = value;
    }

    public override bool EqualsFlat(IDiffGenericNode other_)
    {
      RecipeValueNode other = other_ as RecipeValueNode;
      if (other == null)
      {
        return false;
      }
      // Both sides go through GetString, so once the table holds an accepted value for a node, the
      // comparison uses that value instead of the original.
      return GetString() == other.GetString();
    }

    public override string GetString()
    {
      object effectiveAcceptValue;
      if (_modificationsTable.TryGetAcceptValue(this, out effectiveAcceptValue))
      {
        return GetString(effectiveAcceptValue);
      }
      else
      {
        return GetString(_value);
      }
    }

    private string GetString(object effectiveValue)
    {
      // A null value shows as an empty string, so a null value and an empty string value compare
      // equal.
      if(null == effectiveValue)
      {
        return "";
      }
      return effectiveValue.ToString();
    }

    public void AssignValue(IObject modifiableObject, object value)
    {
      IRecipeDefinitionObject recipeDefinition = modifiableObject as IRecipeDefinitionObject;
      Debug.Assert((null != recipeDefinition), "recipeDefinition != null");
      IRecipeVariableList2 recipeVariableList = recipeDefinition.Variables as IRecipeVariableList2;
      Debug.Assert((null != recipeVariableList), "recipeVariableList != null");
      // The variable is looked up by id in the target definition, not taken from the captured
      // object; its position there selects the slot in every recipe's RecipeValues.
      IRecipeVariable3 recipeVariable = recipeVariableList.GetVariableById(_recipeVariable.Id);
      Debug.Assert((null != recipeVariable), "recipeVariable != null");
      IRecipeList recipeList = recipeDefinition.Recipes;

      int iIndex = recipeVariableList.IndexOf(recipeVariable);
      Debug.Assert(iIndex >= 0);
      foreach (IRecipe recipe in recipeList)
      {
        Debug.Assert(recipe.RecipeValues.Length > iIndex);
        // Every recipe with a matching name receives the value as text, so recipes with duplicate
        // names would all be overwritten; a null value throws at ToString.
        if (recipe.Name == _recipe.Name)
        {
          recipe.RecipeValues[iIndex].Value = value.ToString();
        }
      }
    }

    /// <summary>
    /// Value that may be used to set the value.
    /// </summary>
    public object Value
    {
      get
      {
        return _value;
      }
    }
  }
}
