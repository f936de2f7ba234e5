/*
 * Evaluates an operator expression to an int. It evaluates its first one or two operands
 * recursively through the factory, then combines them by addition, subtraction or multiplication.
 * Any other operator throws InvalidOperationException.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Diagnostics;
namespace PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation
{
    internal class OperatorExpressionEvaluator : IExpressionEvaluator
    {
        #region IExpressionEvaluator Members
        public int GetValue(IExpression expr, Guid guidOwningObject)
        {
            Debug.Assert(expr as IOperatorExpression != null, "No IOperatorExpression passed");
            IOperatorExpression operatorExpr = expr as IOperatorExpression;
            IExpression[] operands = operatorExpr.Operands;
            // Operands past the second are ignored. An empty operand array throws
            // IndexOutOfRangeException here.
            int left = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(operands[0]).GetValue(operands[0], guidOwningObject);
            // With a single operand, right stays 0. Add and Sub then return left unchanged, and
            // Mul returns 0.
            int right = 0;
            if (operands.Length > 1)
            {
                right = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(operands[1]).GetValue(operands[1], guidOwningObject);

            }

            int exprEval = 0;
            switch (operatorExpr.Code)
            {
                case Operator.Add:
                    // Unless the build enables checked arithmetic, overflow wraps instead of
                    // throwing. For example, int.MaxValue + 1 gives int.MinValue.
                    exprEval = left + right;
                    break;
                case Operator.Sub:
                    exprEval = left - right;
                    break;
                case Operator.Mul:
                    exprEval = left * right;
                    break;
                default:
                    throw new InvalidOperationException(operatorExpr.Code.ToString());
            }
            return exprEval;
        }
        #endregion
    }
}
