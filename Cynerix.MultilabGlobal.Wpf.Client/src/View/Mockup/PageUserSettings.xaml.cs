using System.Windows;
using System.Windows.Controls;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.CustomEventArgs;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.Interface;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageUserSettings.xaml
    /// </summary>
    public partial class PageUserSettings : INavigating
    {
        #region Instance

        private ViewModelUserSettings _viewModel;

        #region Instance

        /// <summary>
        /// Added raises the count and any other action lowers it; HasValidationErrors is true while
        /// it stays above zero.
        /// </summary>
        private int _numberOfValidationErrors = 0;

        #endregion

        public PageUserSettings()
        {
            InitializeComponent();

            ModelUserSettings ms = IsolatedStorage.DeSerializeObject<ModelUserSettings>(IsolatedStorageLocations.MultilabUserSettings.ToString());

            //A user settings model may not have been deserialized during application start, so we're temporarily assigning
            //the default language, should the model really not have any
            if (ms != null && ms.Language == null)
            {
                ms.Language = ServiceCache.Languages.Find(l => l.LanguageId == 1);
            }

            _viewModel = new ViewModelUserSettings();

            // If nothing was deserialized, the view model keeps its own Model.
            if (ms != null)
            {
                _viewModel.Model = ms;
            }

            //data context is now the viewmodel
            DataContext = _viewModel;

            //set the app property to be able send the changes to the notification window
            App.Current.Properties["UserSettings"] = _viewModel;

            // Declared null first so the delegate can refer to itself and detach after its first
            // run. A later Loaded, such as returning to the page, then does not restart the edit
            // or clear HasChanges.
            RoutedEventHandler routedEventHandler = null;
            routedEventHandler = delegate(object s, RoutedEventArgs e)
                {
                    _viewModel.Model.BeginEdit();
                    _viewModel.Model.Configuration.BeginEdit();

                    // These are cleared after BeginEdit so the page opens with no pending changes,
                    // and leaving it right away asks nothing.
                    _viewModel.Model.HasChanges = false;
                    _viewModel.Model.Configuration.HasChanges = false;

                    this.Loaded -= routedEventHandler;
                };
            this.Loaded += routedEventHandler;
        }

        #region Methods

        /// <summary>
        /// Performs necessary actions when the Validation.Error event is raised.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            //Represents the context when the event is raised
            if (e.Action == ValidationErrorEventAction.Added)
                _numberOfValidationErrors++;
            else
                _numberOfValidationErrors--;

            ((ViewModelUserSettings)DataContext).HasValidationErrors = _numberOfValidationErrors > 0 ? true : false;
        }

        #endregion

        #endregion

        #region Navigation

        /// <summary>
        /// Method which triggers the navigation event
        /// </summary>
        /// <param name="e">Representing possible arguments regarding the checking of data (if there is data, the navigation may need to be delayed).</param>
        public void Navigating(CancelNavigationEventArgs e)
        {
            SavePendingChanges(e);
        }

        internal void SavePendingChanges(object reference)
        {
            // Remaining errors block leaving. Only a CancelNavigationEventArgs caller gets its
            // navigation cancelled; any other caller just returns with nothing saved.
            if (_viewModel.HasValidationErrors)
            {
                //We need to distinguish if this method was called either from the Navigating method or ViewModel..
                if (reference != null && reference.GetType() == typeof(CancelNavigationEventArgs))
                    (reference as CancelNavigationEventArgs).CancelNavigation = true;

                return;
            }

            //The regular procedure of saving data when the page changes
            if (_viewModel.Model.HasChanges || _viewModel.Model.Configuration.HasChanges)
            {
                switch (LightBoxUtils.GetSaveConfirmation())
                {
                    case MessageBoxResult.Yes:
                        _viewModel.SaveCommand.Execute(this);
                        break;
                    case MessageBoxResult.No:
                        _viewModel.CancelCommand.Execute(this);
                        break;
                    // A dialog closed without a choice is treated like Cancel and keeps the user
                    // on the page.
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        // The exact-type check means a subclass of CancelNavigationEventArgs would
                        // not be cancelled.
                        if (reference != null && reference.GetType() == typeof(CancelNavigationEventArgs))
                            (reference as CancelNavigationEventArgs).CancelNavigation = true;
                        break;
                }
                // The navigation home below happens only when there are neither errors nor
                // changes.
                return;
            }

            _viewModel.NavigateToHome(this);
        }

        #endregion
    }
}
