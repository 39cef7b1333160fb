using System;

namespace Cynerix.MultilabGlobal.Service.General.Exception
{
    /// <summary>
    /// A component or application was used before a setting it needs was made.
    /// </summary>
    [Serializable]
    public class NotProperlyInitializedException : System.Exception
    {
        public NotProperlyInitializedException(string message)
            : base(message)
        {
        }
    }
}
