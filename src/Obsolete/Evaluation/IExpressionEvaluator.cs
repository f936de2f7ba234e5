/*
 * Evaluates an expression to an int, given the GUID of the object owning it.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
namespace PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation
{
    internal interface IExpressionEvaluator
    {
        int GetValue(IExpression expr, Guid guidOwningObject);
    }
}
