/*
 * A user control with no logic beyond loading its XAML.
 */
namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class ValuesLarge : System.Windows.Controls.UserControl
    {
        public ValuesLarge()
        {
            InitializeComponent();
        }
    }
}
