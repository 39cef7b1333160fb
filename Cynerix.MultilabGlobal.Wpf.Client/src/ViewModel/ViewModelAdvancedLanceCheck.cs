/*
 * View model for a lance check screen. It lists the usable places, loads each place's stored lance
 * check data into a private buffer, and runs a new check for the selected places on a background
 * worker. LanceCheckResults only ever holds the buffered entries whose place is currently
 * selected. The constructor must build AvailablePlaces before FillBuffer runs, because FillBuffer
 * reads that list and creates the buffer that SelectionChangedLogic and the completion handler
 * depend on. Resistances are divided by 1000 both when stored data is loaded and after a check;
 * only results from a check are capped at 20000000 first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Commands;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Fault;
using System.ServiceModel;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Wpf.Client.View.Mockup;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    public class ViewModelAdvancedLanceCheck : ViewModelBase
    {

        /// <summary>
        /// Holds the results for every available place, selected or not. It stays null until
        /// FillBuffer runs in the constructor.
        /// </summary>
        private List<LanceCheck> LanceCheckResultBuffer;
        
        #region Constructor

        public ViewModelAdvancedLanceCheck()
            : base()
        {
            // available places per default if no application context
            // is set (for example in the designer)
            AvailablePlaces = new ObservableCollection<PlaceInformationWrapper>()
            {
                new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation(){PlaceName = Places.Place1.ToString(), Place = Places.Place1}),
                new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation(){PlaceName = Places.Place2.ToString(), Place = Places.Place2})                
            };

            // With an application context, the default list is replaced and only places that
            // appear in the current version's PlaceInputSettings with Enabled set are added. If
            // neither is enabled, the list stays empty.
            if (App.Current != null && App.Current.Context != null)
            {
                AvailablePlaces = new ObservableCollection<PlaceInformationWrapper>();
                SettingsDetails setupMain = Utils.GetSettingsDetailsByVersionId(Utils.GetCurrentVersionId());
                if (setupMain.BasicInstrumentSetup.PlaceInputSettings.ContainsKey(Places.Place1) && setupMain.BasicInstrumentSetup.PlaceInputSettings[Places.Place1].Enabled)
                {
                    AvailablePlaces.Add(new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation() { PlaceName = Places.Place1.ToString(), Place = Places.Place1 }));
                }
                if (setupMain.BasicInstrumentSetup.PlaceInputSettings.ContainsKey(Places.Place2) && setupMain.BasicInstrumentSetup.PlaceInputSettings[Places.Place2].Enabled)
                {
                    AvailablePlaces.Add(new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation() { PlaceName = Places.Place2.ToString(), Place = Places.Place2 }));
                }
            }
            else
            {
                AvailablePlaces = new ObservableCollection<PlaceInformationWrapper>()
                {
                    new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation(){PlaceName = Places.Place1.ToString(), Place = Places.Place1}),
                    new PlaceInformationWrapper(new MultilabGlobal.Service.General.Place.PlaceInformation(){PlaceName = Places.Place2.ToString(), Place = Places.Place2})                
                };
            }

            // The grouping is applied to this instance, and SelectionChangedLogic clears and
            // refills it without replacing it.
            LanceCheckResults = new ObservableCollection<LanceCheck>();

            WPFUtils.AddGroupDescription(LanceCheckResults, "Place");
            // Runs last because it iterates the final AvailablePlaces.
            FillBuffer();
        }
        #endregion

        #region Properties

        public ObservableCollection<LanceCheck> LanceCheckResults
        {
            get
            {
                return _lanceCheckResults;
            }
            set
            {
                if (_lanceCheckResults != value)
                {
                    _lanceCheckResults = value;
                    OnPropertyChanged(() => LanceCheckResults);
                }
            }
        }

        bool _InProgress = false;
        public bool InProgress
        {
            get
            {
                return _InProgress;
            }
            set
            {
                if (_InProgress != value)
                {
                    _InProgress = value;
                    OnPropertyChanged(() => InProgress);
                }
            }
        }

        private ObservableCollection<PlaceInformationWrapper> _placeInformationViewList;
        public ObservableCollection<PlaceInformationWrapper> AvailablePlaces
        {
            get
            {
                return _placeInformationViewList;
            }
            set
            {
                _placeInformationViewList = value;
                OnPropertyChanged(() => AvailablePlaces);
            }
        }

        private int _Precision = 2;
        public int Precision
        {
            get
            {
                return _Precision;
            }
            set
            {
                if (_Precision != value)
                {
                    _Precision = value;
                    OnPropertyChanged(() => Precision);
                }
            }
        }

        private bool _ValidSelection;
        /// <summary>
        /// True when at least one place is selected. Set only by SelectionChangedLogic.
        /// </summary>
        public bool ValidSelection
        {
            get
            {
                return _ValidSelection;
            }
            set
            {
                if (_ValidSelection != value)
                {
                    _ValidSelection = value;
                    OnPropertyChanged(() => ValidSelection);
                }
            }
        }

        public ICommand StartLanceCheckCommand
        {
            get
            {
                // The command is created on first access, and its can-execute delegate always
                // returns true, so it does not itself check ValidSelection or InProgress.
                if (_startLanceCheck == null)
                    _startLanceCheck = new RelayCommand<object>((o) => { OnStartLanceCheck(o); }, (o) => { return true; });
                

                return _startLanceCheck;
            }
        }

        #endregion

        #region PrivateFields

        private ObservableCollection<LanceCheck> _lanceCheckResults;
        #endregion

        #region PrivateMethods


        private void OnStartLanceCheck(object o)
        {
            // Lance Check for selected places
           
            InProgress = true;

            // Both lambdas capture results and ErrMessage. DoWork writes them, and
            // RunWorkerCompleted reads them after the worker ends. If the check throws, results
            // stays an empty list.
            List<LanceCheck> results = new List<LanceCheck>();
            string ErrMessage = string.Empty;
            BackgroundWorker bgwLanceCheck = new BackgroundWorker();
            bgwLanceCheck.DoWork += (s, e) =>
            {

                // Clients stay locked only while the check runs. The unlock below sits in a
                // finally block, so any failure still unlocks them.
                App.Current.ClientsLocked = true;

                try
                {
                    // The Selected flags are read on the worker thread when ToList runs on the
                    // next line.
                    var SelectedPlaceList = from item in AvailablePlaces
                                            where item.Selected == true
                                            select item.PlaceInformation.Place;
                    results = Utils.PerformLanceCheck(SelectedPlaceList.ToList());
                }
                catch (FaultException<ServiceFault> ex)
                {
                    // Only service faults are caught here, and the fault type name is kept as a
                    // text key that is translated on completion. Any other exception leaves DoWork
                    // after the finally block and reaches RunWorkerCompleted as e.Error.
                    ErrMessage = ex.Detail.FaultType.ToString();
                }
                finally
                {
                    App.Current.ClientsLocked = false;
                }
            };
            bgwLanceCheck.RunWorkerCompleted += (s, e) =>
            {
                // This query is lazy, so RemoveAll re-reads the current selection for each
                // buffered entry.
                var availablePlaces = from a in AvailablePlaces  where a.Selected select a.PlaceInformation.Place;
                // Old entries for the checked places are removed before the new ones are added, so
                // each place keeps only its latest results.
                LanceCheckResultBuffer.RemoveAll((x) => availablePlaces.Contains<Places>(x.Place));
                var convertedResults = results.Select((x) =>
                                       {
                                           // The value is capped, then scaled by 1000. Example:
                                           // 25000000 is capped to 20000000 and becomes 20000. The
                                           // lambda changes the LanceCheck objects themselves.
                                           x.CalculatedResistance = (Math.Min(20000000, x.CalculatedResistance) / 1000);
                                           return x;
                                       });
                // ToList runs the lazy Select exactly once, so each result is converted once
                // before it is buffered.
                convertedResults.ToList().ForEach((x) =>  LanceCheckResultBuffer.Add(x) );
                // re add data to view

                SelectionChangedLogic();

                // Cleared before a message is shown, so the view leaves its busy state even while
                // the dialog is open.
                InProgress = false;

                // A service fault message takes priority, and an unexpected exception from the
                // worker is shown only when no fault was recorded.
                if (!string.IsNullOrEmpty(ErrMessage))
                    WindowGeneralConfirmation.Show(LocalizationManager.GetTranslatedText(ErrMessage), "", MessageBoxButtons.OK, MessageBoxIcon.None);
                else if (e.Error != null)
                    WindowGeneralConfirmation.Show(e.Error.Message, "", MessageBoxButtons.OK, MessageBoxIcon.None);
            };
            // Returns at once; the buffer and the view are updated only in the completion handler.
            bgwLanceCheck.RunWorkerAsync();
        }

        #endregion

        #region InternalMethods
        internal void SelectionChangedLogic()
        {
            // Lazy: the selection is evaluated again for each buffered entry in the Contains check
            // and once more by Count.
            var SelectedPlaceList = from s in AvailablePlaces
                                    where s.Selected
                                    select s.PlaceInformation.Place;

            // The bound collection is cleared and refilled from the buffer in buffer order, so the
            // view always mirrors the buffer filtered by the current selection.
            LanceCheckResults.Clear();
            LanceCheckResultBuffer.Where(r => SelectedPlaceList.Contains(r.Place)).ToList().ForEach((x) => { LanceCheckResults.Add(x); });
            ValidSelection = SelectedPlaceList.Count() > 0;
        }

        #endregion
        private ICommand _startLanceCheck;

        #region helpers

        /// <summary>
        /// Loads stored data for every available place, not only the selected ones, so changing the
        /// selection later needs no service call.
        /// </summary>
        private void FillBuffer()
        {
            List<LanceCheck> result = new List<LanceCheck>();

            foreach (var item in AvailablePlaces)
            {
                var initialData = Utils.GetLanceCheckInitalData(item.PlaceInformation.Place);
                // Each item is tagged with the place it was requested for, which the Place filters
                // and grouping rely on. The resistance is divided by 1000 with no cap. Example:
                // 4000 becomes 4.
                initialData.ForEach((x) => { x.Place = item.PlaceInformation.Place; x.CalculatedResistance = x.CalculatedResistance / 1000; });
                result.AddRange(initialData);
            }
            // Replaces the buffer as a whole, and LanceCheckResults stays empty until
            // SelectionChangedLogic is first called.
            LanceCheckResultBuffer = result;

        }
        #endregion
    }
}
