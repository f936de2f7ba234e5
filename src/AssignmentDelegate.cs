/*
 * Callback type taking an IRecipeManObject and an untyped value to apply.
 */
using PELTELOR.ElreVia.RecipeManObject;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    internal delegate void AssignmentDelegate(IRecipeManObject rmo, object value);
}
