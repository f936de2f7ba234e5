/*
 * Evaluates a literal expression to an int through the global signature scope, and throws
 * OverflowException when the literal does not fit.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Diagnostics;

namespace PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation
{
    /// <summary>
    /// Literals
    /// </summary>
    internal class IntegerLiteralEvaluator : IExpressionEvaluator
    {
        #region IExpressionEvaluator Members
        public int GetValue(IExpression expr, Guid guidOwningObject)
        {
            Debug.Assert(expr as ILiteralExpression != null, "No ILiteralExpression passed");

            IScope globalSc = APEnvironment.LanguageModelMgr.GlobalSignatures(false);

            ILiteralValue lv = expr.Literal(globalSc);
            bool isOverflow = false;
            // GetInt reports overflow through its out flag rather than by throwing, so the flag
            // must be checked here.
            int literalValue = lv.GetInt(out isOverflow);
            if (isOverflow)
            {
                // The expression's ToString becomes the exception message.
                throw new OverflowException(expr.ToString());
            }
            return literalValue;
        }
        #endregion
    }
}
