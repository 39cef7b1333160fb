/*
 * User control for a station label; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class StationLabelControl : UserControl
	{
		public StationLabelControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
