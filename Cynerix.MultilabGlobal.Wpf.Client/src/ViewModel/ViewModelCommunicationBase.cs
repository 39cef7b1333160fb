/*
 * Supplies translated enum lists of application types and communication places as binding sources,
 * tracks the application telegram being edited, and offers two commands that commit pending
 * DataGrid edits. The list setters notify only when a different list instance is assigned. The
 * edited telegram is also stored in the application-wide Properties dictionary, so code without a
 * reference to this view model can read it. Both commands are created on first access, cached, and
 * always executable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelCommunicationBase : ViewModelBase
    {
        /// <summary>
        /// Every application type except the unknown value and the all-applications value.
        /// </summary>
        List<TranslatedItem<TelegramApplicationType>> _availableApplications = 
            LocalizationUtils.GetTranslatableEnum<TelegramApplicationType>().Where(x => x.Key != TelegramApplicationType.UnknownApplicationType && x.Key != TelegramApplicationType.ApplicationTypeAllApplications).ToList();
        /// <summary>
        /// Holds only the all-applications entry, so a selector bound to it offers that single
        /// choice.
        /// </summary>
        List<TranslatedItem<TelegramApplicationType>> _availableSingleApplications =
            LocalizationUtils.GetTranslatableEnum<TelegramApplicationType>().Where(x => x.Key == TelegramApplicationType.ApplicationTypeAllApplications).ToList();
        /// <summary>
        /// Every communication place except the unknown value.
        /// </summary>
        List<TranslatedItem<CommunicationPlace>> _availableCommunicationPlace =
            LocalizationUtils.GetTranslatableEnum<CommunicationPlace>().Where(x => x.Key != CommunicationPlace.UnknownCommunicationPlace).ToList();
        private ApplicationTelegram _currentEditedApplicationTelegram;

        #region Properties
        public List<TranslatedItem<TelegramApplicationType>> AvailableApplications
        {
            get { return _availableApplications; }
            set
            {
                if (_availableApplications != value)
                {
                    this._availableApplications = value;
                    OnPropertyChanged(() => AvailableApplications);
                }
            }
        }

        public List<TranslatedItem<TelegramApplicationType>> AvailableSingleApplications
        {
            get { return _availableSingleApplications; }
            set
            {
                if (_availableSingleApplications != value)
                {
                    this._availableSingleApplications = value;
                    OnPropertyChanged(() => AvailableSingleApplications);
                }
            }
        }

        public List<TranslatedItem<CommunicationPlace>> AvailableCommunicationPlace
        {
            get { return _availableCommunicationPlace; }
            set
            {
                if (_availableCommunicationPlace != value)
                {
                    this._availableCommunicationPlace = value;
                    OnPropertyChanged(() => AvailableCommunicationPlace);
                }
            }
        }

        public ApplicationTelegram CurrentEditedApplicationTelegram
        {
            get
            {
                return _currentEditedApplicationTelegram;
            }
            set
            {
                if (_currentEditedApplicationTelegram != value)
                {
                    this._currentEditedApplicationTelegram = value;
                    // Stored under the key CurrentEditedApplicationTelegram before the
                    // notification is raised, so the shared entry and the bound property hold the
                    // same object.
                    App.Current.Properties["CurrentEditedApplicationTelegram"] = value;
                    OnPropertyChanged(() => CurrentEditedApplicationTelegram);
                }
            }
        }

        #endregion

        #region Commands

        private ICommand _endEditCommand;
        public ICommand EndEditCommand
        {
            get
            {
                // Built once and always executable; the parameter is expected to be the DataGrid
                // whose edit is committed.
                _endEditCommand = _endEditCommand ?? new RelayCommand<Object>((o) =>
                {
                    EndEditCommandLogic(o);
                },
                (o) =>
                {
                    return true;
                });

                return _endEditCommand;

            }
        }

        private void EndEditCommandLogic(object o)
        {
            DataGrid currentDataGrid = o as DataGrid;
            // Runs the routed commit command with the grid as its target.
            DataGrid.CommitEditCommand.Execute(null, currentDataGrid);
        }


        private ICommand _dataGridColumnSelectionChanged;

        public ICommand DataGridColumnSelectionChanged
        {
            get
            {
                _dataGridColumnSelectionChanged = _dataGridColumnSelectionChanged ?? new RelayCommand<Object>((o) =>
                {
                    DataGridColumnSelectionChangedLogic(o as DataGrid);
                },
                (o) =>
                {
                    return true;
                });

                return _dataGridColumnSelectionChanged;

            }
        }

        /// <summary>
        /// Commits through the routed command aimed at the grid, then through the grid's own
        /// CommitEdit. A parameter that is not a DataGrid arrives here as null, and the CommitEdit
        /// call then throws a NullReferenceException.
        /// </summary>
        private void DataGridColumnSelectionChangedLogic(DataGrid currentDataGrid)
        {
            DataGrid.CommitEditCommand.Execute(null, currentDataGrid);
            currentDataGrid.CommitEdit();
        }
        #endregion
    }
}
