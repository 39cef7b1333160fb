using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Expressions.Extensions;
using Xunit;

namespace Cynerix.MultilabGlobal.Expressions.Tests
{
    public class ExpressionTests
    {
        [Fact]
        public void PostCalculationEvaluatesFormulasOverResultsAndOtherFormulas()
        {
            // As the post calculator feeds it: results keyed by evaluation type id (en-US text),
            // named inputs, and formulas that may use each other.
            var expressions = new[]
            {
                new KeyValuePair<string, string>("12", "1500.5000000000000000"),
                new KeyValuePair<string, string>("Digital_Input_1", "2"),
                new KeyValuePair<string, string>("40", "[12] / 100 + ln(exp([Digital_Input_1]))"),
                new KeyValuePair<string, string>("41", "[40] * 2 ^ 2"),
                new KeyValuePair<string, string>("42", "if([12] > 1600, 1)"),
                new KeyValuePair<string, string>("43", "[99] + 1"),
                new KeyValuePair<string, string>("44", "[12] +* 2"),
                new KeyValuePair<string, string>("45", "[43] * 2"),
            };

            KeyValuePair<string, object>[] results;
            using (var factory = new ExpressionFactory())
            {
                factory.AddVisitor(new ExpressionExpansionPack());
                // The results are read by key below, so the order they come back in does not
                // matter.
                results = new ExpressionEvaluator().EvaluateExpressions(factory, expressions);
            }
            var byKey = results.ToDictionary(r => r.Key, r => r.Value);

            // 1500.5 / 100 + ln(exp(2)) = 15.005 + 2 = 17.005.
            Assert.Equal(17.005, (double)byKey["40"], 9);
            // 17.005 * 2 ^ 2 = 68.02, so ^ binds tighter than *.
            Assert.Equal(68.02, (double)byKey["41"], 9);
            // 1500.5 is not above 1600, and an if without a second value gives false.
            Assert.Equal(false, byKey["42"]);
            // [99] is not among the inputs.
            Assert.Equal(ExpressionEvaluator.EvaluationResultCodes.ReferenceError, byKey["43"]);
            Assert.Equal(ExpressionEvaluator.EvaluationResultCodes.FormattingError, byKey["44"]);
            // A formula built on a failed one reports ReferenceError too.
            Assert.Equal(ExpressionEvaluator.EvaluationResultCodes.ReferenceError, byKey["45"]);
        }

        [Fact]
        public void FormulaTestRunAndParameters()
        {
            double result;
            Assert.True("max([a], [b]) - abs(-2) * sqrt([a])".EvaluateExpression(new Dictionary<string, double> { { "a", 4 }, { "b", 9 } }, out result));
            // max(4, 9) - abs(-2) * sqrt(4) = 9 - 2 * 2 = 5.
            Assert.Equal(5, result);
            // a = 4 fails the condition, so no number results and the call returns false.
            Assert.False("if([a] >= 5 and not ([a] = 7), [a])".EvaluateExpression(new Dictionary<string, double> { { "a", 4 } }, out result));
            // Each name is listed once, in order of first use; the repeated T appears once.
            Assert.Equal(new[] { "T", "12" }, "[T] * 2 + [12] - [T]".ParseExpressionParameters());
            // A formula that cannot be parsed yields no parameters rather than throwing.
            Assert.Empty("[T] * (".ParseExpressionParameters());
        }

        /// <summary>
        /// T is the only allowed name. An unknown name, a missing operand, empty brackets and an
        /// unknown function each map to their own result.
        /// </summary>
        [Theory]
        [InlineData("[T] * 2", ExpressionExceptionResult.Success)]
        [InlineData("[X] * 2", ExpressionExceptionResult.InvalidNaming)]
        [InlineData("[T] * ", ExpressionExceptionResult.InvalidFormat)]
        [InlineData("[] * 2", ExpressionExceptionResult.InvalidParameterSyntax)]
        [InlineData("foo([T])", ExpressionExceptionResult.InvalidFormat)]
        [InlineData(null, ExpressionExceptionResult.ArgumentNull)]
        public void SyntaxValidation(string formula, ExpressionExceptionResult expected)
        {
            ExpressionExceptionResult result = ExpressionExceptionResult.Success;
            try
            {
                ExpressionAPI.ValidateExpressionSyntax(formula, new List<string> { "T" }, "Carbon");
            }
            catch (System.Exception e)
            {
                result = ExpressionExceptions.GetResult(e);
            }
            Assert.Equal(expected, result);
        }

        [Fact]
        public void FormulaReferringToItselfIsRejected()
        {
            var e = Assert.Throws<ExpressionFormatException>(() => new ExpressionEvaluator().ParseParameters(new KeyValuePair<string, string>("C", "[C] + 1")));
            Assert.Equal(ExpressionExceptionResult.SelfReference, e.Result);
        }
    }
}
