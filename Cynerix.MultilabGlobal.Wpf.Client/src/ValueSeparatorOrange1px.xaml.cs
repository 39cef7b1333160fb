using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace Cynerix.MultilabGlobal.Wpf.Client { public partial class ValueSeparatorOrange1px : UserControl { public ValueSeparatorOrange1px() { InitializeComponent(); }
}
}
