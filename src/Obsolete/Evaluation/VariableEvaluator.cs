/*
 * Evaluates a named constant to an int. It resolves the name in the precompile context for the
 * owning object, then searches the constants of the first resolved signature for that name. The
 * matching constant's initial expression is evaluated recursively through the factory.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Diagnostics;


namespace PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation
{
    internal class VariableEvaluator : IExpressionEvaluator
    {
        #region IExpressionEvaluator Members
        public int GetValue(IExpression expr, Guid guidOwningObject)
        {
            Debug.Assert(expr as IVariableExpression != null, "No IVariableExpression passed");
            IVariableExpression varExpr = expr as IVariableExpression;
            IIdentifierInfo[] identifierInfos = APEnvironment.LanguageModelMgr.GetPrecompileContext(Guid.Empty).GetIdentifierInfo(guidOwningObject, varExpr.Name);

            // Only the first identifier info's signature is searched.
            IVariable[] constants = identifierInfos[0].Signature.Constant;
            bool found = false;

            int i = 0;
            while (!found && i < constants.Length)
            {
                // Case-insensitive match, as names are in the language. When no constant has this
                // name, the result is 0.
                if (constants[i].Name.Equals(varExpr.Name, StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                }
                else
                {
                    i++;
                }
            }
            int exprEval = 0;
            if (found)
            {
                // i still indexes the matched constant, because the loop stops incrementing once
                // found is set.
                IExpression initExpr = identifierInfos[0].Signature.Constant[i].Initial;
                // Recursion lets a constant defined through other constants resolve. For example,
                // A := B * 2 with B := 3 goes through the operator and variable evaluators and
                // gives 6.
                exprEval = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(initExpr).GetValue(initExpr, guidOwningObject);
            }
            return exprEval;
        }
        #endregion
    }
}
