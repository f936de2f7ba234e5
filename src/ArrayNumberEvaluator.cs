/*
 * Reduces a constant integer expression tree to an int by choosing an evaluator for each node's
 * kind. The singleton factory maps the literal, variable and operator expression interfaces to
 * evaluator classes and creates a fresh evaluator per call. Evaluators call back into the factory
 * to evaluate child expressions or a constant's initial value, so evaluation recurses down the
 * tree. The owning object's Guid is passed unchanged through every level, and variable lookups use
 * it to resolve names.
 */
using System;
using System.Diagnostics;
using System.Collections;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    #region interface for the expression evaluators

    /// <summary>
    /// This interface will be used by all concrete expression evaluators.
    /// </summary>
    interface IExpressionEvaluator
    {
        /// <summary>
        /// Returns the integer value of the expression; the Guid identifies the object whose
        /// declarations resolve names.
        /// </summary>
        int GetValue(IExpression expr, System.Guid guidOwningObject);
    }

    #endregion

    #region Factory for Expression Evaluators (Singleton)

    /// <summary>
    /// This singleton generates concrete expression evaluators.
    /// </summary>
    internal sealed class ExpressionEvaluatorFactory
    {
        private static ExpressionEvaluatorFactory _instance;
        /// <summary>
        /// Keys are expression interface types and values are evaluator class types; it is filled
        /// once in the constructor.
        /// </summary>
        private Hashtable expressionEvaluatorMappings;

        /// <summary>
        /// This hashtable maps expression interface types to the appropriate concrete evaluator classes.
        /// </summary>
        private ExpressionEvaluatorFactory()
        {
            expressionEvaluatorMappings = new Hashtable();
            expressionEvaluatorMappings.Add(typeof(ILiteralExpression), typeof(IntegerLiteralEvaluator));
            expressionEvaluatorMappings.Add(typeof(IVariableExpression), typeof(VariableEvaluator));
            expressionEvaluatorMappings.Add(typeof(IOperatorExpression), typeof(OperatorExpressionEvaluator));
        }

        /// <summary>
        /// Creates the factory on first access and returns that same instance afterwards.
        /// </summary>
        internal static ExpressionEvaluatorFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExpressionEvaluatorFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the first mapped interface that the expression's runtime type implements, or
        /// null if there is none. Hashtable key order is not defined, so an expression implementing
        /// several mapped interfaces gets whichever is enumerated first.
        /// </summary>
        private Type GetByInterfaceType(object expr)
        {
            Type retType = null;

            foreach (Type t in expressionEvaluatorMappings.Keys)
            {
                if (t != null && t.IsAssignableFrom(expr.GetType()))
                {
                    retType = t;
                    break;
                }
            }

            return retType;
        }

        /// <summary>
        /// Creates a concrete expression evaluator for the passed expression.
        /// </summary>
        /// <param name="expr">Expression that needs to be processed by an expression evaluator</param>
        /// <returns>A concrete evaluator that matches the interface type of the expression</returns>
        internal IExpressionEvaluator GetExpressionEvaluator(IExpression expr)
        {
            Type interfaceType = GetByInterfaceType(expr);
            // A null interface type from the lookup makes the Hashtable indexer throw
            // ArgumentNullException.
            Type t = expressionEvaluatorMappings[interfaceType] as Type;
            // The evaluator type needs a public parameterless constructor; each call returns a new
            // evaluator.
            return Activator.CreateInstance(t) as IExpressionEvaluator;
        }
    }

    #endregion

    #region concrete evaluators

    internal class IntegerLiteralEvaluator : IExpressionEvaluator
    {
        public int GetValue(IExpression expr, System.Guid guidOwningObject)
        {
            Debug.Assert(expr is ILiteralExpression, "No ILiteralExpression passed");

            // The literal is interpreted against the global signatures scope.
            IScope scope = APEnvironment.LanguageModelMgr.GlobalSignatures(false);
            ILiteralValue value = expr.Literal(scope);
            bool bOverflow=false;
            int nValue = value.GetInt(ref bOverflow);
            // GetInt sets the flag when the literal overflows an int.
            if (bOverflow)
                throw new System.OverflowException(expr.ToString());
            return nValue;
        }
    }

    internal class VariableEvaluator : IExpressionEvaluator
    {
        public int GetValue(IExpression expr, System.Guid guidOwningObject)
        {
            Debug.Assert(expr is IVariableExpression, "No IVariableExpression passed");

            IVariableExpression varExpr = expr as IVariableExpression;
            IPreCompileContext context = APEnvironment.LanguageModelMgr.GetPrecompileContext(System.Guid.Empty);
            // Only the first identifier info is used; its signature holds the constants searched
            // below.
            IIdentifierInfo[] infos = context.GetIdentifierInfo(guidOwningObject, varExpr.Name);

            IVariable[] constants = infos[0].Signature.Constant;
            bool bFound = false;
            int constIndex = 0;
            // Linear search by name, ignoring case as the language does; the first matching constant wins.
            while (!bFound && constIndex < constants.Length)
            {
                if (constants[constIndex].Name.Equals(varExpr.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    bFound = true;
                }
                else
                {
                    constIndex++;
                }
            }

            // A name that matches no constant evaluates to 0 rather than failing.
            int numValue = 0;
            if (bFound)
            {
                IExpression expression = infos[0].Signature.Constant[constIndex].Initial;
                // The constant's initial value is evaluated recursively, so for a constant with
                // initial value 2*3 this goes through the operator evaluator and yields 6.
                numValue = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(expression).GetValue(expression, guidOwningObject);
            }

            return numValue;
        }
    }

    internal class OperatorExpressionEvaluator : IExpressionEvaluator
    {
        public int GetValue(IExpression expr, Guid guidOwningObject)
        {
            Debug.Assert(expr is IOperatorExpression, "No IOperatorExpression passed");

            IOperatorExpression opExpr = expr as IOperatorExpression;

            IExpression[] expressions = opExpr.Operands;
            int leftOp = 0, rightOp = 0;
            leftOp = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(expressions[0]).GetValue(expressions[0], guidOwningObject);
            // For a single-operand expression the right operand stays 0, so Subtract gives leftOp
            // - 0 and Multiply gives 0.
            if (expressions.Length > 1)
            {
                rightOp = ExpressionEvaluatorFactory.Instance.GetExpressionEvaluator(expressions[1]).GetValue(expressions[1], guidOwningObject);
            }


            int retValue = 0;

            switch (opExpr.Code)
            {
                case Operator.Add:
                    retValue = leftOp + rightOp;
                    break;

                case Operator.Subtract:
                    retValue = leftOp - rightOp;
                    break;

                case Operator.Multiply:
                    retValue = leftOp * rightOp;
                    break;

                // Any operator other than add, subtract and multiply throws, with the operator
                // code as the message.
                default:
                    throw new InvalidOperationException(opExpr.Code.ToString());
            }

            return retValue;
        }
    }

    #endregion
}
