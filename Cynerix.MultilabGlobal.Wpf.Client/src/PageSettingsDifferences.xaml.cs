/*
 * Shows the differences between the given setting versions in a grid whose columns come from the
 * view model, and navigates back to the settings list on request.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class PageSettingsDifferences : Page, IPageBase
	{
		private ViewModelSettingsDifferences ViewModel;
		private List<int> settings;
		private ViewModelSettingsList viewModelSettingsList;
		public PageSettingsDifferences(List<int> versions,object caller)
		{
			InitializeComponent();
			ViewModel = new ViewModelSettingsDifferences(versions);
			// The columns are added in code after InitializeComponent, because the grid only
			// exists once the XAML has loaded.
			foreach (var item in ViewModel.GetDynamicColumns())
			{
				DataGridDifferences.Columns.Add(item);
			}
			// An exact type match is needed here, so a caller of a derived type keeps the
			// breadcrumb text from the XAML.
			if(caller.GetType() == typeof(ViewModelSettingsList))
				this.CallerBreadcrumb.Content = LocalizationManager.GetTranslatedText("Settingslist");
			DataContext = ViewModel;
		}

		public event OnPageClosed On_PageClose;
		public bool PageDialogResult { get; set; }

		public void ClosePage(bool pageDialogResult)
		{
			PageDialogResult = pageDialogResult;
			// PageDialogResult is set first so that handlers of On_PageClose can read the outcome.
			On_PageClose.Invoke(this);
		}

		private void GoBack_Click(object sender,RoutedEventArgs e)
		{
			NavigationService.Navigate(new System.Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
		}
	}
}
