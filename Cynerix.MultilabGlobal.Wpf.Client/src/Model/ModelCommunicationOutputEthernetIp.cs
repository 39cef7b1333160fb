/*
 * Shows one EtherNet/IP communication: its settings, its telegrams, the realtime IP address from
 * the LAN settings, and the troubleshooting log entries of type EthernetIp, newest first. The
 * constructor casts the communication's detail settings to EthernetIpSetting and fills the place
 * list according to the station mode. InitializeModel listens to the troubleshooting model stored
 * in the application properties under "ViewModelTroubleShoot". Each Level2Log change is passed on
 * as an OutputLog change, and OutputLog builds a new collection on every read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelCommunicationOutputEthernetIp : ModelBase
    {
        Communication _communication;

        EthernetIpSetting _communicationSettings;

        Communication _selectedCommunication;

        /// <summary>
        /// Holds the LAN settings' RealtimeIPAddress. It stays 0 when Utils.GetLANSettings returns
        /// null.
        /// </summary>
        long _realtimeIPAddress;

        public Communication Communication
        {
            get
            {
                return _communication;
            }
            set
            {
                // The first assignment stores the given object. Every later assignment only copies
                // its CommunicationId into the object already held, changing that shared instance,
                // and keeps the rest of the held object. A notification is raised in both cases.
                if (_communication == null)
                    _communication = value;
                else
                    _communication.CommunicationId = value.CommunicationId;
                OnPropertyChanged("Communication");
            }
        }

        /// <summary>
        /// Based of the communication setting type the _communicationSettings
        /// property will hold the required setting.
        /// </summary>
        public EthernetIpSetting CommunicationSettings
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

        public long RealtimeIPAddress
        {
            get
            {
                return _realtimeIPAddress;
            }
            set
            {
                _realtimeIPAddress = value;
                OnPropertyChanged("RealtimeIPAddress");
            }
        }

        /// <summary>
        /// In single-station mode this holds only the default place, without a selection handler.
        /// In every other mode it holds all places, and each one passes selection changes on as
        /// PlaceInformationList notifications.
        /// </summary>
        ObservableCollection<PlaceInformationWrapper> _placeInformationList = new ObservableCollection<PlaceInformationWrapper>();

        public ModelCommunicationOutputEthernetIp()
        {
        }

        public Communication SelectedCommunication
        {
            get
            {
                return _selectedCommunication;
            }
            set
            {
                // Compares by CommunicationId, so a different object with the same id is ignored
                // and raises no notification.
                if (_selectedCommunication == null || _selectedCommunication.CommunicationId != value.CommunicationId)
                {
                    _selectedCommunication = value;
                    OnPropertyChanged("SelectedCommunication");
                }
            }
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

        public ModelCommunicationOutputEthernetIp(Communication communication, List<Telegram> telegrams, InstrumentMode stationMode)
        {
            // Registers OutputLog with the base class as an ignored property.
            AddIgnoredProperty("OutputLog");

            // Throws InvalidCastException when DetailSettings is not an EthernetIpSetting. The
            // Communication property is left unset here.
            _communicationSettings = (EthernetIpSetting)communication.DetailSettings;
            _selectedCommunication = communication;
            // Goes through the property and raises a Telegrams notification. The fields above are
            // set without notifications.
            Telegrams = telegrams;

            LANSettings lanSettings = Utils.GetLANSettings();

            if (lanSettings != null)
                RealtimeIPAddress = lanSettings.RealtimeIPAddress;

            // DualStationMode and any unlisted mode both take the branch that adds every place.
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
            // The weak-event manager with an empty property name reports every change on the
            // troubleshooting model. The model must already be in the application properties when
            // this runs.
            PropertyChangedEventManager.AddHandler(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot, ModelTroubleShoot_PropertyChanged, string.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
            get
            {
                // Filters only on the communication type. Unlike the endpoint match on plain
                // Ethernet, these settings play no part, so every EthernetIp entry in the shared
                // log appears.
                return new ObservableCollection<Level2Log>(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                 .Where(l => l.TypeOfCommunication == CommunicationType.EthernetIp)
                 .OrderByDescending(l => l.LogDate).ToList());
            }
        }

        void ModelTroubleShoot_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Level2Log feeds OutputLog, so other property names are ignored.
            if (e.PropertyName == "Level2Log")
            {
                OnPropertyChanged("OutputLog");
            }
        }

        ~ModelCommunicationOutputEthernetIp()
        {
            // Checks that the application and the stored view model still exist, because
            // finalizers can run during shutdown.
            if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= new PropertyChangedEventHandler(ModelTroubleShoot_PropertyChanged);
        }
    }
}
