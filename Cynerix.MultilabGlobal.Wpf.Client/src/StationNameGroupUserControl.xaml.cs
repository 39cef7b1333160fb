/*
 * User control for a station name group; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class StationNameGroupUserControl : UserControl
	{
		public StationNameGroupUserControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
