namespace Cynerix.MultilabGlobal.Wpf.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
    using Cynerix.MultilabGlobal.Wpf.Client.Classes;
    using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
    using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

    public partial class PageApplicationDisplay : Page, View.Base.IPageBase, View.Interface.INavigating
    {
        #region Fields

        /// <summary>
        /// reference to the viewmodel
        /// </summary>
        private ViewModelApplicationDisplay _viewModelApplicationDisplay;

        /// <summary>
        /// can move on 
        /// </summary>
        private bool bCanContinue = true;

        /// <summary>
        /// The number of errors
        /// </summary>
        private int _numberOfValidationErrors = 0;

        #endregion

        /// <summary>
        /// interface for the event register
        /// </summary>
        /// <param name="e">incoming event arg</param>
        public void Navigating(CancelNavigationEventArgs e)
        {
            // Any navigation away from this page runs the same save-or-discard flow as the
            // Settings List button. The event args are passed as the sender so that handler can
            // cancel the navigation.
            this.ButtonBackSettingsList_Click(e, null);
        }

        #region Public Methods and Operators

        /// <summary>
        /// initializes a new instance of the PageApplicationDisplay class
        /// </summary>
        public PageApplicationDisplay()
        {
            this.InitializeComponent();

            // If the hosted child is not a Chart, a new one is created so the view model always
            // receives a chart.
            Cynerix.MultilabGlobal.Winforms.Controls.Chart chart = this.UserControlChart.WindowsFormsHostChart.Child as Cynerix.MultilabGlobal.Winforms.Controls.Chart;

            if (chart == null)
            {
                chart = new Cynerix.MultilabGlobal.Winforms.Controls.Chart();
            }

            // One view model is kept in the application properties and reused by every instance of
            // this page. Reinitialize points it at the set and configuration currently being
            // edited.
            if (App.Current.Properties["ViewModelApplicationDisplay"] == null)
            {
                App.Current.Properties["ViewModelApplicationDisplay"] = new ViewModelApplicationDisplay(
                    SettingEditor.CurrentEditedSetViewModel.Model, chart, SettingEditor.CurrentEditedApplicationConfiguration.ApplicationDisplayConfiguration);

                this._viewModelApplicationDisplay = App.Current.Properties["ViewModelApplicationDisplay"] as ViewModelApplicationDisplay;
            }
            else
            {
                this._viewModelApplicationDisplay = App.Current.Properties["ViewModelApplicationDisplay"] as ViewModelApplicationDisplay;
                this._viewModelApplicationDisplay.Reinitialize(SettingEditor.CurrentEditedSetViewModel.Model, chart, SettingEditor.CurrentEditedApplicationConfiguration.ApplicationDisplayConfiguration);
            }

            // IsNotDDl is false only when ApplicationTypeId is 4.
            this._viewModelApplicationDisplay.IsNotDDl =
                !(this._viewModelApplicationDisplay.EditedApplication.ApplicationTypeId == 4);

            // The validation rule reads the display values from this static context, so each new
            // page must overwrite it with the current list.
            Validation.ApplicationDisplayValidationRule.ApplicationDisplayValidationContext.DisplayValuesList = this._viewModelApplicationDisplay.ModelApplicationDisplay.DisplayValues;
      
            this.DataContext = this._viewModelApplicationDisplay;
            // Edit sessions start on both models. Leaving the page passes the user's choice to
            // SaveEditLogic.
            SettingEditor.CurrentEditedSetViewModel.Model.CurrentEditedApplication.ModelAppDisplay.BeginEdit();
            this._viewModelApplicationDisplay.Model.BeginEdit();
        }

        /// <summary>
        /// Handles the Click event of the ButtonBackOnce control.
        /// </summary>
        /// <param name="sender">Null when the caller navigates itself; then no navigation is started here.</param>
        /// <param name="evn">The parameter is not used.</param>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs evn)
        {
            // Reset on every call; only Cancel or None clears it. ButtonBackSettingsOverview_Click
            // reads it after calling this method.
            this.bCanContinue = true;

            if (this._viewModelApplicationDisplay.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                if (this._viewModelApplicationDisplay.Model.HasChanges ||
                this._viewModelApplicationDisplay.ModelApplicationDisplay.HasChanges ||
                this._viewModelApplicationDisplay.ModelApplicationDisplay.EvaluationTypeList.Where(x => x.HasChanges).Count() > 0 ||
                this._viewModelApplicationDisplay.ModelApplicationDisplay.DisplayValues.Where(x => x.HasChanges).Count() > 0
                )
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        // Closing the dialog without an answer is treated as Cancel: the page
                        // stays and nothing is applied.
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            this.bCanContinue = false;
                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                }
                else
                {
                    // With no changes, PageDialogResult is false, so SaveEditLogic and CancelEdit
                    // take the discard path.
                    this.PageDialogResult = false;
                }

                if (this.bCanContinue)
                {
                    this._viewModelApplicationDisplay.SaveEditLogic(this.PageDialogResult);
                    if (sender != null)
                    {
                        this.NavigationService.Navigate(new Uri(_viewModelApplicationDisplay.BackNavURI));
                    }
                }
            }
        }

       ///<summary>
       /// trigerred when the Back button to go to Settings LIst is clicked
       ///</summary>
       /// <param name="sender">the button pressed</param>
       /// <param name="e">not used</param>
        private void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            this.bCanContinue = true;

            if (this._viewModelApplicationDisplay.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();

                // CancelNavigation is set only when this handler was reached from Navigating, so
                // the page stays open.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                {
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
                }
            }
            else
            {
                // Besides the page's own models, changes to the edited set or its settings version
                // also trigger the save prompt.
                if (this._viewModelApplicationDisplay.Model.HasChanges ||
                    this._viewModelApplicationDisplay.ModelApplicationDisplay.HasChanges ||
                    this._viewModelApplicationDisplay.ModelApplicationDisplay.EvaluationTypeList.Where(x => x.HasChanges).Count() > 0 ||
                    this._viewModelApplicationDisplay.ModelApplicationDisplay.DisplayValues.Where(x => x.HasChanges).Count() > 0 || 
                    SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            this.bCanContinue = false;

                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                            {
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            }

                            break;
                        case MessageBoxResult.No:
                            this.PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            this.PageDialogResult = true;
                            break;
                    }
                }
                else
                { 
                    this.PageDialogResult = false;
                }

                if (this.bCanContinue)
                {
                    this._viewModelApplicationDisplay.SaveEditLogic(this.PageDialogResult);
                    // Parameters for the selected place, passed by ref to EndEdit or CancelEdit.
                    SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter> parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                    if (this.PageDialogResult)
                    {
                        // The preset id is copied into the place parameters before EndEdit, so
                        // EndEdit receives it in the same dictionary.
                        if (SettingEditor.CurrentEditedApplicationConfiguration is MultilabGlobal.Service.General.DataEntities.CeloxOxygenConfiguration)
                        {
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        }

                        if (SettingEditor.CurrentEditedApplicationConfiguration is MultilabGlobal.Service.General.DataEntities.TempCarbonConfiguration)
                        {
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.PresetId;
                        }

                        SettingEditor.CurrentEditedApplicationConfiguration.EndEdit(ref parameters);

                        // The settings list opens only when SaveSettingsVersion returns true;
                        // otherwise the page stays open.
                        if (SettingEditor.SaveSettingsVersion())
                        {
                            this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        }
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                        {
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                        }
                    }
                    else
                    {
                        // On discard, the configuration is reverted and navigation always goes to
                        // the settings list.
                        SettingEditor.CurrentEditedApplicationConfiguration.CancelEdit(ref parameters);
                        this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonBackSettingsOverview control.
        /// </summary>
        /// <param name="sender">The parameter is not used.</param>
        /// <param name="e">The parameter is not used.</param>
        private void ButtonBackSettingsOverview_Click(object sender, RoutedEventArgs e)
        {
            this.bCanContinue = true;

            if (this._viewModelApplicationDisplay.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                // This call shows the prompt, calls SaveEditLogic, and sets bCanContinue and
                // PageDialogResult, which the lines below rely on. The null sender keeps it from
                // navigating, so only the navigation to the overview runs.
                this.ButtonBackOnce_Click(null, e);
                if (this.bCanContinue)
                {
                    SerializableDictionary<int, MultilabGlobal.Service.General.DataEntities.UsedParameter> parameters = SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace];

                    if (this.PageDialogResult)
                    {
                        if (SettingEditor.CurrentEditedApplicationConfiguration is MultilabGlobal.Service.General.DataEntities.CeloxOxygenConfiguration)
                        {
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.CeloxParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.CeloxOxgenConfiguration.PresetId;
                        }

                        if (SettingEditor.CurrentEditedApplicationConfiguration is MultilabGlobal.Service.General.DataEntities.TempCarbonConfiguration)
                        {
                            SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Parameters[SettingEditor.CurrentEditedSetViewModel.SelectedPlace][(int)MultilabGlobal.Service.General.Utils.ParameterName.TapTipParameterPresetMode].ParamIntegerValue = SettingEditor.CurrentEditedSetViewModel.Model.TempCarbonConfiguration.PresetId;
                        }

                        SettingEditor.CurrentEditedApplicationConfiguration.EndEdit(ref parameters);
                    }
                    else
                    {
                        SettingEditor.CurrentEditedApplicationConfiguration.CancelEdit(ref parameters);
                    }

                    this.NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        #region interface portion

        /// <summary>
        /// The event that is raised when the page is closed manually
        /// </summary>
        public event View.Base.OnPageClosed On_PageClose;

        /// <summary>
        /// Gets or sets a value indicating whether [page dialog result].
        /// </summary>
        /// <value>
        /// <c>true</c> if [page dialog result]; otherwise, <c>false</c>.
        /// </value>
        public bool PageDialogResult { get; set; }

        /// <summary>
        /// Closes the page.
        /// </summary>
        /// <param name="pageDialogResult">if set to <c>true</c> [page dialog result].</param>
        public void ClosePage(bool pageDialogResult)
        {
            this.PageDialogResult = pageDialogResult;
            this.On_PageClose.Invoke(this);
        }

        /// <summary>
        /// Handles the Click event of the ButtonSave control.
        /// </summary>
        /// <param name="sender">The parameter is not used.</param>
        /// <param name="e">The parameter is not used.</param>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModelApplicationDisplay.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            // Commits and leaves directly, with no prompt.
            this._viewModelApplicationDisplay.SaveEditLogic(true);
            this.NavigationService.Navigate(new Uri(_viewModelApplicationDisplay.BackNavURI));
        }

        /// <summary>
        /// Handles the Click event of the ButtonUndo control.
        /// </summary>
        /// <param name="sender">The parameter is not used.</param>
        /// <param name="e">The parameter is not used.</param>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            // Reverts the edit and leaves, with no prompt.
            this._viewModelApplicationDisplay.SaveEditLogic(false);
            this.NavigationService.Navigate(new Uri(_viewModelApplicationDisplay.BackNavURI));
        }

        /// <summary>
        /// Displays the values_ item changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="DisplayValuesIdx">Index of the display values.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged(object sender, int DisplayValuesIdx, SelectionChangedEventArgs e)
        {
            // The change notification is raised only while the user is choosing from the open
            // drop-down, not when the selection changes through the binding.
            if (((ComboBox)sender).IsDropDownOpen)
            {
                _viewModelApplicationDisplay.Model.OnPropertyChanged("DisplayValue");
            }

            MultilabGlobal.Service.General.DataEntities.DisplayVariableType comboalt = new MultilabGlobal.Service.General.DataEntities.DisplayVariableType();

            List<ComboBox> DisplayValuesCombos = new List<ComboBox>() { Combo0, Combo1, Combo2, Combo3, Combo4, Combo5 };

            // The selection is read by index, not from the sender, so the order of this list must
            // match the indices passed by the six handlers and the combo columns in the XAML.
            comboalt = DisplayValuesCombos[DisplayValuesIdx].SelectedItem as MultilabGlobal.Service.General.DataEntities.DisplayVariableType;

            // A null selection or an empty slot leaves the list and the other combos untouched.
            if (comboalt != null && this._viewModelApplicationDisplay.ModelApplicationDisplay.DisplayValues[DisplayValuesIdx] != null)
            {
                this._viewModelApplicationDisplay.ModelApplicationDisplay.DisplayValues[DisplayValuesIdx] = comboalt;

                if (DisplayValuesIdx != 0)
                {
                    // Each other combo pushes its selection back to the source, so its binding
                    // re-runs its validation against the updated list. An error shown on another
                    // combo can then appear or clear after a change here.
                    Combo0.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }

                if (DisplayValuesIdx != 1)
                {
                    Combo1.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }

                if (DisplayValuesIdx != 2)
                {
                    Combo2.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }

                if (DisplayValuesIdx != 3)
                {
                    Combo3.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }

                if (DisplayValuesIdx != 4)
                {
                    Combo4.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }

                if (DisplayValuesIdx != 5)
                {
                    Combo5.GetBindingExpression(ComboBox.SelectedItemProperty).UpdateSource();
                }
            }
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues0 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged0(object sender, SelectionChangedEventArgs e)
        {
            // The index passed here must match the combo's column and its position in
            // DisplayValues.
            this.DisplayValues_ItemChanged(sender, 0, e);
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues1 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged1(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayValues_ItemChanged(sender, 1, e);
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues2 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged2(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayValues_ItemChanged(sender, 2, e);
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues3 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged3(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayValues_ItemChanged(sender, 3, e);
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues4 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged4(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayValues_ItemChanged(sender, 4, e);
        }

        /// <summary>
        /// Handles the ItemChanged event of the DisplayValues5 control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void DisplayValues_ItemChanged5(object sender, SelectionChangedEventArgs e)
        {
            this.DisplayValues_ItemChanged(sender, 5, e);
        }

        /// <summary>
        /// Register the validation error events of the child controls
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">the event arguments</param>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            // Every Added event from a binding with NotifyOnValidationError raises the count and
            // every other action lowers it. For example, two errors added and one removed leave a
            // count of 1, so HasValidationErrors stays true.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                this._numberOfValidationErrors += 1;
            }
            else
            {
                this._numberOfValidationErrors -= 1;
            }

            ((ViewModelApplicationDisplay)this.DataContext).HasValidationErrors = this._numberOfValidationErrors > 0 ? true : false;
        }

        #endregion

        private void ApplicationDisplay_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Drops the page's reference to the chart control when the page unloads.
            this.UserControlChart = null;
        }

        #endregion
    }
}
