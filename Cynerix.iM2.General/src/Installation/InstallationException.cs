/*
 * Exception that ExtendedInstaller raises when a custom-action pass fails, carrying the underlying
 * failure as its inner exception. It adds only the standard ApplicationException constructors and
 * is serializable.
 */
using System;

namespace Cynerix.iM2.General.Installation
{
    #region InstallationException

    /// <summary>
    /// A type of exception
    /// </summary>
    [Serializable]
    public class InstallationException : ApplicationException
    {
        #region Ctor

        public InstallationException()
            : base()
        {
        }

        public InstallationException(string message)
            : base(message)
        {
        }

        public InstallationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }
    #endregion
}
