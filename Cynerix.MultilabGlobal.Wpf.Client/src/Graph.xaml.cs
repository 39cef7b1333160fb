/*
 * Puts the Windows Forms chart held by the data context into the WindowsFormsHostChart host, and
 * disposes that host when the control unloads. On the first Loaded event a handler checks each
 * step of the chain ViewModelChart, ModelChart, Chart, and sets the chart as the host's child
 * inside a BatchUpdater scope. Failures are logged rather than thrown. The handler then detaches
 * itself, so the chart is attached at most once per instance.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using static Cynerix.MultilabGlobal.Winforms.Controls.Chart;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// UserControl for displaying a chart
    /// </summary>
    public partial class Graph
    {
        /// <summary>
        /// Defaults to true, so the host is disposed on unload unless a caller sets HostDispose to
        /// false first.
        /// </summary>
        private bool _hostDispose = true;
        /// <summary>
        /// Constructor registers control events
        /// </summary>
        public Graph()
        {
            InitializeComponent();
            // Declared as null before it is assigned so the lambda can refer to itself and
            // unsubscribe in its finally block.
            RoutedEventHandler loadedHandler = null;
            loadedHandler = (s, e) =>
                {
                    try
                    {
                        try
                        {
                            // Each missing link throws an ArgumentNullException that the catch
                            // below logs, so the host is left empty instead of the Loaded event
                            // failing.
                            if (DataContext as ViewModelChart == null)
                                throw new ArgumentNullException("Graph.ViewModelChart");
                            if ((DataContext as ViewModelChart).ModelChart == null)
                                throw new ArgumentNullException("Graph.ViewModelChart.ModelChart");
                            if ((DataContext as ViewModelChart).ModelChart.Chart == null)
                                throw new ArgumentNullException("Graph.ViewModelChart.ModelChart.Chart");
                            using (var batchUpdater = new BatchUpdater((DataContext as ViewModelChart).ModelChart.Chart))
                            {
                                WindowsFormsHostChart.Child = (DataContext as ViewModelChart).ModelChart.Chart;
                            }
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // The logging call has its own empty catch, so an error while
                                // logging cannot escape the Loaded event.
                                MlgLogger.Instance.WriteLogEntryAssync(ex, "Graph.UserControl_Loaded failure", TraceEventType.Error, PriorityFilter.Exceptions);
                            }
                            catch
                            { }
                        };
                    }
                    finally
                    {
                        // This runs in finally, so the handler detaches after the first Loaded
                        // even when attaching failed; a later Loaded will not retry.
                        this.Loaded -= loadedHandler;
                    }
                };
            this.Loaded += loadedHandler;

            this.Unloaded += (s, e) =>
            {
                // The host field is set to null after disposal, so a second Unloaded skips this
                // block. The chart is detached as the host's child before the host is disposed.
                if (HostDispose == true && WindowsFormsHostChart != null)
                {
                    WindowsFormsHostChart.Child = null;
                    WindowsFormsHostChart.Dispose();
                    WindowsFormsHostChart = null;
                }
            };
        }

        /// <summary>
        /// If this instance was <c>WindowsFormsHost</c> childs, it will be will be set Dispose to <c>Null</c>.
        /// </summary>
        public bool HostDispose
        {
            get { return _hostDispose; }
            set { _hostDispose = value; }
        }

        /// <summary>
        /// Redraws the data context's chart, and does nothing when the data context is not a
        /// ViewModelChart.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext as ViewModelChart != null)
                (this.DataContext as ViewModelChart).ModelChart.Chart.Redraw();
        }
    }
}
