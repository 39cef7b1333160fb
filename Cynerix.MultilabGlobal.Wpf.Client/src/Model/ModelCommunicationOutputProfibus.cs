/*
 * Shows one Profibus communication: its settings, its telegrams, the list of places that can be
 * chosen, and the troubleshooting log entries whose type matches the selected communication. The
 * constructor casts the detail settings to ProfibusSetting and builds the place list from the
 * station mode. InitializeModel listens to the troubleshooting model stored in the application
 * properties under "ViewModelTroubleShoot". Level2Log changes there are passed on as OutputLog
 * changes, and each read of OutputLog queries the log again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelCommunicationOutputProfibus : ModelBase
    {
        private Communication _communication;

        private ProfibusSetting _communicationSettings;

        private Communication _selectedCommunication;

        public Communication Communication
        {
            get
            {
                return _communication;
            }
            set
            {
                // Replaces the instance only when the CommunicationId differs or nothing is held
                // yet. An equal id keeps the old object and raises nothing.
                if (_communication == null || _communication.CommunicationId != value.CommunicationId)
                {
                    _communication = value;
                    OnPropertyChanged("Communication");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises a notification. The new wrappers get no selection
        /// handler, unlike those added by the constructor in dual-station mode.
        /// </summary>
        public ObservableCollection<PlaceInformationWrapper> PlaceInformationList
        {
            get
            {
                return _placeInformationList;
            }
            set
            {
                _placeInformationList = value;
                OnPropertyChanged("PlaceInformationList");
            }
        }

        public Communication SelectedCommunication
        {
            get
            {
                return _selectedCommunication;
            }
            set
            {
                // An equal CommunicationId keeps the current instance. Because OutputLog filters
                // by this communication's type, a successful change alters which log entries it
                // returns.
                if (_selectedCommunication == null || _selectedCommunication.CommunicationId != value.CommunicationId)
                {
                    _selectedCommunication = value;
                    OnPropertyChanged("SelectedCommunication");
                }
            }
        }

        /// <summary>
        /// Based of the communication setting type the _communicationSettings
        /// property will hold the required setting.
        /// </summary>
        public ProfibusSetting CommunicationSettings
        {
            get
            {
                return _communicationSettings;
            }
            set
            {
                _communicationSettings = value;
                OnPropertyChanged("CommunicationSettings");
            }
        }

        /// <summary>
        /// Initialized before any constructor body runs, even though it is declared after the
        /// property that reads it.
        /// </summary>
        ObservableCollection<PlaceInformationWrapper> _placeInformationList = new ObservableCollection<PlaceInformationWrapper>();

        public ModelCommunicationOutputProfibus()
        {
            
        }

        List<Telegram> _telegrams;

        public List<Telegram> Telegrams
        {
            get
            {
                return _telegrams;
            }
            set
            {
                _telegrams = value;
                OnPropertyChanged("Telegrams");
            }
        }

        public ModelCommunicationOutputProfibus(Communication communication, List<Telegram> telegram, InstrumentMode stationMode)
        {
            AddIgnoredProperty("OutputLog");

            // Throws InvalidCastException when DetailSettings is not a ProfibusSetting. No LAN
            // settings are read for this type.
            _communicationSettings = (ProfibusSetting)communication.DetailSettings;
            _selectedCommunication = communication;
            // Assigned through the property, so a Telegrams notification is raised, unlike the two
            // fields above.
            Telegrams = telegram;

            // In single-station mode only the default place is added, and it has no selection
            // handler. Any other mode adds every place, each forwarding selection changes as
            // PlaceInformationList notifications.
            switch (stationMode)
            {
                case InstrumentMode.SingleStationMode:
                    Places place = new ModelPlace().DefaultPlace;
                    PlaceInformationWrapper placeWrapper = new PlaceInformationWrapper(Utils.GetPlaceInformation(place));
                    _placeInformationList.Add(placeWrapper);
                    break;
                case InstrumentMode.DualStationMode:
                default:
                    // Adds all places for selection
                    ModelPlace.GetPlaces().ForEach(x =>
                    {
                        PlaceInformationWrapper wrapper = new PlaceInformationWrapper(Utils.GetPlaceInformation(x));

                        // Informs outside about our internal collection change
                        wrapper.SelectionChangedEvent += delegate
                        {
                            OnPropertyChanged("PlaceInformationList");
                        };
                        _placeInformationList.Add(wrapper);
                    });
                    break;
            }
        }

        protected override void InitializeModel()
        {
            // With the weak-event manager and an empty property name, every property change on the
            // troubleshooting model reaches the handler. The model must already be stored in the
            // application properties.
            PropertyChangedEventManager.AddHandler(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot, ModelTroubleShoot_PropertyChanged, string.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
            get
            {
                // Needs SelectedCommunication to be set, because its CommunicationType is the
                // filter. Entries of any type equal to it are returned, newest first, in a new
                // collection.
                return new ObservableCollection<Level2Log>(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                 .Where(l => l.TypeOfCommunication == _selectedCommunication.CommunicationType)
                 .OrderByDescending(l => l.LogDate).ToList());
            }
        }

        void ModelTroubleShoot_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // OutputLog depends only on Level2Log, so that is the one property name passed on.
            if (e.PropertyName == "Level2Log")
            {
                OnPropertyChanged("OutputLog");
            }
        }

        ~ModelCommunicationOutputProfibus()
        {
            // Finalizers may run after the application or the stored view model is gone, so both
            // are checked before the handler is removed.
            if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= new PropertyChangedEventHandler(ModelTroubleShoot_PropertyChanged);
        }
    }
}
