/*
 * Shows one Ethernet communication: its settings, its telegrams, the local LAN IP address, and a
 * filtered, newest-first view of the shared troubleshooting log. The constructor casts the
 * communication's detail settings to EthernetSetting and reads the LAN settings. It then fills the
 * place list according to the station mode. InitializeModel listens to the troubleshooting model
 * stored in the application properties under "ViewModelTroubleShoot". Each Level2Log change there
 * is passed on as an OutputLog change, and OutputLog builds its result again on every read.
 */
using System;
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
    public class ModelCommunicationOutputEthernet : ModelBase
    {
        EthernetSetting _communicationSettings;

        Communication _selectedCommunication;

        /// <summary>
        /// Holds the LAN settings' IPAddress as a number. It stays 0 when Utils.GetLANSettings
        /// returns null.
        /// </summary>
        long _ipAddress;

        /// <summary>
        /// Based of the communication setting type the _communicationSettings
        /// property will hold the required setting.
        /// </summary>
        public EthernetSetting CommunicationSettings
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

        public long IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
                OnPropertyChanged("IPAddress");
            }
        }

        /// <summary>
        /// In single-station mode this holds one wrapper for the default place, with no selection
        /// handler. In every other mode it holds one wrapper per place, and each one passes
        /// selection changes on as PlaceInformationList notifications.
        /// </summary>
        ObservableCollection<PlaceInformationWrapper> _placeInformationList = new ObservableCollection<PlaceInformationWrapper>();

        public ModelCommunicationOutputEthernet()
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
                // Compares by CommunicationId. Assigning a different object with the same id keeps
                // the old instance and raises nothing. The first assignment is always taken.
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

        public ModelCommunicationOutputEthernet(Communication communication, List<Telegram> telegrams, InstrumentMode stationMode)
        {
            // Registers OutputLog with the base class as an ignored property.
            AddIgnoredProperty("OutputLog");

            // Throws InvalidCastException when DetailSettings is not an EthernetSetting.
            _communicationSettings = (EthernetSetting)communication.DetailSettings;
            _selectedCommunication = communication;
            // Goes through the property, so a Telegrams notification is raised. The two fields
            // above are assigned without notifications.
            Telegrams = telegrams;

            LANSettings lanSettings = Utils.GetLANSettings();

            if (lanSettings != null)
                IPAddress = lanSettings.IPAddress;

            // DualStationMode and any other mode share the branch that lists every place.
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
            // Adds the handler through the weak-event manager for all property names, because the
            // empty name matches any name. The troubleshooting view model must already be stored
            // in the application properties when this runs.
            PropertyChangedEventManager.AddHandler(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot, ModelTroubleShoot_PropertyChanged, String.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
            get
            {
                // Keeps only Ethernet entries that have an endpoint. In Server mode the endpoint
                // must contain "tcpclient", in any case, and the configured "address:port". In
                // Client mode it must contain "tcpserver" and "*:" followed by the port. For
                // example, port 5000 in Client mode matches endpoints containing "*:5000". Any
                // other mode matches nothing.
                return new ObservableCollection<Level2Log>(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                 .Where(l => l.TypeOfCommunication == CommunicationType.Ethernet && !String.IsNullOrEmpty(l.Endpoint) && 
                    ((_communicationSettings.Mode == EthernetMode.Server && l.Endpoint.ToLower().Contains("tcpclient") && l.Endpoint.Contains(new System.Net.IPAddress(_communicationSettings.IPAddress).ToString()+":"+_communicationSettings.Port.ToString())) 
                    || (_communicationSettings.Mode == EthernetMode.Client && l.Endpoint.ToLower().Contains("tcpserver") && l.Endpoint.Contains("*:"+_communicationSettings.Port.ToString()))))
                 .OrderByDescending(l => l.LogDate).ToList());
            }
        }

        void ModelTroubleShoot_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Level2Log changes are relevant, because OutputLog is derived from that one
            // property.
            if (e.PropertyName == "Level2Log")
            {
                OnPropertyChanged("OutputLog");
            }
        }

        ~ModelCommunicationOutputEthernet()
        {
            // Runs during finalization, so it first checks that the application and the stored
            // view model still exist.
            if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= new PropertyChangedEventHandler(ModelTroubleShoot_PropertyChanged);
        }
    }
}
