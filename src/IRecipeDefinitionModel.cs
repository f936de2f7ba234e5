/*
 * Contract for a tree-table model that shows a recipe definition's variables and recipes, filled
 * by Load from a definition and its online access object. After loading, callers can add, remove
 * or refresh single variable nodes, switch the online mode, and start monitoring for a given set
 * of nodes. Listeners learn of changes through separate events for all values, a variable, a
 * recipe, an added variable and a removed variable.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.RecipeManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    internal interface IRecipeDefinitionModel : ITreeTableModel
    {
        void Load(IRecipeDefinitionObject definition, IRecipeDefinitionOnlineAccess onlineAccess);
        void BeginUpdate();
        void EndUpdate();
        void AddVariableNode(IRecipeVariable3 var, IRecipeVariableList varList, IRecipeList recipes, int iIndex);
        void RemoveVariableNode(int id);
        void EnableMonitoring(ICollection<ITreeTableNode> newlyEnabledNodes);
        void UpdateRecipeVariable(IRecipeVariable3 variable, IRecipeVariableList varList, IRecipeList recipes);
        void UpdateOnlineMode(IRecipeDefinitionObject definition, IRecipeDefinitionOnlineAccess onlineAccess);

        event EventHandler AllValuesChanged;
        event EventHandler VariableChanged;
        event EventHandler RecipeChanged;
        event EventHandler VariableAdded;
        event EventHandler VariableRemoved;
    }
}
