using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Cynerix.iM2.Level2.WPF.Common.Helpers
{
    /// <summary>
    /// This class allows to trigger canexecutechanged for command source bindings
    /// </summary>
    public static class BindingHelper
    {
        /// <summary>
        /// Requests a requery of the command bindings
        /// </summary>
        public static void UpdateCommandBindings()
        {
            // Skipped when there is no application or the dispatcher is shutting down, since
            // queued work would never run.
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                // Background priority runs the requery after pending input and render work.
                // BeginInvoke lets this be called from any thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => CommandManager.InvalidateRequerySuggested()));
            }
        }
    }
}
