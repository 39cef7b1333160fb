/*
 * Edits the Modbus RTU output communication settings of the set currently open in SettingEditor,
 * through a view model built from that set's model and a copy of its telegram list. Every exit
 * path (back once, back to list, save, undo, and host navigation via Navigating) uses
 * ApplyUserReply to commit with EndEdit or revert with CancelEdit before navigating. All exits
 * except undo first check the binding error count and the model IsValid checks. Binding errors are
 * counted in a field that feeds HasValidationErrors. The stop bits and parity handlers add a
 * cross-field check that marks parity and data bits invalid for one value pair.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    public partial class PageCommunicationOutputModbusRtu : System.Windows.Controls.Page, IPageBase, INavigating
    {
        #region Variables

        private ViewModelCommunicationOutputModbusRtu _viewModel;

        #endregion

        #region implementations

        /// <summary>
        /// Sends host navigation through the back-to-list handler with the event args as sender, so
        /// that handler can set CancelNavigation when validation fails, the user cancels, or saving
        /// fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }

        #endregion

        /// <summary>
        /// Added increments and any other action decrements, so the count stays right only while
        /// every Added error is matched by exactly one removal.
        /// </summary>
        private int _numberOfValidationErrors = 0;
        /// <summary>
        /// One rule instance is shared by UpdateValidation: it is the ValidationRule on the combo
        /// box binding and the rule named in the errors marked by hand.
        /// </summary>
        private Validation.ModbusRtuStopbitsParityValidationRule _modbusRtuStopbitsParityValidationRule = new Validation.ModbusRtuStopbitsParityValidationRule();

        public PageCommunicationOutputModbusRtu()
        {
            InitializeComponent();
            TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;
            // The view model works on the currently edited set's model, so
            // SettingEditor.CurrentEditedSetViewModel must be set before this page is constructed.
            _viewModel = new ViewModelCommunicationOutputModbusRtu(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
            DataContext = _viewModel;
        }

        #region IPageBasel

        public event OnPageClosed On_PageClose;
        public void ClosePage(bool pageDialogResult)
        {
            // The result is stored before the event is raised, so handlers can read
            // PageDialogResult.
            PageDialogResult = pageDialogResult;
            On_PageClose.Invoke(this);
        }
        public bool PageDialogResult
        {
            get;
            set;
        }

        #endregion

        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelCommunicationOutputModbusRtu)DataContext).HasValidationErrors = (_numberOfValidationErrors > 0);
        }


        private void TelegramInputOptions_EditButtonClicked()
        {
            // The configuration must be set before navigating so the options page can read it and
            // later navigate back to this page's URI.
            SettingEditor.TelegramInputOptionsConfiguration = new Classes.TelegramInputOptionsConfiguration()
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = @"pack://application:,,,/View/Mockup/PageCommunicationOutputModbusRtu.xaml",
                SupportsRegisterInput = false
            };
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }

        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            // With any error only the warning is shown and the page stays open.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid()
                    || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                bool quitProcedure = true;
                // Only detail setting changes trigger the prompt here. Cancel or None keeps the
                // page, No reverts, Yes commits, and with no changes the edits are cancelled.
                if (_viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.None: quitProcedure = false; break;
                        case MessageBoxResult.No: PageDialogResult = false; break;
                        case MessageBoxResult.Yes: PageDialogResult = true; break;
                    }
                else
                    PageDialogResult = false;

                if (quitProcedure)
                {
                    ApplyUserReply(PageDialogResult);
                    NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        private void ApplyUserReply(bool userReply)
        {
            // Commits the selected communication and then its detail settings, and flags the set
            // model as changed. Any other reply cancels both edits.
            if (userReply == true)
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.EndEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.HasChanges = true;
            }
            else
            {
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.CancelEdit();
                SettingEditor.CurrentEditedSetViewModel.Model.SelectedCommunication.DetailSettings.CancelEdit();
            }
        }

        public void ButtonBackSettingsList_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid()
                    || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // The sender is a CancelNavigationEventArgs only when called from Navigating, so
                // button clicks skip this.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool quitProcedure = true;
                // Unlike back once, this also prompts when the set model or its settings version
                // has changes.
                if (SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges || _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.None:
                            quitProcedure = false;
                            if (sender.GetType() == typeof(CancelNavigationEventArgs))
                                (sender as CancelNavigationEventArgs).CancelNavigation = true;
                            break;
                        case MessageBoxResult.No: PageDialogResult = false; break;
                        case MessageBoxResult.Yes: PageDialogResult = true; break;
                    }
                else
                    PageDialogResult = false;

                if (quitProcedure)
                {
                    ApplyUserReply(PageDialogResult);

                    if (PageDialogResult == true)
                    {
                        // After Yes the version is persisted, and the page is left only if saving
                        // succeeds. Otherwise host navigation is cancelled and the user stays
                        // here.
                        if (SettingEditor.SaveSettingsVersion())
                            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                        else if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                            (sender as CancelNavigationEventArgs).CancelNavigation = true;
                    }
                    else
                        NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsList.xaml"));
                }
            }
        }

        private void ButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Save commits without a prompt but is blocked by the same checks as the back buttons.
            if (_viewModel.HasValidationErrors || !_viewModel.Model.IsValid() || !_viewModel.Model.SelectedCommunication.IsValid()
                    || !_viewModel.Model.SelectedCommunication.DetailSettings.IsValid())
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            ApplyUserReply(true);
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        private void ButtonUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Undo reverts without any validation check.
            ApplyUserReply(false);
            NavigationService.Navigate(new Uri(@"pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        private void ComboboxStopbits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateValidation(sender);
        }

        private void ComboboxParity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateValidation(sender);
        }

        /// <summary>
        /// Replaces the rules on the sender's SelectedValue binding with the shared rule, then
        /// checks the model's data bits and parity. With DataBit 7 and ParityId 0, both combo boxes
        /// are marked invalid with a translated tooltip and HasValidationErrors is set. With any
        /// other pair, for example 8 and 0, both marks and tooltips are cleared.
        /// </summary>
        private void UpdateValidation(object sender)
        {
            Binding bindingParityDataBitsValidation = BindingOperations.GetBinding(sender as ComboBox, Selector.SelectedValueProperty);
            // Clearing first keeps repeated selection changes from piling up copies of the rule.
            bindingParityDataBitsValidation.ValidationRules.Clear();
            bindingParityDataBitsValidation.ValidationRules.Add(_modbusRtuStopbitsParityValidationRule);

            var currentDataBits = _viewModel.Model.CommunicationSettings.DataBit;
            var currentParity = _viewModel.Model.CommunicationSettings.ParityId;

            if (currentDataBits == 7 && currentParity == 0)
            {
                ((ComboBox)sender).GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
                _modbusRtuStopbitsParityValidationRule.Validate(false, null);
                _viewModel.HasValidationErrors = true;
                System.Windows.Controls.Validation.MarkInvalid(ComboboxParity.GetBindingExpression(Selector.SelectedValueProperty), new ValidationError(_modbusRtuStopbitsParityValidationRule, ComboboxParity.GetBindingExpression(Selector.SelectedValueProperty)));
                System.Windows.Controls.Validation.MarkInvalid(ComboboxDatabits.GetBindingExpression(Selector.SelectedValueProperty), new ValidationError(_modbusRtuStopbitsParityValidationRule, ComboboxDatabits.GetBindingExpression(Selector.SelectedValueProperty)));
                ComboboxParity.SetValue(ToolTipProperty, LocalizationManager.GetTranslatedText(@"InvalidParityDatabitsCombination"));
                ComboboxDatabits.SetValue(ToolTipProperty, LocalizationManager.GetTranslatedText(@"InvalidParityDatabitsCombination"));
            }
            else
            {
                // Falls back to the binding error counter rather than false, so errors on other
                // fields still block leaving.
                _viewModel.HasValidationErrors = (_numberOfValidationErrors > 0);
                System.Windows.Controls.Validation.ClearInvalid(ComboboxParity.GetBindingExpression(Selector.SelectedValueProperty));
                System.Windows.Controls.Validation.ClearInvalid(ComboboxDatabits.GetBindingExpression(Selector.SelectedValueProperty));
                ComboboxParity.SetValue(ToolTipProperty, null);
                ComboboxDatabits.SetValue(ToolTipProperty, null);
            }

            // Forces a layout pass so the error marks and tooltips show at once.
            UpdateLayout();
        }
    }
}
