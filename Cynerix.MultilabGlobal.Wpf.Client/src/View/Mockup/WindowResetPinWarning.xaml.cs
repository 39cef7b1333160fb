/*
 * Warning dialog about a PIN reset whose view model is built either empty or from a login model.
 * The view model's Closed event sets DialogResult, and the two warning texts take the
 * application's Foreground brush once the window is initialized.
 */
using System.Windows;
using System.Windows.Media;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für WindowResetPinWarning.xaml
    /// </summary>
    [System.CLSCompliant(false)] 
    public partial class WindowResetPinWarning
    {
        public WindowResetPinWarning()
        {
            InitializeComponent();
            // Only the first Closed result is stored: once DialogResult has a value, later Closed
            // events leave it unchanged.
            DataContext = new ViewModelResetPinWarning();
            ((Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelResetPinWarning)DataContext).Closed
                += (r) => { if (!DialogResult.HasValue) { this.DialogResult = r; } };
            
        }


        public WindowResetPinWarning(ModelLogin model)
        {
            InitializeComponent();
            DataContext = new ViewModelResetPinWarning(model);
            ((Cynerix.MultilabGlobal.Wpf.Client.ViewModel.ViewModelResetPinWarning)DataContext).Closed
                += (r) => { if (!DialogResult.HasValue) { this.DialogResult = r; } };
           
        }
        /// <summary>
        /// Initializes the theme from app resource theme key. As Window does not access Resources from Application we do it manualy
        /// </summary>
        /// <example>use App.Current.Resources["Foreground"] to access</example>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Without a running application there are no resources to read, so the brushes keep
            // their XAML values.
            if (App.Current != null)
            {
                this.InitializeTheme();
            }
        }

        private void InitializeTheme()
        {
            // The cast throws if the Foreground resource is not a SolidColorBrush; a missing
            // resource yields a null brush.
            this.PinWarningA.Foreground = (SolidColorBrush)App.Current.Resources["Foreground"];
            this.PinWarningB.Foreground = (SolidColorBrush)App.Current.Resources["Foreground"];            
        }
    }
}
