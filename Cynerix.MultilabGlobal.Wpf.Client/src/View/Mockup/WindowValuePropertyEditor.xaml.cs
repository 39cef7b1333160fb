/*
 * Code-behind that only loads the XAML content and gives it a fresh ViewModelValuePropertyEditor
 * as data context.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaktionslogik für WindowValuePropertyEditor.xaml
    /// </summary>
    public partial class WindowValuePropertyEditor
    {
        public WindowValuePropertyEditor()
        {
            InitializeComponent();
            DataContext = new ViewModelValuePropertyEditor();
        }
    }
}
