using System;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    public static class ExpressionExceptions
    {
        /// <summary>
        /// The reason a formula check or evaluation failed with the exception.
        /// </summary>
        public static ExpressionExceptionResult GetResult(Exception exception)
        {
            if (exception == null)
                return ExpressionExceptionResult.Success;
            // This is checked first, so the result the exception carries is kept rather than one
            // derived from its type.
            if (exception is ExpressionFormatException)
                return ((ExpressionFormatException)exception).Result;
            if (exception is ArgumentNullException)
                return ExpressionExceptionResult.ArgumentNull;
            if (exception is InvalidCastException || exception is FormatException)
                return ExpressionExceptionResult.InvalidCast;
            // ArithmeticException also covers DivideByZeroException and OverflowException.
            if (exception is EvaluationException || exception is ArithmeticException)
                return ExpressionExceptionResult.EvaluationFailure;
            return ExpressionExceptionResult.Unspecified;
        }
    }
}
