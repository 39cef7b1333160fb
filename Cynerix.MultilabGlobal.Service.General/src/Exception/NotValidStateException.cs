using System;

namespace Cynerix.MultilabGlobal.Service.General.Exception
{
    /// <summary>
    /// An event reached a state of an application's state machine that does not handle it.
    /// </summary>
    [Serializable]
    public class NotValidStateException : System.Exception
    {
        public NotValidStateException(string message)
            : base(message)
        {
        }

        public NotValidStateException(string eventName, string stateName)
            : base(string.Format("{0} is not valid inside this state = {1}", eventName, stateName))
        {
        }
    }
}
