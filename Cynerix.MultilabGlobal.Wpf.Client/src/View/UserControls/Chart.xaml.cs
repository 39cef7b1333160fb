/*
 * Hosts a Windows Forms chart inside a WPF user control through a WindowsFormsHost. On the first
 * Loaded event it takes the chart from the ViewModelChart data context and places it in the host
 * while a BatchUpdater is open, then removes its own handler so this runs once. Failures are
 * logged instead of thrown so the control still loads. On Unloaded, if HostDispose is true, it
 * detaches the chart and disposes the host.
 */
#region usings
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using static Cynerix.MultilabGlobal.Winforms.Controls.Chart;
#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for Chart.xaml
    /// </summary>
    public partial class Chart : UserControl
    {
        #region private fields
        /// <summary>
        /// Defaults to true, so the host is disposed on unload unless HostDispose is set to false
        /// first.
        /// </summary>
        private bool _hostDispose = true;
        #endregion

        #region construction
        public Chart()
        {
            InitializeComponent();

            // Eventhandler triggered, when usercontrols is loaded
            RoutedEventHandler loadedHandler = null;
            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe in its finally block.
            loadedHandler = (s, e) =>
            {
                try
                {
                    // the DataBinding within XAML ist too late
                    if ((ViewModelChart)DataContext == null)
                        throw new ArgumentNullException("Chart.ViewModelChart");
                    // Each link of the chain is checked on its own, so the logged exception names
                    // the first one that is null.
                    if (((ViewModelChart)DataContext).ModelChart == null)
                        throw new ArgumentNullException("Chart.ViewModelChart.ModelChart");
                    if (((ViewModelChart)DataContext).ModelChart.Chart == null)
                        throw new ArgumentNullException("Chart.ViewModelChart.ModelChart.Chart");

                    // The BatchUpdater is disposed when the using block ends, also when assigning
                    // the child throws.
                    using (new BatchUpdater(((ViewModelChart)DataContext).ModelChart.Chart))
                    {
                        WindowsFormsHostChart.Child = ((ViewModelChart)DataContext).ModelChart.Chart;
                    }
                }
                catch (Exception ex)
                {
                    // make sure usercontrol loads
                    try
                    {
                        // The logging call has its own empty catch so that a failure while logging
                        // cannot escape the Loaded handler either.
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Chart.UserControl_Loaded failure", TraceEventType.Error, PriorityFilter.High);
                    }
                    catch { }
                }
                finally
                {
                    // Runs after success and after failure, so a later Loaded event never assigns
                    // the child again.
                    this.Loaded -= loadedHandler;
                }

            };
            this.Loaded += loadedHandler;
            // Evenhandler triggered, when usercontrol is unloaded
            this.Unloaded += (s, e) =>
            {
                // The field is cleared after the first dispose, so this null check keeps a second
                // Unloaded from disposing the host again.
                if (HostDispose && WindowsFormsHostChart != null)
                {
                    WindowsFormsHostChart.Child = null;
                    WindowsFormsHostChart.Dispose();
                    WindowsFormsHostChart = null;
                }
            };
        }
        #endregion
        
        #region public properties
        /// <summary>
        /// Read by the Unloaded handler; set it to false before the control unloads to keep the
        /// host and its chart.
        /// </summary>
        public bool HostDispose
        {
            get
            {
                return _hostDispose;
            }
            set
            {
                _hostDispose = value;
            }
        }
        #endregion
    }
}
