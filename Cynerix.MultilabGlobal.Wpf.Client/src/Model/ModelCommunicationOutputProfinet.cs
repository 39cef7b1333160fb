/*
 * Holds the view state for a Profinet output. The constructor casts the communication's
 * DetailSettings to ProfinetSetting, keeps the communication as the selected one, stores the
 * telegrams and builds the place list from the station mode. InitializeModel subscribes to the
 * trouble-shoot model held in App.Current.Properties, and each Level2Log change there is
 * re-announced as OutputLog. Reading OutputLog rebuilds a newest-first copy of the log, restricted
 * to the selected communication's type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicationOutputProfinet : ModelBase
	{
		/// <summary>
		/// Separate from _selectedCommunication. The full constructor sets only the selected one,
		/// so this stays null until the Communication property is assigned.
		/// </summary>
		private Communication _communication;
		private ProfinetSetting _communicationSettings;
		private Communication _selectedCommunication;
        private List<Telegram> _telegrams;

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

        private ObservableCollection<PlaceInformationWrapper> _placeInformationList =
            new ObservableCollection<PlaceInformationWrapper>();

		#region "Properties"

		public Communication Communication
		{
			get { return _communication; }
			set
			{
				// A value with the same CommunicationId as the stored one is ignored and raises no
				// notification.
				if(_communication == null || _communication.CommunicationId != value.CommunicationId )
				{
					_communication = value;
					OnPropertyChanged("Communication");
				}
			}

		}
        public Communication SelectedCommunication
        {
            get { return _selectedCommunication ;}
            set
            {
                if (_selectedCommunication == null || _selectedCommunication.CommunicationId != value.CommunicationId)
                {
                    _selectedCommunication = value;
                    OnPropertyChanged("SelectedCommunication");
                }
            }
        }

		public ProfinetSetting CommunicationSettings
		{
			get { return _communicationSettings; }
			set
			{
				_communicationSettings = value;
				OnPropertyChanged("CommunicationSettings");
			}
		}

		#endregion "Properties"
		
        /// <summary>
        /// Leaves the settings, both communications and the telegrams null, and the place list
        /// empty.
        /// </summary>
        public ModelCommunicationOutputProfinet()
            : base()
        {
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


        public ModelCommunicationOutputProfinet(Communication communication, List<Telegram> telegram, InstrumentMode stationMode )
            : base()
        {
            AddIgnoredProperty( "OutputLog" );
            // Throws InvalidCastException when the communication holds settings of another type.
            // Fields are set directly, so only the Telegrams assignment raises a notification
            // here.
            _communicationSettings = (ProfinetSetting)communication.DetailSettings;
           this._selectedCommunication = communication;
           this.Telegrams = telegram;
           switch (stationMode)
           {
               // Single-station mode lists only the default place, and its selection changes are
               // not relayed.
               case InstrumentMode.SingleStationMode:
                   var defaultPlace = new ModelPlace().DefaultPlace;
                   var pw = new PlaceInformationWrapper(Utils.GetPlaceInformation(defaultPlace));
                   _placeInformationList.Add(pw);
                   break;
               // Any other mode falls through to the dual-station branch, which lists every place
               // and re-raises PlaceInformationList whenever a wrapper's selection changes.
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
            // The weak event manager listens to every property of the trouble-shoot model, because
            // the property name is empty.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot,
                ModelTroubleShoot_PropertyChanged, string.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
          get
          {
            // Builds a new collection on each read: entries matching the selected communication's
            // type, ordered by LogDate descending.
            return new ObservableCollection<Level2Log>
                (((ViewModelTroubleShoot) App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                .Where(l => l.TypeOfCommunication == this._selectedCommunication.CommunicationType).OrderByDescending(l => l.LogDate).ToList());
          }
        }

        void ModelTroubleShoot_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
          // Only a Level2Log change is relayed, as OutputLog.
          if (e.PropertyName == "Level2Log")
          {
            OnPropertyChanged("OutputLog");
          }
        }

        ~ModelCommunicationOutputProfinet()
        {
          // The explicit unsubscription runs only if the application and its ViewModelTroubleShoot
          // entry still exist during finalization.
          if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot) App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= ModelTroubleShoot_PropertyChanged;
        }
    }
}
