/*
 * Enumerates structured node kinds, including array main and child nodes, structures, arrays and
 * recipe nodes, plus None and NotSet.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Reporting;
using System.CodeDom.Compiler;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    enum StructuredNodeType
    {
        None,
        ArrayMainNode,
        ArrayChildNode,
        NotSet,
        Structure,
        Array,
        structNode,
        recipeNode,
    }
}
