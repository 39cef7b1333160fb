/*
 * Code-behind for a WPF page that edits the serial output communication settings of the settings
 * set that SettingEditor is currently editing. The constructor builds the view model from that
 * set's model and its telegrams, and makes it the DataContext. The back, save and undo handlers
 * end in ApplyUserReply, which either commits or rolls back the edits on the selected
 * communication and its detail settings, and then navigate away. Navigating reuses the
 * back-to-list handler and passes it the cancel arguments so that handler can veto the navigation.
 * Two event handlers keep validation state on the view model: one for the parity/data bits/stop
 * bits combo boxes and one that counts binding errors.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Validation;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client
{
    /// <summary>
    /// Interaction logic for PageCommunicationOutputSerial.xaml
    /// </summary>
    public partial class PageCommunicationOutputSerial : Page, IPageBase, INavigating
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext, so the XAML bindings and
        /// these handlers share the same model.
        /// </summary>
        private ViewModelCommunicationOutputSerial _viewModel;
        /// <summary>
        /// Running count of binding validation errors. It goes up on Added and down on any other
        /// action, and its sign drives UserInterfaceInputError.
        /// </summary>
        private int _numberOfValidationErrors;

        #region INavigating members

        /// <summary>
        /// Passes the cancel arguments as the sender. The back-to-list handler can then set
        /// CancelNavigation when validation fails, when the prompt is dismissed or when saving the
        /// version fails.
        /// </summary>
        public void Navigating(CancelNavigationEventArgs e)
        {
            ButtonBackSettingsList_Click(e, null);
        }
        #endregion

        public PageCommunicationOutputSerial()
        {
            InitializeComponent();

            TelegramInputOptions.EditButtonClicked += TelegramInputOptions_EditButtonClicked;

            // Both arguments come from SettingEditor's currently edited set. ToList copies the
            // telegrams into a new list before handing them over.
            _viewModel = new ViewModelCommunicationOutputSerial(SettingEditor.CurrentEditedSetViewModel.Model, SettingEditor.CurrentEditedSetViewModel.Model.SettingsDetails.Telegrams.ToList());
            DataContext = _viewModel;
        }
        /// <summary>
        /// One rule instance is shared by all three combo boxes. It is attached to whichever box
        /// changed and is used as the rule object of the errors set on all three.
        /// </summary>
        private SerialOutputCommunicationComPortSettingsValidationRule _validationRule = new SerialOutputCommunicationComPortSettingsValidationRule();
        
        #region IPageBase interface implementation

        /// <summary>
        /// Raised by ClosePage after PageDialogResult has been set, so subscribers can read the
        /// outcome.
        /// </summary>
        public event OnPageClosed On_PageClose;      

        public void ClosePage(bool pageDialogResult)
        {
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        /// <summary>
        /// The back handlers also store the user's save choice here, and ApplyUserReply then
        /// receives it.
        /// </summary>
        public bool PageDialogResult { get; set; }

        #endregion

        /// <summary>
        /// Returns to the settings overview. Only the detail settings' HasChanges decides whether
        /// to prompt here; the back-to-list handler also checks set-level changes.
        /// </summary>
        private void ButtonBackOnce_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
            }
            else
            {
                bool save = true;
                if (_viewModel.Model.SelectedCommunication.DetailSettings.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        // Dismissing the prompt keeps the user on the page with nothing applied.
                        // No rolls the edits back and Yes commits them.
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            save = false;
                            break;
                        case MessageBoxResult.No:
                            PageDialogResult = false;
                            break;
                        case MessageBoxResult.Yes:
                            PageDialogResult = true;
                            break;
                    }    
                }
                else
                    PageDialogResult = false;

                // When save is false, nothing is applied and the page stays open.
                if (save)
                {
                    ApplyUserReply(PageDialogResult);
                    NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
                }
            }
        }

        /// <summary>
        /// True calls EndEdit on the selected communication and its detail settings and flags the
        /// whole set model as changed. False calls CancelEdit on both and leaves the set's
        /// HasChanges as it was.
        /// </summary>
        private void ApplyUserReply(bool userReply)
        {
            if (userReply)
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

        /// <summary>
        /// Public because Navigating calls it with a CancelNavigationEventArgs as the sender. The
        /// XAML button calls it with its own sender.
        /// </summary>
        public void ButtonBackSettingsList_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                // Only a call that comes from Navigating carries cancel arguments, so only
                // external navigation gets vetoed.
                if (sender != null && sender.GetType() == typeof(CancelNavigationEventArgs))
                    (sender as CancelNavigationEventArgs).CancelNavigation = true;
            }
            else
            {
                bool save = true;
                bool changesInPage = _viewModel.Model.SelectedCommunication.DetailSettings.HasChanges;
                
                // Prompts if anything changed on this page, on the set's view model or in the
                // settings version.
                if (changesInPage || SettingEditor.CurrentEditedSetViewModel.ModelHasChanges || SettingEditor.CurrentEditedSetViewModel.Model.SettingsVersion.HasChanges)
                {
                    switch (LightBoxUtils.GetSaveConfirmation())
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.Cancel:
                            save = false;
                            // Vetoes the pending navigation because the user dismissed the prompt.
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
                }
                else
                    PageDialogResult = false;


                if (save)
                {
                    ApplyUserReply(PageDialogResult);

                    // Yes also persists the whole settings version. The page navigates only if
                    // SaveSettingsVersion returns true; otherwise it stays, even though
                    // ApplyUserReply has already committed the edits.
                    if (PageDialogResult)
                    {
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

        /// <summary>
        /// Commits without a prompt and is blocked only by validation errors.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.HasValidationErrors)
            {
                LightBoxUtils.GetValidationErrorsWarning();
                return;
            }
            ApplyUserReply(true);

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Rolls back this page's edits and navigates without checking validation.
        /// </summary>
        private void ButtonUndo_Click(object sender, RoutedEventArgs e)
        {
            ApplyUserReply(false);

            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageSettingsOverview.xaml"));
        }

        /// <summary>
        /// Stores the setup for the input options page, with this page's pack URI as
        /// NavigationSource and register input switched off, then navigates there.
        /// </summary>
        private void TelegramInputOptions_EditButtonClicked()
        {
            SettingEditor.TelegramInputOptionsConfiguration = new TelegramInputOptionsConfiguration()
            {
                BreadCrumbHeader = _viewModel.BreadCrumbHeader,
                NavigationSource = "pack://application:,,,/View/Mockup/PageCommunicationOutputSerial.xaml",
                SupportsRegisterInput = false
            };
            NavigationService.Navigate(new Uri("pack://application:,,,/View/Mockup/PageLevel2InputOptions.xaml"));
        }

        /// <summary>
        /// Shared selection handler for the parity, data bits and stop bits combo boxes.
        /// </summary>
        private void ComboBoxParityDataBitsStopBits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the rules before adding the shared one keeps exactly one copy of it on this
            // binding across repeated selections.
            Binding binding = BindingOperations.GetBinding((ComboBox)sender, ComboBox.SelectedValueProperty);
            binding.ValidationRules.Clear();
            binding.ValidationRules.Add(_validationRule);

            int dataBit = _viewModel.Model.CommunicationSettings.DataBit;
            int parity = _viewModel.Model.CommunicationSettings.ParityId;
            int stopBits = _viewModel.Model.CommunicationSettings.StopBitId;

            // Rejects 7 data bits with ParityId 0 and StopBitId 1 or 2. Example: DataBit 7,
            // ParityId 0, StopBitId 2 is invalid, while DataBit 8 with the same ids is valid.
            if ((dataBit == 7 && stopBits == 1 && parity == 0) || (dataBit == 7 && stopBits == 2 && parity == 0))
            {

                ((ComboBox) sender).GetBindingExpression(ComboBox.SelectedValueProperty).UpdateSource();
                // The result of Validate is not used; the error state is set by hand below.
                _validationRule.Validate(false, null);
                // Makes the back and save handlers block while this combination is selected.
                _viewModel.HasValidationErrors = true;
                // All three boxes are marked, not only the one that changed, so the whole
                // combination shows as invalid.
                System.Windows.Controls.Validation.MarkInvalid(ComboBoxParity.GetBindingExpression(ComboBox.SelectedValueProperty),
                    new ValidationError(_validationRule, ComboBoxParity.GetBindingExpression(ComboBox.SelectedValueProperty)));
                System.Windows.Controls.Validation.MarkInvalid(ComboBoxDataBits.GetBindingExpression(ComboBox.SelectedValueProperty),
                    new ValidationError(_validationRule, ComboBoxDataBits.GetBindingExpression(ComboBox.SelectedValueProperty)));
                System.Windows.Controls.Validation.MarkInvalid(ComboBoxStopBits.GetBindingExpression(ComboBox.SelectedValueProperty),
                    new ValidationError(_validationRule, ComboBoxStopBits.GetBindingExpression(ComboBox.SelectedValueProperty)));
                // Each box gets the same translated tooltip explaining the rejected combination.
                ComboBoxParity.SetValue(ToolTipProperty, LocalizationManager.GetTranslatedText("InvalidParityDatabitsStopbitsCombination"));
                ComboBoxDataBits.SetValue(ToolTipProperty, LocalizationManager.GetTranslatedText("InvalidParityDatabitsStopbitsCombination"));
                ComboBoxStopBits.SetValue(ToolTipProperty, LocalizationManager.GetTranslatedText("InvalidParityDatabitsStopbitsCombination"));
            }
            else
            {
                // A valid combination clears HasValidationErrors, the marked errors and the
                // tooltips on all three boxes.
                _viewModel.HasValidationErrors = false;
                System.Windows.Controls.Validation.ClearInvalid(ComboBoxParity.GetBindingExpression(ComboBox.SelectedValueProperty));
                System.Windows.Controls.Validation.ClearInvalid(ComboBoxDataBits.GetBindingExpression(ComboBox.SelectedValueProperty));
                System.Windows.Controls.Validation.ClearInvalid(ComboBoxStopBits.GetBindingExpression(ComboBox.SelectedValueProperty));
                ComboBoxParity.SetValue(ToolTipProperty, null);
                ComboBoxDataBits.SetValue(ToolTipProperty, null);
                ComboBoxStopBits.SetValue(ToolTipProperty, null);
            }
        }

        /// <summary>
        /// Handles binding validation errors. Example: two Added events then one removal leave the
        /// count at 1, so UserInterfaceInputError stays true.
        /// </summary>
        private void CommunicationOutputSerial_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            _viewModel.UserInterfaceInputError = _numberOfValidationErrors > 0 ? true : false;
        }


    }
}
