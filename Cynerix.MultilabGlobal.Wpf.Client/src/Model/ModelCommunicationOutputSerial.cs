/*
 * Holds the editable state of one serial output communication: its serial settings, its telegrams,
 * a translated list of the Protocol enum values and the places it can serve. The constructor casts
 * the communication's detail settings to SerialSetting and builds the place list, with one default
 * place in single-station mode or one wrapper per place otherwise. InitializeModel fills the
 * data-bit choices and subscribes to the troubleshoot model stored in the application properties.
 * A change of that model's Level2Log then raises OutputLog, which is rebuilt from the log on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicationOutputSerial : ModelBase
	{
		#region Fields
		/// <summary>
		/// Created inline so the constructor can add wrappers to it directly.
		/// </summary>
		private ObservableCollection<PlaceInformationWrapper> _placeInformationList = new ObservableCollection<PlaceInformationWrapper>();

		private SerialSetting _communicationSettings;
		private List<int> _dataBits;
		private Communication _selectedCommunication;
		private List<Telegram>_telegrams;
		private ObservableCollection<TranslatedItem> _protocols;
		#endregion Fields

		#region Properties 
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
			get { return _selectedCommunication; }
			set
			{
				// Notification fires only when nothing was selected before or the id differs.
				// Assigning another instance with the same CommunicationId keeps the old instance.
				if (_selectedCommunication == null ||
					_selectedCommunication.CommunicationId != value.CommunicationId)
				{
					_selectedCommunication = value;
					OnPropertyChanged("SelectedCommunication");
				}
			}
		}

		public SerialSetting CommunicationSettings
		{
			get { return _communicationSettings; }
			set
			{
				_communicationSettings = value;
				OnPropertyChanged("CommunicationSettings");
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
			get { return _telegrams; }
			set 
			{ 
				_telegrams = value;
				OnPropertyChanged("Telegrams");
			}
		}

		public ObservableCollection<TranslatedItem> Protocols
		{
			get { return _protocols; }
			set { _protocols = value; }
		}
		#endregion Properties

		#region ctor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="communication"></param>
		public ModelCommunicationOutputSerial(Communication communication, List<Telegram> telegrams, InstrumentMode stationMode)
		{
			// add ignored properties to disable the entity object tracking
			AddIgnoredProperty("OutputLog");

			// The cast throws InvalidCastException unless DetailSettings is a SerialSetting or
			// null. OutputLog filters on this object's COMPort.
			_communicationSettings = (SerialSetting) communication.DetailSettings;
			_selectedCommunication = communication;
			Telegrams = telegrams;
			_protocols = new ObservableCollection<TranslatedItem>();

			// fill protocol list
			foreach (var type in Enum.GetNames(typeof (Protocol)))
			{
				// Each item pairs the enum member's integer value with its name, in Enum.GetNames
				// order, which is sorted by value.
				_protocols.Add(new TranslatedItem((int) Enum.Parse(typeof (Protocol), type),type));
			}

			switch (stationMode)
			{
				// Only the default place is listed here, and its wrapper gets no selection
				// handler, so selecting it raises no notification.
				case InstrumentMode.SingleStationMode:
					var model = new ModelPlace();
					Places defaultPlace = model.DefaultPlace;
					var wrapper = new PlaceInformationWrapper(Utils.GetPlaceInformation(defaultPlace));
					_placeInformationList.Add(wrapper);
					break;
				default:
					ModelPlace.GetPlaces().ForEach(x =>
					                               	{
					                               		var newWrapper = new PlaceInformationWrapper(Utils.GetPlaceInformation(x));
					                               		// Selecting any place re-raises PlaceInformationList
					                               		// so that bindings over the same collection refresh.
					                               		newWrapper.SelectionChangedEvent += (() => OnPropertyChanged("PlaceInformationList"));
					                               		_placeInformationList.Add(newWrapper);
					                               	});
					break;
			}		
		}
		#endregion ctor

		#region Services

		protected override void InitializeModel()
		{
			// Only 7 and 8 data bits are offered.
			DataBits = new List<int>(){7, 8}; 
			var troubleShootViewModel = ((ViewModel.ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]);
			// PropertyChangedEventManager is a weak-event manager, so the troubleshoot model does
			// not keep this model alive. The empty property name subscribes to every property
			// change, and ModelTroubleShoot_PropertyChanged filters them.
			PropertyChangedEventManager.AddHandler(troubleShootViewModel.ModelTroubleShoot, ModelTroubleShoot_PropertyChanged, String.Empty);
		}

		/// <summary>
		/// Returns a new collection on each read. It keeps serial entries whose Endpoint is empty
		/// or contains this COM port name, ignoring case, sorted newest first. For example, with
		/// COMPort "COM1" the endpoints "com1" and "" match and "COM2" does not.
		/// </summary>
		public ObservableCollection<Level2Log> OutputLog
		{
			get
			{
				return new ObservableCollection<Level2Log>(
					((ViewModel.ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
					.Where(l => l.TypeOfCommunication == CommunicationType.Serial &&
								(String.IsNullOrEmpty(l.Endpoint) || l.Endpoint.ToLower().Contains(_communicationSettings.COMPort.ToLower())))
					.OrderByDescending(l => l.LogDate).ToList());
			}
		}

		void ModelTroubleShoot_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Level2Log changes matter; they make bindings read OutputLog again.
			if (e.PropertyName == "Level2Log")
			{
				OnPropertyChanged("OutputLog");
			}
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~ModelCommunicationOutputSerial()
		{
			// Runs on the finalizer thread; it checks App.Current and the stored view model for
			// null before detaching.
			if ((App.Current != null) && (App.Current.Properties["ViewModelTroubleShoot"] != null))
                ((ViewModel.ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= ModelTroubleShoot_PropertyChanged;
		}
		#endregion Services

	}
}
