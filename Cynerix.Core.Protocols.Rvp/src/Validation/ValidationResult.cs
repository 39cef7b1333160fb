/*
 * An immutable validation outcome that is valid exactly when it holds no exception, so Ok() and
 * Error(null) are the same. ThrowOnFailure rethrows the stored exception for callers that want to
 * stop at once.
 */
using System;

namespace Cynerix.Core.Protocols.Rvp.Validation
{
    internal struct ValidationResult
    {
        public ValidationResult(Exception validationError)
        {
            IsValid = validationError == null;
            ValidationError = validationError;
        }

        internal static ValidationResult Ok()
        {
            return new ValidationResult(null);
        }

        internal static ValidationResult Error(Exception error)
        {
            return new ValidationResult(error);
        }

        internal void ThrowOnFailure()
        {
            if (!IsValid)
            {
                throw ValidationError;
            }
        }

        public bool IsValid { get; }
        public Exception ValidationError { get; }
    }
}
