/*
 * Builds the diff-tree subtree for one recipe variable and captures the variable's data for
 * rebuilding the variable list. The node constructor adds five setting rows (type, name, comment,
 * minimum, maximum). It then adds a Recipes group that holds, for each recipe, a RecipeDiffNode
 * marked as a child of a variable, whose only child is that recipe's value at this variable's
 * position. RecipeVariableInformationDiff captures a variable together with its per-recipe name
 * and value pairs, taken either from such a node tree or straight from a definition, and
 * RecipeVariablesDiffNode uses it when it reorders variables.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.RecipeManObject;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.RecipeManEditor
{
  internal sealed class RecipeVariableDiffNode : IconStringDiffNode, IDiffGenericListMemberNode, IDiffGenericNodeWithSimpleValue
  {
    private readonly IDiffGenericModificationsTable _modificationsTable;

    private IRecipeVariable3 _recipeVariable;

    /// <summary>
    /// -1 until set from outside; RecipeVariablesDiffNode uses this value as the variable's key
    /// when it rebuilds the list in order.
    /// </summary>
    private int _virtualIndex = -1;

    internal RecipeVariableDiffNode(IDiffGenericContentProviderBase provider, IDiffGenericModificationsTable modificationsTable, IRecipeDefinitionObject rdo, IRecipeVariable3 rv) : base(provider, rv.VariableName, Icons.VarSmall)
    {
      Debug.Assert((modificationsTable != null), "modificationsTable != null");
      Debug.Assert((rdo != null), "rdo != null");
      Debug.Assert((rv != null), "rv != null");

      _modificationsTable = modificationsTable;
      _recipeVariable = rv;

      // The labels of the five setting rows come from resources, and each row wraps a node that
      // reads one property of rv.
      string type = PELTELOR.ElreVia.RecipeManEditor.Strings.Type;
      string name = PELTELOR.ElreVia.RecipeManEditor.Strings.Name;
      string comment = PELTELOR.ElreVia.RecipeManEditor.Strings.Comment;
      string minVal = PELTELOR.ElreVia.RecipeManEditor.Strings.MinVal;
      string maxVal = PELTELOR.ElreVia.RecipeManEditor.Strings.MaxVal;

      var typeNode = new RecipeVariableTypeNode(provider, modificationsTable, rv);
      AddChild(new SettingDiffNode(provider, modificationsTable, type, typeNode));

      var nameNode = new RecipeVariableNameNode(provider, modificationsTable, rv);
      AddChild(new SettingDiffNode(provider, modificationsTable, name, nameNode));

      var commentNode = new RecipeVariableCommentNode(provider, modificationsTable, rv);
      AddChild(new SettingDiffNode(provider, modificationsTable, comment, commentNode));

      var minNode = new RecipeVariableMinNode(provider, modificationsTable, rv);
      AddChild(new SettingDiffNode(provider, modificationsTable, minVal, (minNode)));

      var maxNode = new RecipeVariableMaxNode(provider, modificationsTable, rv);
      AddChild(new SettingDiffNode(provider, modificationsTable, maxVal, (maxNode)));

      var recipeVariableList = rdo.Variables;
      var recipeList = rdo.Recipes;

      // The variable's position in the list indexes every recipe's RecipeValues; for example, the
      // third variable gives index 2, and each recipe contributes RecipeValues[2].
      var index = recipeVariableList.IndexOf(_recipeVariable);
      Debug.Assert(index >= 0);
      var recipeNodes = new RecipesDiffNode(provider);
      RecipeValueNode recipeValue;
      bool hasAtLeastOneRecipeNode = false;
      foreach (IRecipe2 recipe in recipeList)
      {
        Debug.Assert(recipe.RecipeValues.Length > index);
        recipeValue = new RecipeValueNode(provider, modificationsTable, _recipeVariable, recipe, index, recipe.RecipeValues[index].Value);
        // Passing true makes the recipe node compare by name only, so value differences surface in
        // the RecipeValueNode child and not in the recipe row.
        recipeNodes.AddChild(new RecipeDiffNode(provider, modificationsTable, recipe, recipeValue, true));
        hasAtLeastOneRecipeNode = true;
      }
      // Without recipes, no empty Recipes group is added, so the subtree then holds only the five
      // setting rows.
      if (hasAtLeastOneRecipeNode)
      {
        AddChild(recipeNodes);
      }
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
    /// Sets the variable's name in the target definition, which is found by id. value is cast to
    /// string, so a non-string value throws InvalidCastException. The write goes through
    /// VariableNameInternal when IRecipeVariable4 is available, and through the public setter
    /// otherwise.
    /// </summary>
    public void AssignValue(IObject modifiableObject, object value)
    {
      IRecipeDefinitionObject recipeDefinition = modifiableObject as IRecipeDefinitionObject;
      Debug.Assert((null != recipeDefinition), "recipeDefinition != null");
      IRecipeVariableList2 recipeVariableList = recipeDefinition.Variables as IRecipeVariableList2;
      Debug.Assert((null != recipeVariableList), "recipeVariableList != null");
      IRecipeVariable3 recipeVariable = recipeVariableList.GetVariableById(_recipeVariable.Id);
      Debug.Assert((null != recipeVariable), "recipeVariable != null");

      IRecipeVariable4 recipeVariableModifier = recipeVariable as IRecipeVariable4;
      if (null != recipeVariableModifier)
      {
        recipeVariableModifier.VariableNameInternal = (string)value;
      }
      else
      {
        recipeVariable.VariableName = (string)value;
      }
    }

    public override bool EqualsFlat(IDiffGenericNode other_)
    {
      RecipeVariableDiffNode other = other_ as RecipeVariableDiffNode;
      if (other == null)
      {
        return false;
      }
      // Flat equality is by name only, so the same variable (same id) with a new name does not
      // flat-match its old version.
      return _recipeVariable.VariableName == other._recipeVariable.VariableName;
    }

    public override string GetString()
    {
      return _recipeVariable.VariableName;
    }

    public IRecipeVariable3 RecipeVariable
    {
      get
      {
        return _recipeVariable;
      }
    }

    /// <summary>
    /// Value that may be used to set the name.
    /// </summary>
    public object Value
    {
      get
      {
        return (_recipeVariable.VariableName);
      }
    }
  }

  /// <summary>
  /// Captures a variable and a list of recipe name and value text pairs, so the values can be
  /// written back after the variable is removed and reinserted elsewhere in the list.
  /// </summary>
  class RecipeVariableInformationDiff
  {
    
    #region Constructors

    /// <summary>
    /// Reads values from the node tree rather than from a definition, which lets inserted variables
    /// carry their per-recipe values.
    /// </summary>
    internal RecipeVariableInformationDiff(RecipeVariableDiffNode node)
    {
      Debug.Assert(null != node);
      _variable = node.RecipeVariable;
      List<RecipeNameAndValue> pRecipeValuesList = new List<RecipeNameAndValue>();

      // Only the Recipes group is read and the setting rows are skipped; each RecipeDiffNode's
      // first child is taken as its value node, matching the layout the node constructor builds.
      foreach (IDiffGenericNode pNode in node.ChildNodes)
      {
        // only if node is a recipesdiffnode we take the recipe values
        if (pNode is RecipesDiffNode)
        {
          // each recipe value node we add to our recipe values list.
          foreach (RecipeDiffNode pContainsValueNode in pNode.ChildNodes)
          {
            RecipeValueNode pValueNode = pContainsValueNode.ChildNodes[0] as RecipeValueNode;
            // This uses the value captured when the node was built, not any accepted value from
            // the modifications table.
            pRecipeValuesList.Add(new RecipeNameAndValue(pContainsValueNode.GetString(), pValueNode.Value.ToString()));
          }
        }
      }
      _recipeValues = pRecipeValuesList.ToArray();
    }

    /// <summary>
    /// Reads values directly from the definition at the variable's current position, giving one
    /// pair per recipe in list order.
    /// </summary>
    internal RecipeVariableInformationDiff(IRecipeDefinitionObject rdo, IRecipeVariable3 recipeVar)
    {
      Debug.Assert(null != rdo);
      Debug.Assert(null != recipeVar);
      IRecipeVariableList recipeVariableList = rdo.Variables;
      IRecipeList recipeList = rdo.Recipes;
      int index = recipeVariableList.IndexOf(recipeVar);
      Debug.Assert(index >= 0);
      _variable = recipeVar;
      List<RecipeNameAndValue> valuesAsList = new List<RecipeNameAndValue>();
      foreach(IRecipe recipe in recipeList)
      {
        Debug.Assert(recipe.RecipeValues.Length > index);
        // Add the recipe name and variable value to our recipe values list
        valuesAsList.Add(new RecipeNameAndValue(recipe.Name, recipe.RecipeValues[index].Value.ToString()));
      }
      _recipeValues = valuesAsList.ToArray();
    }

    #endregion
    #region Properties

    public IRecipeVariable3 Variable
    {
      get
      {
        return _variable;
      }
    }

    public RecipeNameAndValue[] RecipeValues
    {
      get
      {
        return _recipeValues;
      }
    }

    #endregion
    #region Fields

    private IRecipeVariable3 _variable;
    /// <summary>
    /// One entry per recipe; the recipe name is what later matches each value back to a recipe.
    /// </summary>
    private RecipeNameAndValue[] _recipeValues;
    #endregion
  }
}
