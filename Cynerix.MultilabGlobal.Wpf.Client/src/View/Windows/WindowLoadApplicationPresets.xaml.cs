/*
 * Modal dialog for choosing one application configuration with preset from a list. The static Show
 * method builds the window, preselects the entry whose PresetId matches the current one, displays
 * it, and then returns the dialog result together with the chosen configuration. The view model's
 * Closed event supplies the dialog result. The combo box handlers compare each new selection with
 * the one captured on load to maintain ConfigurationChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Windows
{
    /// <summary>
    /// Window to load an application configuration with preset.
    /// </summary>
    public partial class WindowLoadApplicationPresets : WindowBase
    {
        #region Member

        private ViewModelLoadApplicationPresets _viewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        private WindowLoadApplicationPresets(IApplicationConfigurationWithPreset[] configurations, IApplicationConfigurationWithPreset selectedConfiguration)
        {
            InitializeComponent();
            _viewModel = new ViewModelLoadApplicationPresets();
            _viewModel.Model.Configurations = configurations.ToList();                      
            // The match is taken from the list itself, so the selection is one of the combo's
            // items; First throws if no entry has that PresetId.
            _viewModel.Model.SelectedConfiguration = configurations.First(configuration => configuration.PresetId == selectedConfiguration.PresetId);            
            DataContext = _viewModel;            
            // Only the first close sets the result; assigning DialogResult on a shown WPF window
            // also closes it.
            _viewModel.Closed += (r) => { if (!DialogResult.HasValue)  DialogResult = r; };            
        }

        #endregion

        #region Properties

        public IApplicationConfigurationWithPreset ConfigurationToLoad
        {
            get { return _viewModel.Model.SelectedConfiguration; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Show Window to Load Preset.
        /// </summary>
        public static bool Show(IApplicationConfigurationWithPreset[] configurations, IApplicationConfigurationWithPreset selectedConfiguration, out IApplicationConfigurationWithPreset newSelectedConfiguration)
        {
            WindowLoadApplicationPresets window = new WindowLoadApplicationPresets(configurations,selectedConfiguration);
            LightBoxUtils.ShowWindowRelative(window, null);

            // These values are read after ShowWindowRelative returns; Value expects a result to
            // have been set before the window closed.
            newSelectedConfiguration = window.ConfigurationToLoad;
            return window.DialogResult.Value;
        }

        /// <summary>
        /// Handles selection change of the configuration combo box.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;

            // The change is flagged only once a baseline exists and the new item differs; for
            // example, reselecting the initially loaded entry resets the flag to false.
            if (!cb.SelectedItem.Equals(_viewModel.PreviousConfiguration) && _viewModel.PreviousConfiguration != null)
                _viewModel.ConfigurationChanged = true;
            else
            {
                _viewModel.ConfigurationChanged = false;
            }
        }

        /// <summary>
        /// Event handler to store initially selected item.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The selection made in the constructor becomes the baseline for detecting later
            // changes.
            _viewModel.PreviousConfiguration = (IApplicationConfigurationWithPreset)((ComboBox)sender).SelectedItem;
        }

        #endregion       
    }
}
