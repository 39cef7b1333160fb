using System;
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    public static class ExpressionAPI
    {
        /// <summary>
        /// Checks that the formula parses, refers only to the allowed names and evaluates (every
        /// name taken as 1).
        /// </summary>
        /// <exception cref="ArgumentNullException">No formula.</exception>
        /// <exception cref="ExpressionFormatException">Result says what is wrong.</exception>
        public static void ValidateExpressionSyntax(string expression, List<string> allowedIdentifiers, string applicationName)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            // Parse throws syntax errors as they are, each with its own result.
            ParsedExpression parsed = ParsedExpression.Parse(expression, CreateFunctions());
            foreach (string parameter in parsed.Parameters)
            {
                // With no list, every parameter is rejected. Only the first bad name is reported,
                // and names are compared case-sensitively.
                if (allowedIdentifiers == null || !allowedIdentifiers.Contains(parameter))
                {
                    ExpressionFormatException exception = new ExpressionFormatException(
                        string.Format("'{0}' is no value of {1}", parameter, applicationName), ExpressionExceptionResult.InvalidNaming);
                    exception.Data["Parameter"] = parameter;
                    exception.Data["Application"] = applicationName;
                    throw exception;
                }
            }

            try
            {
                // This catches failures that parsing can't see, such as a function throwing for
                // its arguments. Division by zero gives infinity rather than an exception, so it
                // passes.
                parsed.Evaluate(name => 1d);
            }
            catch (Exception e)
            {
                throw new ExpressionFormatException(e.Message, ExpressionExceptionResult.EvaluationFailure);
            }
        }

        internal static IDictionary<string, Func<object[], object>> CreateFunctions()
        {
            // Each call builds a new dictionary whose names ignore case like the built-ins, so a
            // caller may change it freely.
            Dictionary<string, Func<object[], object>> functions = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
            using (ExpressionFactory factory = new ExpressionFactory())
            {
                factory.AddVisitor(new ExpressionExpansionPack());
                factory.CopyFunctionsTo(functions);
            }
            return functions;
        }
    }
}
