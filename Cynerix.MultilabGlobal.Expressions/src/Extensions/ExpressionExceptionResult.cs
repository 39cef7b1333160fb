namespace Cynerix.MultilabGlobal.Expressions.Extensions
{
    /// <summary>
    /// Why a formula was rejected.
    /// </summary>
    public enum ExpressionExceptionResult
    {
        /// <summary>
        /// Success stands for no exception, and Unspecified for an exception GetResult doesn't
        /// recognise.
        /// </summary>
        Success,
        ArgumentNull,
        UnexpectedParameters,
        InvalidNaming,
        EvaluationFailure,
        MissingParameter,
        MissingParameterValue,
        InvalidFormat,
        SelfReference,
        InvalidParameterSyntax,
        InvalidCast,
        ValidationFailure,
        Unspecified
    }
}
