/*
 * Pairs a variable name with its language-model type.
 */
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    public interface IRecipeVarTypeInfo
    {
        IType Type { get; }
        string VariableName { get; }
    }
}
