using System;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The cached parameter set of a place holds no parameter of the asked id.
    /// </summary>
    [Serializable]
    public class ParameterNotFoundException : System.Exception
    {
        public ParameterNotFoundException(string message)
            : base(message)
        {
        }
    }
}
