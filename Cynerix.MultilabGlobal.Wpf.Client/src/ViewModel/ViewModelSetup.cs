/*
 * Backs the setup view. It wraps a ModelSetup built from per-place parameter dictionaries and an
 * instrument mode, and opens modal dialogs for temperature mode, communication settings, wireless
 * power settings and single-parameter edits. The three settings dialogs dim the Page passed as the
 * command parameter to half opacity while open and restore it on close. A parameter edit brackets
 * the dialog with BeginEdit and then EndEdit or CancelEdit, and afterwards sets ParametersChanged,
 * which gates SaveCommand. Saving persists the current values, commits every parameter and clears
 * the flag.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.View.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

#endregion

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelSetup : ViewModelBase
    {
        #region Properties

        private ModelSetup _modelSetup;

        /// <summary>
        /// The setter always raises PropertyChanged, even when the same model is assigned again.
        /// </summary>
        public ModelSetup ModelSetup
        {
            get { return _modelSetup; }
            set
            {
                _modelSetup = value;
                OnPropertyChanged(() => ModelSetup);
            }
        }

        #region EditTemperatureModeCommand

        private ICommand _editTemperatureModeCommand;

        /// <summary>
        /// Created once on first read. The Page to dim is expected as the command parameter.
        /// </summary>
        public ICommand EditTemperatureModeCommand
        {
            get
            {
                if (_editTemperatureModeCommand == null)
                {
                    _editTemperatureModeCommand = new RelayCommand<object>(EditTemperatureMode);
                }
                return _editTemperatureModeCommand;
            }
        }

        #endregion

        #region EditWirelessPowerSettingsCommand

        private ICommand _editWirelessPowerSettingsCommand;

        public ICommand EditWirelessPowerSettingsCommand
        {
            get
            {
                if (_editWirelessPowerSettingsCommand == null)
                {
                    _editWirelessPowerSettingsCommand = new RelayCommand<object>(EditWirelessPowerSettings);
                }
                return _editWirelessPowerSettingsCommand;
            }
        }

        #endregion

        #region EditCommunicationSettingsCommand

        private ICommand _editCommunicationSettingsCommand;
        private ICommand _saveCommand;
        private ICommand _editCommand;

        public ICommand EditCommunicationSettingsCommand
        {
            get
            {
                if (_editCommunicationSettingsCommand == null)
                {
                    _editCommunicationSettingsCommand = new RelayCommand<object>(
                        EditCommunicationSettings);
                }
                return _editCommunicationSettingsCommand;
            }
        }

        #endregion

        #region SaveCommand

        public ICommand SaveCommand
        {
            get
            {
                // The second lambda is CanExecute, so saving is possible only while
                // ParametersChanged is true.
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand<object>(
                        o => { SaveChanges(o); },
                        o => ParametersChanged);
                return _saveCommand;
            }
        }

        /// <summary>
        /// The flag lives on the model, not here. The getter throws if _modelSetup is null, and
        /// only the constructor sets it.
        /// </summary>
        public bool ParametersChanged
        {
            get { return _modelSetup.ParametersChanged; }
            set
            {
                if (_modelSetup.ParametersChanged != value)
                {
                    _modelSetup.ParametersChanged = value;
                    OnPropertyChanged(() => ParametersChanged);
                }
            }
        }

        #endregion

        #region EditCommand

        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new RelayCommand<object>(EditSelectedUsedParameter);
                }
                return _editCommand;
            }
        }

        /// <summary>
        /// The parameter must be a UsedParameter, or the cast throws. The dialog's DataContext must
        /// be a ViewModelUsedParameterDetail, whose list is replaced by a one-item list holding
        /// this same instance, so the dialog edits this object directly.
        /// </summary>
        private void EditSelectedUsedParameter(object param)
        {
            UsedParameter parameter = (UsedParameter)param;
            UsedParameterDetail window = new UsedParameterDetail();

            ((ViewModelUsedParameterDetail) window.DataContext).ModelUsedParameterDetail.UsedParameterList = new List<UsedParameter>();
            ((ViewModelUsedParameterDetail) window.DataContext).ModelUsedParameterDetail.UsedParameterList.Add(parameter);

            // Called before the dialog opens and paired with exactly one EndEdit or CancelEdit in
            // the Closed handler.
            parameter.BeginEdit();

            window.Closed += (s, e) =>
                {
                    UsedParameterDetail sender1 = (UsedParameterDetail)s;
                    // A null DialogResult, as when the window is closed without a result, is
                    // treated like false and cancels the edit.
                    if (sender1.DialogResult.HasValue ? sender1.DialogResult.Value : false)
                    {
                        parameter.EndEdit();
                    }
                    else { parameter.CancelEdit(); }

                    // Set even after a cancel. It is written to the model field directly, so no
                    // PropertyChanged for ParametersChanged is raised here.
                    _modelSetup.ParametersChanged = true;
                };

            // ShowDialog blocks until the window closes, so the Closed handler has already run
            // when this method returns.
            window.Owner = App.Current.MainWindow;
            window.ShowDialog();

        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// The parameter must be a Page. Only a true DialogResult navigates the page to
        /// PageSetup.xaml again, which loads the setup view anew. Opacity is restored in every
        /// case.
        /// </summary>
        private void EditTemperatureMode(object param)
        {
            ((Page)param).Opacity = 0.5;
            TemperatureModeDetail temperatureModeDetail = new TemperatureModeDetail();
            temperatureModeDetail.Closed += (s, e) =>
                    {
                        ((Page) param).Opacity = 1;
                        if (temperatureModeDetail.DialogResult.HasValue ? temperatureModeDetail.DialogResult.Value : false)
                        {
                            ((Page)param).NavigationService.Navigate(new Uri("pack://application:,,,/View/Pages/PageSetup.xaml"));
                        }
                    };
            temperatureModeDetail.Owner = App.Current.MainWindow;
            temperatureModeDetail.ShowDialog();
        }

        /// <summary>
        /// Opacity is restored on close whatever the dialog result, and nothing is reloaded.
        /// </summary>
        private void EditCommunicationSettings(object param)
        {
            ((Page)param).Opacity = 0.5;
            CommunicationSettings communicationSettings = new CommunicationSettings();
            communicationSettings.Closed += (s, e) =>
                                                {
                                                ((Page)param).Opacity = 1;
                                                };
            communicationSettings.Owner = App.Current.MainWindow;
            communicationSettings.ShowDialog();
        }

        private void EditWirelessPowerSettings(object param)
        {
            ((Page)param).Opacity = 0.5;
            WirelessPowerSettings wirelessPowerSettings = new WirelessPowerSettings();
            wirelessPowerSettings.Closed += (s, e) =>
                {
                    ((Page)param).Opacity = 1;
                };
            wirelessPowerSettings.Owner = App.Current.MainWindow;
            wirelessPowerSettings.ShowDialog();
        }

        /// <summary>
        /// CurrentParameterValues is nested by place, then by integer key. The whole structure is
        /// saved first, then CommitChanges runs on every UsedParameter in every place. The flag is
        /// cleared through the property so bindings are notified.
        /// </summary>
        private void SaveChanges(object param)
        {
            ModelSetup.SaveParameters(ModelSetup.CurrentParameterValues);
            foreach (var currentpair in ModelSetup.CurrentParameterValues)
            {
                foreach (var pair in currentpair.Value)
                {
                    pair.Value.CommitChanges();
                }
            }
            ParametersChanged = false;
        }

        /// <summary>
        /// Left empty because the constructor creates the model from its arguments.
        /// </summary>
        protected override void InitializeViewModel()
        {
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The model is assigned through the property setter, so a notification is raised during
        /// construction.
        /// </summary>
        public ViewModelSetup(
            CustomCollections.SerializableDictionary<Cynerix.MultilabGlobal.Service.General.Place.Places, CustomCollections.SerializableDictionary<int, UsedParameter>> Parameters, Cynerix.MultilabGlobal.Service.General.Enums.InstrumentMode stationMode)
        {
            ModelSetup = new ModelSetup(Parameters, stationMode);
        }

        #endregion

    }
}
