/*
 * Holds the view state for editing a Modbus RTU output. The constructor takes a communication
 * whose DetailSettings is a ModbusRtuSetting, the telegram list and the station mode, and builds
 * the place list and a protocol list from them. InitializeModel fills the serial options offered
 * for selection and subscribes to the trouble-shoot model stored in App.Current.Properties. Each
 * Level2Log change there is re-announced as OutputLog, whose getter rebuilds a filtered,
 * newest-first copy of the log on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicationOutputModbusRtu : ModelBase
	{
	    private ObservableCollection<PlaceInformationWrapper> _placeInformationList =
	        new ObservableCollection<PlaceInformationWrapper>();
		
		private ModbusRtuSetting _communicationSettings;

		
		private List<int> _dataBits;
		private List<SerialStopBit> _serialStopBits;
		private List<SerialBaudRate> _serialBaudRates;
		private Communication _selectedCommunication;
		private List<Telegram> _telegrams;
		private ObservableCollection<TranslatedItem> _protocols;

		public ObservableCollection<PlaceInformationWrapper> PlaceInformationList
		{
		    get { return _placeInformationList; }
		    set
		    {
		      _placeInformationList = value;
		      OnPropertyChanged("PlaceInformationList");
		    }
		}

		public Communication SelectedCommunication
		{
			get { return _selectedCommunication; }
			set
			{
				// A value with the same CommunicationId as the stored one is ignored, so the old
				// instance is kept and no notification is raised.
				if(_selectedCommunication == null || _selectedCommunication.CommunicationId != value.CommunicationId )
				{
					_selectedCommunication = value;
					OnPropertyChanged("SelectedCommunication");
				}
			}
		}

		public ModbusRtuSetting CommunicationSettings
		{
			get { return _communicationSettings; }
			set
			{
				_communicationSettings = value;
				OnPropertyChanged("CommunicationSettings");
			}
		}

		public List<SerialStopBit> SerialStopBits
		{
			get { return _serialStopBits; }
			set
			{
				_serialStopBits = value;
				OnPropertyChanged("SerialStopBits");
			}
		}

		public List<SerialBaudRate> SerialBaudRates
		{
			get { return _serialBaudRates; }
			set
			{
				_serialBaudRates = value;
				OnPropertyChanged("SerialBaudRates");
			}
		}

		public List<int> DataBits
		{
			get { return _dataBits; }
			set
			{
				_dataBits = value;
				OnPropertyChanged("DataBits");
			}
		}

		public List<Telegram> Telegrams
		{
			get { return this._telegrams; }
			set
			{
				this._telegrams = value;
				OnPropertyChanged("Telegrams");
			}
		}

		public ObservableCollection<TranslatedItem> Protocols
		{
			get { return this._protocols; }
			set
			{
				this._protocols = value;
			}
		}

        public ModelCommunicationOutputModbusRtu(Communication communication, List<Telegram> telegrams, InstrumentMode stationMode)
		    : base()
		{
			AddIgnoredProperty( "OutputLog" );

			// The cast throws InvalidCastException for settings of any other type. These fields
			// are written directly, so no notifications fire for them here.
			_communicationSettings = (ModbusRtuSetting) communication.DetailSettings;
			_selectedCommunication = communication;

			Telegrams = telegrams;

			_protocols = new ObservableCollection<TranslatedItem>();
			// Each Protocol enum member becomes one TranslatedItem that pairs its integer value
			// with its name.
			foreach( string name in Enum.GetNames( typeof(Protocol) ) )
			{
				_protocols.Add( new TranslatedItem( (int) Enum.Parse( typeof(Protocol), name ), name ) );
			}

            switch (stationMode)
            {
                // Single-station mode lists only the default place, and selection changes on that
                // wrapper are not relayed.
                case InstrumentMode.SingleStationMode:
                    var defaultPlace = new ModelPlace().DefaultPlace;
                    var pw = new PlaceInformationWrapper(Utils.GetPlaceInformation(defaultPlace));
                    _placeInformationList.Add(pw);
                    break;
                // Any other mode, including values not listed here, falls through to the
                // dual-station branch and lists every place. A selection change on any wrapper
                // re-raises PlaceInformationList.
                default:
                case InstrumentMode.DualStationMode:
                    ModelPlace.GetPlaces().ForEach(x =>
                    {
                      var pi = new PlaceInformationWrapper(Utils.GetPlaceInformation(x));
                      pi.SelectionChangedEvent += () => OnPropertyChanged("PlaceInformationList");
                      _placeInformationList.Add(pi);
                    });
                    break;
            }
		}

        protected override void InitializeModel()
        {
            // Eight is the only data-bit width offered.
            DataBits = new List<int> {8};

            // OnePointFive and None are removed from the cached stop-bit options.
            SerialStopBits = ServiceCache.SerialStopBits
                .Where(item => item.StopBits != StopBits.OnePointFive
                    && item.StopBits != StopBits.None).ToList();

            // Entries of 110 and 150 baud are dropped from the cached baud-rate list.
            SerialBaudRates = ServiceCache.SerialBaudRates
                .Where(item => item.BaudRate != 110
                    && item.BaudRate != 150).ToList();

            // PropertyChangedEventManager holds this listener weakly, and the empty property name
            // subscribes to every property of the trouble-shoot model; the handler filters for
            // Level2Log. The "ViewModelTroubleShoot" application property must already hold a
            // ViewModelTroubleShoot.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot,
                ModelTroubleShoot_PropertyChanged, string.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
          get
          {
            // Each read returns a new collection of the entries whose TypeOfCommunication matches
            // the selected communication, sorted by LogDate descending. For example, matching
            // entries logged at 10:00 and 10:05 come out as 10:05, then 10:00.
            return new ObservableCollection<Level2Log>
                (((ViewModelTroubleShoot) App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                .Where(l => l.TypeOfCommunication == this._selectedCommunication.CommunicationType).OrderByDescending(l => l.LogDate).ToList());
          }
        }

        void ModelTroubleShoot_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
          // Any other property change on the trouble-shoot model is ignored.
          if (e.PropertyName == "Level2Log")
          {
            OnPropertyChanged("OutputLog");
          }
        }


    	 /// <summary>
    	 /// Removes any direct PropertyChanged handler, but only while the application and its
    	 /// trouble-shoot view model still exist.
    	 /// </summary>
    	 ~ModelCommunicationOutputModbusRtu()
        {
          if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= ModelTroubleShoot_PropertyChanged;
        }
	}
}
