using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
namespace Cynerix.MultilabGlobal.Wpf.Client { public partial class WindowWarningForBattery : WindowBase { public WindowWarningForBattery() { InitializeComponent(); }
}
}
