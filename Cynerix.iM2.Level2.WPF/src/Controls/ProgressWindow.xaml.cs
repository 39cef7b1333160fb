namespace Cynerix.iM2.Level2.WPF.Controls
{
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Runs a task (not yet started) once shown and closes itself when the task has ended; the owner reads the
    /// outcome from Task in its Closed handler.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(Task task)
        {
            InitializeComponent();
            Task = task;
        }

        public Task Task { get; private set; }

        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // The window may have been closed by the user meanwhile; then it stays closed.
            Task.ContinueWith(t => { if (IsVisible) Close(); }, TaskScheduler.FromCurrentSynchronizationContext());
            Task.Start();
        }
    }
}
