/*
 * Lets the user edit the wireless power-management settings of the set currently held by
 * SettingEditor, through a ViewModelWirelessOptions bound as the DataContext. The back,
 * back-to-list, save and undo handlers share one flow. They refuse to leave while validation fails
 * and ask for save confirmation when something changed. They store the answer in PageDialogResult,
 * then commit or roll back the edit through ApplyUserReply before navigating away. Binding
 * validation events keep an error count that drives the view model's HasValidationErrors, and the
 * three activity-threshold sliders are kept at one shared value.
 */
using System;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageWirelessOptions.xaml
    /// </summary>
    public partial class PageWirelessOptions : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Created in the constructor over the current set's model; every handler reads validity
        /// and change flags through it.
        /// </summary>
        private ViewModelWirelessOptions _viewModel;

        /// <summary>
        /// Runs when navigation away from the page starts. It passes the CancelNavigationEventArgs
        /// as the sender, so the back-to-list handler can cancel the navigation when validation
        /// fails, the user cancels, or saving fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            this.ButtonBackSettingsList_Click(e, null);
        }
        /// <summary>
        /// Count of binding validation errors currently shown: raised on each Added event and
        /// lowered on every other action.
        /// </summary>
        private int _numberOfValidationErrors = 0;
        /// <summary>
        /// One flag per slider, false until that slider's first ValueChanged; that first event
        /// counts as the initial load and does not mark the settings as changed.
        /// </summary>
        private bool _sliderActivityThresholdMotionDetectionLoaded = false;
        private bool _sliderActivityThresholdNormalLoaded = false;
        private bool _sliderActivityThresholdStandbyLoaded = false;

        public PageWirelessOptions()
        {
          
            InitializeComponent();
            // Reads SettingEditor.CurrentEditedSetViewModel.Model, so a set must be selected for
            // editing before this page is created.
            _viewModel = new ViewModelWirelessOptions(SettingEditor.CurrentEditedSetViewModel.Model);
            this.DataContext = _viewModel;
        }

        private void ButtonBackOnce_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both the view-level binding errors and the model's own IsValid check must pass;
            // otherwise a warning is shown and the page stays.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Settings.IsValid())
                LightBoxUtils.GetValidationErrorsWarning();
            else
            {
                // Stays true unless the user dismisses or cancels the confirmation, in which case
                // nothing is applied and no navigation happens.
                bool quitPageOrStay = true;

                // Only this page's settings changes are checked here, unlike the back-to-list
                // handler, which also looks at set-level and version changes.
                if (_viewModel.Model.Settings.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case System.Windows.MessageBoxResult.None:
                        case System.Windows.MessageBoxResult.Cancel:
                            quitPageOrStay = false;
                            break;
                        case System.Windows.MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case System.Windows.MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }
                else PageDialogResult = false;

                if (quitPageOrStay)
                {
                    ApplyUserReply(PageDialogResult);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }

            }
        }

        /// <summary>
        /// True commits the pending edit of the wireless power-management settings and flags the
        /// whole set as changed. False rolls the edit back with CancelEdit.
        /// </summary>
        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.WirelessPowerManagementSettings.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.WirelessPowerManagementSettings.CancelEdit();
            }
        }

        /// <summary>
        /// Public so Navigating can reuse it; in that case the sender is a
        /// CancelNavigationEventArgs and e is null.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            if (_viewModel.HasValidationErrors || !_viewModel.Model.Settings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // Cancelling only applies when called from Navigating; a plain button click just
                // keeps the page open.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;

            }

            else
            {
                bool quitPageOrStay = true;

                bool modelHasChanges = _viewModel.Model.Settings.HasChanges;

                // Prompts if this page, the edited set or its settings version has unsaved
                // changes.
                if (modelHasChanges || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case System.Windows.MessageBoxResult.None:
                        case System.Windows.MessageBoxResult.Cancel:
                            quitPageOrStay = false;
                            if(sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case System.Windows.MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case System.Windows.MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }
                }
                else PageDialogResult = false;

                if (quitPageOrStay)
                {
                    ApplyUserReply(PageDialogResult);
                    // On Yes the committed set is also saved. The page moves to the list only if
                    // SaveSettingsVersion returns true; otherwise it stays and a pending
                    // navigation is cancelled.
                    if (PageDialogResult) {
                        if(SettingEditor.SaveSettingsVersion())
                            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }else
                        NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        private void ButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.Settings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Saving commits directly without a confirmation prompt, but still only when
            // validation passes.
            PageDialogResult = true;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }
        private void ButtonUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Undo skips validation, since the pending edit is discarded with CancelEdit.
            PageDialogResult = false;
            ApplyUserReply(PageDialogResult);
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

       

        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Stores the result before raising On_PageClose so handlers of the event can read
        /// PageDialogResult.
        /// </summary>
        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose.Invoke(this);
        }
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Handles validation error events routed from the page's bindings; e.g. two Added events
        /// then one Removed leave the count at 1, so HasValidationErrors stays true.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelWirelessOptions)this.DataContext).HasValidationErrors = _numberOfValidationErrors > 0;
        }

        private void SliderActivityThresholdMotionDetection_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Only changes after the slider's first event mark the settings as modified.
            if (_sliderActivityThresholdMotionDetectionLoaded)
                _viewModel.Model.Settings.HasChanges = true;

            _sliderActivityThresholdMotionDetectionLoaded = true;
           
            // Raises the change notification for the matching settings property so anything bound
            // to it refreshes.
            _viewModel.Model.Settings.OnPropertyChanged("ActivityThresholdMotionDetection");

            // Copies the value to the other two sliders, whose handlers copy it on again. A slider
            // raises ValueChanged only when its value actually changes, so the chain ends once all
            // three hold the same value, e.g. 5.
            SliderActivityThresholdNormal.Value = SliderActivityThresholdStandby.Value = SliderActivityThresholdMotionDetection.Value;
        }

        private void SliderActivityThresholdNormal_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_sliderActivityThresholdNormalLoaded)
                _viewModel.Model.Settings.HasChanges = true;

            _sliderActivityThresholdNormalLoaded = true;
            
            _viewModel.Model.Settings.OnPropertyChanged("ActivityThresholdNormal");

            // Same synchronisation as the motion-detection slider, starting from this slider's
            // value.
            SliderActivityThresholdStandby.Value = SliderActivityThresholdMotionDetection.Value = SliderActivityThresholdNormal.Value;
        }

        private void SliderActivityThresholdStandby_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_sliderActivityThresholdStandbyLoaded)
                _viewModel.Model.Settings.HasChanges = true;

            _sliderActivityThresholdStandbyLoaded = true;

            _viewModel.Model.Settings.OnPropertyChanged("ActivityThresholdStandby");

            // Same synchronisation, starting from the standby slider's value.
            SliderActivityThresholdNormal.Value = SliderActivityThresholdMotionDetection.Value = SliderActivityThresholdStandby.Value;
        }
    }
}
