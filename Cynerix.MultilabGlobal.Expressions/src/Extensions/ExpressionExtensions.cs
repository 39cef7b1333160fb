using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The names a formula refers to; none while the text is not yet a complete formula.
        /// </summary>
        public static string[] ParseExpressionParameters(this string expression)
        {
            try
            {
                return ParsedExpression.Parse(expression, ExpressionAPI.CreateFunctions()).Parameters.ToArray();
            }
            catch (ExpressionFormatException)
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Evaluates the formula with the given values. False when its condition did not hold.
        /// </summary>
        /// <exception cref="ExpressionFormatException">The formula does not parse, or a value is missing (MissingParameter).</exception>
        public static bool EvaluateExpression(this string expression, IDictionary<string, double> values, out double result)
        {
            ParsedExpression parsed = ParsedExpression.Parse(expression, ExpressionAPI.CreateFunctions());
            object value = parsed.Evaluate(name =>
            {
                double v;
                if (values == null || !values.TryGetValue(name, out v))
                {
                    ExpressionFormatException exception = new ExpressionFormatException("No value for " + name, ExpressionExceptionResult.MissingParameter);
                    exception.Data["Parameter"] = name;
                    throw exception;
                }
                return v;
            });

            if (value is bool)
            {
                result = (bool)value ? 1d : 0d;
                return (bool)value;
            }

            result = ParsedExpression.Num(value);
            return true;
        }
    }
}
