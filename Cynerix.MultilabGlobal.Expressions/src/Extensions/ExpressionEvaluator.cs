using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    /// <summary>
    /// Evaluates a set of named formulas that may refer to each other and to named values.
    /// </summary>
    public class ExpressionEvaluator
    {
        public enum EvaluationResultCodes
        {
            /// <summary>The formula could not be parsed or evaluated.</summary>
            FormattingError,

            /// <summary>The formula refers to a name that has no value (unknown, failed or circular).</summary>
            ReferenceError
        }

        /// <summary>
        /// The names the formula (Value) refers to.
        /// </summary>
        /// <exception cref="ExpressionFormatException">Invalid formula, or one that refers to its own name (Key).</exception>
        public string[] ParseParameters(KeyValuePair<string, string> expression)
        {
            ParsedExpression parsed = ParsedExpression.Parse(expression.Value);
            if (parsed.Parameters.Contains(expression.Key))
            {
                ExpressionFormatException exception = new ExpressionFormatException(
                    "The formula refers to itself: " + expression.Key, ExpressionExceptionResult.SelfReference);
                exception.Data["Parameter"] = expression.Key;
                throw exception;
            }
            return parsed.Parameters.ToArray();
        }

        /// <summary>
        /// The value of every name: a double or bool, false for a formula whose condition did not
        /// hold, or an EvaluationResultCodes member when it could not be computed. A value is given as
        /// a formula too (a number text such as "1.5").
        /// </summary>
        public KeyValuePair<string, object>[] EvaluateExpressions(ExpressionFactory factory, KeyValuePair<string, string>[] expressions)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> expression in expressions)
                texts[expression.Key] = expression.Value;

            Dictionary<string, object> results = new Dictionary<string, object>();
            HashSet<string> evaluating = new HashSet<string>();
            return texts.Keys.Select(k => new KeyValuePair<string, object>(k, Resolve(k, factory, texts, results, evaluating))).ToArray();
        }

        private static object Resolve(string name, ExpressionFactory factory, Dictionary<string, string> texts,
                                      Dictionary<string, object> results, HashSet<string> evaluating)
        {
            object result;
            if (results.TryGetValue(name, out result))
                return result;
            if (!texts.ContainsKey(name) || !evaluating.Add(name))
                return EvaluationResultCodes.ReferenceError;

            try
            {
                ParsedExpression parsed = factory.Create(texts[name]);
                result = parsed.Evaluate(parameter =>
                {
                    object value = Resolve(parameter, factory, texts, results, evaluating);
                    if (value is EvaluationResultCodes)
                        throw new MissingReferenceException();
                    return value;
                });
            }
            catch (MissingReferenceException)
            {
                result = EvaluationResultCodes.ReferenceError;
            }
            catch (Exception)
            {
                result = EvaluationResultCodes.FormattingError;
            }

            evaluating.Remove(name);
            results[name] = result;
            return result;
        }

        private class MissingReferenceException : Exception
        {
        }
    }
}
