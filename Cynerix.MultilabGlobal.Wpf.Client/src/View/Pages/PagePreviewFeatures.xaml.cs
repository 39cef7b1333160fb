/*
 * Code-behind for a page with no logic of its own; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Pages
{
    /// <summary>
    /// Interaction logic for PagePreviewFeatures.xaml
    /// </summary>
    public partial class PagePreviewFeatures : Page
    {
        public PagePreviewFeatures()
        {
            InitializeComponent();
        }
    }
}
