using System;

namespace Cynerix.MultilabGlobal.Expressions
{
    /// <summary>
    /// A formula could not be parsed or evaluated.
    /// </summary>
    [Serializable]
    public class EvaluationException : Exception
    {
        public EvaluationException(string message)
            : base(message)
        {
        }

        public EvaluationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
