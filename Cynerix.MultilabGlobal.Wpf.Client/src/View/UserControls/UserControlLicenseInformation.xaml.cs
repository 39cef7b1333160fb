/*
 * Code-behind for a control that exposes a single LicenseReport as a dependency property, so
 * markup or a parent can bind a license report into it; the control adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Licensing.Contracts;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.iM2.Level2.WPF;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlLicenseInformation.xaml
    /// </summary>
    public partial class UserControlLicenseInformation : UserControl
    {
        /// <summary>
        /// Defaults to null, so the markup must handle the case where no report has been set yet.
        /// </summary>
        public static readonly DependencyProperty LicenseReportProperty =
            DependencyProperty.Register("LicenseReport", typeof(LicenseReport), typeof(UserControlLicenseInformation),
                                        new PropertyMetadata(null));

        public LicenseReport LicenseReport
        {
            get { return (LicenseReport)GetValue(LicenseReportProperty); }
            set { SetValue(LicenseReportProperty, value); }
        }

        public UserControlLicenseInformation()
        {
            InitializeComponent();
        }
    }
}
