using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Proxies;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.Classes;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using System;
using System.Windows;
using Cynerix.MultilabGlobal.Service.General;
using System.Windows.Threading;
using MlgMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MlgMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>
    /// ViewModel class for the Model class <see cref="ModelUserSettings"/>
    /// </summary>
    public class ViewModelUserSettings : ViewModelBase
    {
        private ModelUserSettings _model;
        private UserSettingGroup _selectedUserSettingGroup;
        private ICommand _selectUserSettingGroupCommand;
        private ICommand _saveCommand;
        private ICommand _cancelCommand;
        ObservableCollection<TranslatedItem> _ColorSchemes;
        private List<UserSettingGroup> _userSettingGroups;

        /// <summary>
        /// Command to cancel the user settings. Nothing will be saved.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Created once and cached, so every bound control gets the same command instance.
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand<object>(o => Cancel(o), o => true);

                return _cancelCommand;
            }
        }

        /// <summary>
        /// Command to save the user settings.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(o => Save(o), o => CanSave());

                return _saveCommand;
            }
        }

        /// <summary>
        /// Commands the user setting group command.
        /// </summary>
        public ICommand SelectUserSettingGroupCommand
        {
            get
            {
                if (_selectUserSettingGroupCommand == null)
                    _selectUserSettingGroupCommand = new RelayCommand<object>(o => SelectUserSettingGroup(o), o => true);

                return _selectUserSettingGroupCommand;
            }
        }

        /// <summary>
        /// Gets or sets the model of this ViewModel.
        /// </summary>
        /// <value>The model.</value>
        public ModelUserSettings Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged(() => Model);
                }
            }
        }

        /// <summary>
        /// Range(1, 4) yields 1, 2, 3, 4.
        /// </summary>
        private List<int> _thicknesses = Enumerable.Range(1, 4).ToList();

        [System.Xml.Serialization.XmlIgnore]
        public List<int> Thicknesses
        {
            get { return _thicknesses; }
        }

        /// <summary>
        /// Gets or sets the selected user setting group.
        /// </summary>
        /// <value>
        /// The selected user setting group.
        /// </value>
        public UserSettingGroup SelectedUserSettingGroup
        {
            get
            {
                return _selectedUserSettingGroup;
            }
            set
            {
                if (_selectedUserSettingGroup != value)
                {
                    _selectedUserSettingGroup = value;
                    OnPropertyChanged(() => SelectedUserSettingGroup);
                }
            }
        }
        /// <summary>
        /// Gets the keyboard layout.
        /// </summary>
        /// <value>
        /// The keyboard layout.
        /// </value>
        public string KeyboardLayout
        {
            get
            {
                try
                {
                    // Find returns null for an unknown id. The resulting NullReferenceException is
                    // rethrown wrapped, with the original as inner exception.
                    return ServiceCache.KeyboardLayouts.Find(k => k.KeyboardLayoutId == Model.KeyboardLayout).Layout;
                }
                catch (Exception ex)
                {
                    //Id not found
                    throw new Exception("property get KeyboardLayout exception", ex);
                }
            }
        }

        /// <summary>
        /// Gets the Date Format string.
        /// </summary>
        /// <value>
        /// The Date Format string.
        /// </value>
        public string DateFormat
        {
            get
            {
                try
                {
                    // Same as KeyboardLayout: an unknown DateFormat id surfaces as a wrapped
                    // NullReferenceException.
                    return ServiceCache.DateFormats.Find(k => k.DateFormatId == Model.DateFormat).FormatString;
                }
                catch (Exception ex)
                {
                    //Id not found
                    throw new Exception("property get DateFormat exception", ex);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color schemes.
        /// </summary>
        /// <value>
        /// The color schemes.
        /// </value>
        public ObservableCollection<TranslatedItem> ColorSchemes
        {
            get
            {
                return _ColorSchemes;
            }
            set
            {
                if (_ColorSchemes != value)
                {
                    _ColorSchemes = value;
                    OnPropertyChanged(() => ColorSchemes);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user setting groups.
        /// </summary>
        /// <value>
        /// The user setting groups.
        /// </value>
        public List<UserSettingGroup> UserSettingGroups
        {
            get
            {
                return _userSettingGroups;
            }
            set
            {
                if (_userSettingGroups != value)
                {
                    _userSettingGroups = value;
                    OnPropertyChanged(() => UserSettingGroups);
                }
            }
        }

        /// <summary>
        /// Initializes the view model and all of it child view models.
        /// </summary>
        protected override void InitializeViewModel()
        {
            //Set default settings. This section is a fallback in case something is to old or not existing in the settings file.
            base.InitializeViewModel();
            // Only a missing Model is replaced. A Model assigned before initialization is kept.
            if (Model == null)
                Model = new ModelUserSettings();

            ColorSchemes = LocalizationUtils.GetTranslatableEnum(typeof(MultilabColorSchemes), false);

            // Assigned to the field, so no PropertyChanged is raised for UserSettingGroups here.
            // One group is created for each EnumUserSettingGroup value.
            _userSettingGroups = GeneralUtils.GetListOfEnumeration<EnumUserSettingGroup>()
                .Select(v => new UserSettingGroup(v)).ToList();
        }

        /// <summary>
        /// Selects the group of the user setting.
        /// </summary>
        /// <param name="o">The o.</param>
        private void SelectUserSettingGroup(object o)
        {
            // The is check is already false for null. Any argument that is not a UserSettingGroup
            // clears the selection.
            if (o != null && o is UserSettingGroup)
                SelectedUserSettingGroup = (UserSettingGroup)o;
            else
                SelectedUserSettingGroup = null;
        }

        /// <summary>
        /// Determines whether this instance can Save.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can Save; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSave()
        {
            // Save is enabled when either the settings or their nested Configuration have changes.
            // This relies on Model being non-null, which InitializeViewModel guarantees.
            return _model.HasChanges || Model.Configuration.HasChanges;
        }

        /// <summary>
        /// Deduces theme and language will be applied if changed.
        /// </summary>
        /// <param name="o">dialog result/caller</param>
        private void SaveSettings(object o)
        {
            try
            {
                Model.EndEdit();
                Model.Configuration.EndEdit();

                MlgLogger.Instance.WriteLogEntryAssync("saving " + Model.ToString(), CategorySource.Backend, System.Diagnostics.TraceEventType.Information, (PriorityFilter)UserFilters.UserHighVolume);
                // Must follow the two EndEdit calls so the stored file contains the committed
                // edits. Every step after this runs against settings that are already persisted.
                IsolatedStorage.SerializeObject<ModelUserSettings>(Model, IsolatedStorageLocations.MultilabUserSettings.ToString());

                //make current settings public within application
                App.Current.ViewModelUserSettings = this;

                // set The Display-Interval in App
                App.Current.DisplayMeasurementInterval = Model.DisplayMeasurementInterval;

                // set The FreezeZoom-Option in App
                App.Current.Properties["bool_FreezeZoom"] = Model.FreezeZoom;

                //Changing the language
                string cultureName = LocalizationManager.UpdateValues(new System.Globalization.CultureInfo(Model.Language.LanguageCode, false));
                // Find returns null when no layout matches Model.KeyboardLayout, and .Layout then
                // throws. The settings file was already written, so the catch below shows the
                // failure message even though the new values are stored.
                System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage = new System.Globalization.CultureInfo(ServiceCache.KeyboardLayouts.Find(k => k.KeyboardLayoutId == Model.KeyboardLayout).Layout);
                MlgLogger.Instance.WriteLogEntryAssync(cultureName, CategorySource.Application, System.Diagnostics.TraceEventType.Information, (PriorityFilter)UserFilters.SystemReadyOnOff);
                //SecurityCheck must be notified because userlevel priviledges could have changed
                SecurityInstance.Instance.RefreshBindings();
                // Runs last, after the culture, input language and security bindings change, so
                // every bound value on screen is re-resolved against the new state.
                UpdateAllChildren(App.Current.MainWindow);
            }
            catch (Exception)
            {
                // Reached for any failure above, including failures after the file was written.
                WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("UserSettingsSaveFailedMessage"),
                    LocalizationManager.GetTranslatedText("UserSettingsSaveFailedTitle"),
                    MlgMessageBoxButtons.OK, MlgMessageBoxIcon.Hand, null);
            }
        }

        private void UpdateBindings(DependencyObject obj)
        {
            var dependencyProperties = GetDependencyProperties(obj);

            foreach (DependencyProperty element in dependencyProperties)
            {
                // A property has either a single binding or a multi binding, so at most one of
                // these two calls returns an expression. UpdateTarget re-reads the source, so
                // converters run again with the new culture and date format.
                BindingOperations.GetBindingExpression(obj, element)?.UpdateTarget();
                BindingOperations.GetMultiBindingExpression(obj, element)?.UpdateTarget();
            }
        }
        /// <summary>
        /// Lazy iterator that yields only the properties with an active binding on the element's
        /// runtime type.
        /// </summary>
        public IEnumerable GetDependencyProperties(DependencyObject element)
        {
            foreach (var fieldInfo in element.GetType().GetFields(System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance).Where(f => f.FieldType == typeof(DependencyProperty)))
            {
                // Dependency property identifiers are static fields, so they are read with a null
                // target. FlattenHierarchy also returns public static fields declared on base
                // classes, so inherited properties such as those of FrameworkElement are included.
                var dp = (DependencyProperty)fieldInfo.GetValue(null);
                if (BindingOperations.IsDataBound(element, dp))
                {
                    yield return dp;
                }
            }
        }

        private void UpdateAllChildren(UIElement rootElement)
        {
            if (rootElement is NavigationWindow)
            {
                NavigationWindow window = rootElement as NavigationWindow;
                //Recursive
                if (window.Content != null && window.Content is UIElement)
                {
                    // A NavigationWindow's hosted page is walked from its Content before its own
                    // visual children are walked.
                    UpdateAllChildren(window.Content as UIElement);
                }
            }

            //To refresh the values on screen it is necessary to solve the bindings for every
            //single DependencyProperty on every single element, identified by the visual tree.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(rootElement); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(rootElement, i);
                // Runs for every visual child, including ones that are not UIElements. Only
                // UIElements are descended into.
                UpdateBindings(child);

                //Recursive
                if (child != null && child is UIElement)
                {
                    UIElement uiElement = (UIElement)child;
                    // Forces measure and arrange on each element before descending, so text whose
                    // length changed with the language is laid out again. This runs once for every
                    // UIElement in the tree.
                    uiElement.UpdateLayout();
                    UpdateAllChildren(uiElement);
                }
            }
        }

        /// <summary>
        /// Saves the specified object.
        /// </summary>
        /// <param name="o">User Settings Page</param>
        private void Save(object o)
        {
            // restart user-interface
            if (ThemeHelper.ShouldRefreshTheme()) // the selected color scheme is different from the current
            {
                var result = WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText("ColorSchemeRestartMessage"),
                    LocalizationManager.GetTranslatedText("ColorSchemeRestartTitle"),
                    MlgMessageBoxButtons.YesNo, MlgMessageBoxIcon.Question, null);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Saving comes before RefreshTheme, so a restart loads the new settings.
                    // SaveSettings catches its own exceptions, so the theme refresh and restart
                    // still run after a failed save.
                    SaveSettings(o);
                    if (ThemeHelper.RefreshTheme())
                    {
                        // restart to apply the new color scheme
                        ProxyEndpointsConfiguration.RestartApplicationWithCurrentConfiguration();
                    }
                    else
                    {
                        // no restart needed, but check if the navigation is required
                        if (o != null && o is PageUserSettings)
                            NavigateToHome(o);
                    }
                }
                else return; // (no) chosen -> back to setting page
            }
            else
            {
                // no restart needed, save settings
                SaveSettings(o);

                // check if the navigation is required
                if (o != null && o is PageUserSettings)
                    NavigateToHome(o);
            }
        }

        /// <summary>
        /// Cancels the specified o.
        /// </summary>
        /// <param name="o">The o.</param>
        private void Cancel(object o)
        {
            // Reverts both the settings and the nested Configuration, mirroring the two EndEdit
            // calls in SaveSettings.
            Model.CancelEdit();
            Model.Configuration.CancelEdit();

            // check if the navigation is required
            if (o != null && o is PageUserSettings)
                NavigateToHome(o);
        }

        /// <summary>
        /// Requires App.Current.Properties["PageMainInstance"] to hold a PageMain, or the cast
        /// yields null and throws. The data context is refreshed before navigating so the main page
        /// shows the new settings.
        /// </summary>
        public void NavigateToHome(Object o)
        {
            (App.Current.Properties["PageMainInstance"] as PageMain).RefreshDataContext();
            ((PageUserSettings)o).NavigationService.Navigate(App.Current.Properties["PageMainInstance"]);
        }
    }

}
