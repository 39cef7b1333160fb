/*
 * Code-behind whose constructor only loads the view's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class NoLanceConnection
	{
		public NoLanceConnection()
		{
			this.InitializeComponent();
		}
	}
}
