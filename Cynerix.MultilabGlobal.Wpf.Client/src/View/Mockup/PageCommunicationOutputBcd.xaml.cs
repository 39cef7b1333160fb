/*
 * Code-behind for a WPF page that edits the BCD communication output settings of the set currently
 * open in SettingEditor. The constructor wraps that set's model in a
 * ViewModelCommunicationOutputBcd and binds the page to it. Each way out of the page runs the same
 * sequence, except undo, which skips the checks. It validates, asks to save when something
 * changed, then has ApplyUserReply commit with EndEdit or roll back with CancelEdit before
 * navigating. Page_Error keeps a running count of binding errors so the view model can flag input
 * errors.
 */
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using System;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
	public partial class PageCommunicationOutputBcd : Page, INavigating
	{
		private ViewModelCommunicationOutputBcd _viewModel;
		/// <summary>
		/// Number of binding validation errors still shown on the page, kept up to date by
		/// Page_Error.
		/// </summary>
		private int _numberOfValidationErrors;

		public void Navigating(CancelNavigationEventArgs e)
		{
			// The navigation args are passed as the sender, so the handler can set
			// CancelNavigation to keep the page open.
			ButtonBackSettingsList_Click(e, null);
		}

		public ViewModelCommunicationOutputBcd ViewModel
		{
			get { return _viewModel; }
			set { _viewModel = value; }
		}

		public PageCommunicationOutputBcd()
		{
			InitializeComponent();
			// SettingEditor.CurrentEditedSetViewModel must already be set before this page is
			// built.
			_viewModel = new ViewModelCommunicationOutputBcd(SettingEditor.CurrentEditedSetViewModel.Model);
			this.DataContext = _viewModel;

		}

		private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
		{
			// Leaving is blocked if the view model reports errors or if the model, its
			// communication or the detail settings fail IsValid.
			if (!(!_viewModel.HasValidationErrors && _viewModel.Model.IsValid() && _viewModel.Model.Communication.IsValid()) ||
				!_viewModel.Model.Communication.DetailSettings.IsValid())
			{
				LightBoxUtils.GetValidationErrorsWarning();
				return;
			}

			bool isValidateSuccess = true;
			// The prompt only appears when one of these three levels has changes. With no changes
			// the result is false, so the edits are cancelled. None or Cancel keeps the user on
			// the page.
			if (_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges || _viewModel.Model.Communication.DetailSettings.HasChanges)
				switch (LightBoxUtils.GetSaveConfirmation())
				{
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
						isValidateSuccess = false;
						break;
					case MessageBoxResult.No:
						PageDialogResult = false;
						break;
					case MessageBoxResult.Yes:
						PageDialogResult = true;
						break;
				}
			else
				PageDialogResult = false;

			if (isValidateSuccess)
			{
				ApplyUserReply(PageDialogResult);
				NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
			}
		}

		/// <summary>
		/// True ends the edit on the selected communication, its detail settings and the basic
		/// instrument setup, and marks the set as changed. False cancels all three edits.
		/// </summary>
		private void ApplyUserReply(bool userReply)
		{
			if (userReply)
			{
				SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
				SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
				SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.EndEdit();
				SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
			}
			else
			{
				SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
				SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
				SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.BasicInstrumentSetup.CancelEdit();
			}
		}

		public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
		{
			if (!(!_viewModel.HasValidationErrors && _viewModel.Model.IsValid() && _viewModel.Model.Communication.IsValid()) ||
				!_viewModel.Model.Communication.DetailSettings.IsValid())
			{
				LightBoxUtils.GetValidationErrorsWarning();
				// The exact type is checked because only Navigating passes these args as the
				// sender. Button clicks pass a control instead.
				if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
					(sender as CancelNavigationEventArgs).CancelNavigation = true;

				return;
			}
			bool isValidateSuccess = true;
			// Unlike the back-once check, this also counts changes on the owner overview model,
			// its settings version and the edited set as a whole.
			if (_viewModel.Model.HasChanges || _viewModel.Model.Communication.HasChanges || _viewModel.Model.Communication.DetailSettings.HasChanges || ((ModelSettingsOverview)_viewModel.OwnerModel).HasChanges || ((ModelSettingsOverview)_viewModel.OwnerModel).SettingsVersion.HasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
				switch (LightBoxUtils.GetSaveConfirmation())
				{
					case MessageBoxResult.None:
					case MessageBoxResult.Cancel:
						isValidateSuccess = false;
						if (sender.GetType() == typeof(CancelNavigationEventArgs))
							(sender as CancelNavigationEventArgs).CancelNavigation = true;
						break;
					case MessageBoxResult.No:
						PageDialogResult = false;
						break;
					case MessageBoxResult.Yes:
						PageDialogResult = true;
						break;
				}
			else
				PageDialogResult = false;

			// When OwnerModel is null, nothing is applied and the page does not navigate.
			if (isValidateSuccess && _viewModel.OwnerModel != null)
			{
				// If the answer is No, or nothing changed, the owner overview's edits are rolled
				// back as well.
				if (!PageDialogResult)
					((ModelSettingsOverview)_viewModel.OwnerModel).CancelEdit();

				if (isValidateSuccess)
				{
					ApplyUserReply(PageDialogResult);
					if (PageDialogResult)
					{
						// On Yes, the page only moves to the settings list if saving the version
						// succeeds. Otherwise it stays, and a pending navigation is cancelled.
						if (SettingEditor.SaveSettingsVersion())
							NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
						else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
							(sender as CancelNavigationEventArgs).CancelNavigation = true;
					}
					else
						NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
				}
			}
		}

		private void ButtonSave_Click(object sender, RoutedEventArgs e)
		{
			if (!(!_viewModel.HasValidationErrors && _viewModel.Model.IsValid() && _viewModel.Model.Communication.IsValid()) ||
				!_viewModel.Model.Communication.DetailSettings.IsValid())
			{
				LightBoxUtils.GetValidationErrorsWarning();
				return;
			}
			// Commits and leaves without the prompt the back buttons use.
			PageDialogResult = true;
			ApplyUserReply(true);
			NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
		}

		/// <summary>
		/// Discards the edits without validating or prompting.
		/// </summary>
		private void ButtonUndo_Click(object sender, RoutedEventArgs e)
		{
			PageDialogResult = false;
			ApplyUserReply(false);
			NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
		}

		public event OnPageClosed On_PageClose;

		public void ClosePage(bool pageDialogResult)
		{
			// The result is set before On_PageClose is raised, so handlers can read it.
			PageDialogResult = pageDialogResult;
			On_PageClose(this);
		}

		public bool PageDialogResult { get; set; }

		private void Page_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
		{
			if (e.Action == ValidationErrorEventAction.Added)
				_numberOfValidationErrors++;
			else
				_numberOfValidationErrors--;

			// Example: two errors added and one removed leave a count of 1, so the flag stays
			// true.
			_viewModel.UserInterfaceInputError = _numberOfValidationErrors > 0 ? true : false;
		}

	}
}
