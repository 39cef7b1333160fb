using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
namespace Cynerix.MultilabGlobal.Wpf.Client { public partial class TabStation : UserControl { public TabStation() { InitializeComponent(); }
}
}
