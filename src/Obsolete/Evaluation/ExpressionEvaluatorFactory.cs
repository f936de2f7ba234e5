/*
 * Lazily created singleton that maps expression interface types to evaluator classes and builds an
 * evaluator for a given expression. A lookup scans the registered interfaces, takes the first one
 * the expression's runtime type implements, and creates a new instance of the mapped class with
 * its parameterless constructor.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Collections;


namespace PELTELOR.ElreVia.RecipeManEditor.Obsolete.Evaluation
{
    internal sealed class ExpressionEvaluatorFactory
    {
        static ExpressionEvaluatorFactory _instance;

        Hashtable expressionEvaluatorMappings;

        private ExpressionEvaluatorFactory()
        {
            expressionEvaluatorMappings = new Hashtable();

            // Every literal is routed to the integer evaluator, so literals are read only as ints.
            expressionEvaluatorMappings.Add(typeof(ILiteralExpression), typeof(IntegerLiteralEvaluator));
            expressionEvaluatorMappings.Add(typeof(IVariableExpression), typeof(VariableEvaluator));
            expressionEvaluatorMappings.Add(typeof(IOperatorExpression), typeof(OperatorExpressionEvaluator));
        }

        internal static ExpressionEvaluatorFactory Instance
        { 
            get
            {
                // Built on first access, with no locking.
                if( null == _instance)
                {
                    _instance =  new ExpressionEvaluatorFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        ///  go through all class types and look for an interface type in the class hierachy
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        private Type GetByInterfaceType(object expr)
        {
            Type interfaceKey = null;
            // Returns null when the expression implements none of the registered interfaces.
            foreach (Type t in expressionEvaluatorMappings.Keys)
            {
                if (null != t && t.IsAssignableFrom(expr.GetType()))
                {
                    interfaceKey = t;
                    break;
                }
            }
            return interfaceKey;
        }

        /// <summary>
        /// Build and return one evaluator instance
        /// 
        /// </summary>
        /// <returns>IExpressionEvaluator for the type of the expression</returns>
        internal IExpressionEvaluator GetExpressionEvaluator(IExpression expr)
        {
            Type interfaceType = GetByInterfaceType(expr);
            // A new evaluator is created on each call. When no interface matched, indexing the
            // Hashtable with a null key throws ArgumentNullException.
            return (Activator.CreateInstance(expressionEvaluatorMappings[interfaceType] as System.Type) as IExpressionEvaluator);
        }
    }
}
