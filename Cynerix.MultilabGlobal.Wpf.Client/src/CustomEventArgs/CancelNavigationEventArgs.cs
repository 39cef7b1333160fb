using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs
{
    /// <summary>
    /// Event args for cancelling navigation in content views
    /// </summary>
    public class CancelNavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers set CancelNavigation to true to stop navigation; it starts as false.
        /// </summary>
        private bool _cancelNavigation;

        /// <summary>
        /// Switch to cancel navigation
        /// </summary>
        public bool CancelNavigation { get { return _cancelNavigation; } set { _cancelNavigation = value; } }
    }
}
