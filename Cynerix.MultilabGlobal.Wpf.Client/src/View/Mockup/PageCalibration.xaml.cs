/*
 * Code-behind for a calibration page whose view model is built from the owner model given to the
 * constructor. Cancel and Save both go through ClosePage, which sets PageDialogResult and raises
 * On_PageClose, and then go back to the previous page.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
	/// <summary>
	/// Interaction logic for PageCalibration.xaml
	/// </summary>
	public partial class PageCalibration : IPageBase
	{
		public PageCalibration(object ownerModel)
		{
			InitializeComponent();
			_viewModelCalibration = new ViewModelCalibration(ownerModel);
			DataContext = _viewModelCalibration;
		}

		#region IPageBase implementation

		public event OnPageClosed On_PageClose;

		public bool PageDialogResult { get; set; }

		public void ClosePage(bool pageDialogResult)
		{
			PageDialogResult = pageDialogResult;
			On_PageClose(this);
		}
		#endregion

		#region Fields

		private ViewModelCalibration _viewModelCalibration;

		#endregion

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			ClosePage(false);
			NavigationService.GoBack();
		}

		/// <summary>
		/// It differs from Cancel only in passing true, which listeners read from PageDialogResult.
		/// </summary>
		private void ButtonSave_Click(object sender, RoutedEventArgs e)
		{
			ClosePage(true);
			NavigationService.GoBack();
		}
	}
}
