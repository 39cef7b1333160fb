/*
 * Edits a single station's setup through its view model and leaves through buttons that first
 * store a keep-or-discard result in PageDialogResult, then raise On_PageClose and navigate back.
 * When there are unsaved changes, the navigation buttons ask for confirmation, and cancelling
 * keeps the page open.
 */
using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
	public partial class PageSingleStationSetup : Page, IPageBase
	{
		private ViewModelSingleStationSetup _viewModel;
		private bool _pageDialogResult;

		public PageSingleStationSetup(object ownerModel)
		{
			InitializeComponent();
			// The view model keeps ownerModel, which SettingsVerOverview_Click later reads as a
			// dynamic instrument.
			_viewModel = new ViewModelSingleStationSetup(ownerModel);
			DataContext = _viewModel;
		}

		private void ButtonBasiInstrumentSetup_Click(object sender, RoutedEventArgs e)
		{
			bool queryConfirmation = true;
			if (_viewModel.Model.HasChanges)
			{
				MessageBoxResult result = LightBoxUtils.GetSaveConfirmation();
				
				// Cancel or None keeps the page open and leaves PageDialogResult unchanged. Yes
				// keeps the changes and No discards them.
				if (result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
				{
					queryConfirmation = false;
				}
				else if (result == MessageBoxResult.No)
					PageDialogResult = false;
				else if (result == MessageBoxResult.Yes)
					PageDialogResult = true;
			}
			else
				PageDialogResult = false;
			if (queryConfirmation)
			{
				On_PageClose.Invoke(this);
				NavigationService.GoBack();
			}
		}

		private void SettingsVerOverview_Click(object sender, RoutedEventArgs e)
		{
			bool queryConfirmation = true;
			// Because the owner is dynamic, InstrumentInformation, HasChanges, EndEdit and
			// CancelEdit are resolved at run time.
			dynamic instrument = _viewModel.OwnerModel;
			// Changes to either the station model or the instrument information trigger the
			// prompt.
			if (_viewModel.Model.HasChanges
				|| instrument.InstrumentInformation.HasChanges)
			{
				MessageBoxResult result = LightBoxUtils.GetSaveConfirmation();

				if (result == MessageBoxResult.Cancel || result == MessageBoxResult.None)
				{
					queryConfirmation = false;
				}
				else if (result == MessageBoxResult.No)
					PageDialogResult = false;
				else if (result == MessageBoxResult.Yes)
					PageDialogResult = true;
			}
			else
				PageDialogResult = false;

			if (queryConfirmation && instrument != null)
			{
				// The instrument's edit is committed on Yes. It is rolled back on No or when
				// nothing changed.
				if (PageDialogResult)
					instrument.InstrumentInformation.EndEdit();
				else
					instrument.InstrumentInformation.CancelEdit();

				On_PageClose.Invoke(this);
				// Two GoBack calls leave both this page and the page before it.
				NavigationService.GoBack();
				NavigationService.GoBack();
			}
		}

		private void ButtonUndo_Click(object sender, RoutedEventArgs e)
		{
			// Undo leaves without a prompt and reports the changes as discarded.
			PageDialogResult = false;
			On_PageClose.Invoke(this);
			NavigationService.GoBack();
		}

		private void ButtonSave_Click(object sender, RoutedEventArgs e)
		{
			PageDialogResult = true;
			On_PageClose.Invoke(this);
			NavigationService.GoBack();
		}

		#region IPageBase Members

		public event OnPageClosed On_PageClose;

		public void ClosePage(bool pageDialogResult)
		{
			PageDialogResult = pageDialogResult;
			On_PageClose.Invoke(this);
		}

		public bool PageDialogResult
		{
			get
			{
				return _pageDialogResult; 
			}
			set
			{
				_pageDialogResult = value;
			}
		}

		#endregion
	}
}
