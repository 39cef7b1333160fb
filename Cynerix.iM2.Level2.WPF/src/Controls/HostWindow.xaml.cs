namespace Cynerix.iM2.Level2.WPF.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Cynerix.iM2.Level2.WPF.Common;

    /// <summary>
    /// The modal frame Prompt shows a view in. It closes when the view model raises Closed (the dialog result is
    /// true unless the edit was discarded) and, when ManageDataContextLifeCycle is set, disposes the view model.
    /// </summary>
    public partial class HostWindow : Window
    {
        private readonly ViewModelBase viewModel;

        public HostWindow(Control view)
        {
            InitializeComponent();
            DataContext = view.DataContext;
            ViewHost.Content = view;

            viewModel = view.DataContext as ViewModelBase;
            if (viewModel != null)
            {
                viewModel.Closed += ViewModelClosed;
            }
            Closed += HostWindowClosed;
        }

        /// <summary>
        /// Whether the view model is disposed when the window closes.
        /// </summary>
        public bool ManageDataContextLifeCycle { get; set; }

        private void ViewModelClosed(object sender, CancelEventArgs e)
        {
            // Setting the result closes the modal window.
            DialogResult = !e.Cancel;
        }

        private void HostWindowClosed(object sender, EventArgs e)
        {
            Closed -= HostWindowClosed;
            if (viewModel != null)
            {
                viewModel.Closed -= ViewModelClosed;
            }
            if (ManageDataContextLifeCycle && DataContext is IDisposable)
            {
                ((IDisposable)DataContext).Dispose();
            }
        }
    }
}
