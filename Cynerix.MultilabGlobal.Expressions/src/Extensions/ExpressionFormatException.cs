using System;

namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    /// <summary>
    /// A formula was rejected; Result says why, Data["Parameter"] and Data["Application"] name the
    /// parameter and application concerned where there is one.
    /// </summary>
    [Serializable]
    public class ExpressionFormatException : EvaluationException
    {
        public ExpressionFormatException(string message, ExpressionExceptionResult result)
            : base(message)
        {
            Result = result;
        }

        public ExpressionExceptionResult Result { get; private set; }
    }
}
