/*
 * Shows a WPF control modally: it assigns the data context to the control, wraps it in a
 * borderless HostWindow centred on screen with the given title and size, and returns the dialog
 * result.
 */
using System.Windows;
using Cynerix.iM2.Level2.WPF.Controls;

namespace Cynerix.iM2.Level2.WPF
{
    /// <summary>
    /// Modal prompt dialog
    /// </summary>
    public static class Prompt
    {
        /// <summary>
        /// Creates a host window that hosts the control and displays it
        /// modally
        /// </summary>
        public static bool? ShowDialog(
            System.Windows.Controls.Control view,
            object dataContext,
            string title,
            int width = 800,
            int height = 600,
            bool disposeResources = true)
        {
            view.DataContext = dataContext;
            // WindowStyle.None removes the system title bar and border, so the window shows no
            // caption bar.
            var modelDialog = new HostWindow(view)
            {
                ManageDataContextLifeCycle = disposeResources,
                Title = title,
                WindowStyle = WindowStyle.None,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = width,
                Height = height
            };

            // Blocks until the window closes, then returns its DialogResult, which is true, false
            // or null.
            return modelDialog.ShowDialog();
        }
    }
}
