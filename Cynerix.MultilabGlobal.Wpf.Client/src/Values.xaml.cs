/*
 * Code-behind for the Values control: the constructor loads its XAML layout, and a mouse-up
 * handler tests whether a data context is bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace Cynerix.MultilabGlobal.Wpf.Client { public partial class Values { public Values() { InitializeComponent(); }

private void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) { if (this.DataContext != null) {
}
}
}
}
