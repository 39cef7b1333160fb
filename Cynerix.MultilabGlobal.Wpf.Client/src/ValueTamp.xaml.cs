using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Cynerix.MultilabGlobal.Wpf.Client { public partial class ValueTamp : UserControl { public ValueTamp() { InitializeComponent(); }
}
}
