/*
 * Holds the view state for a Modbus TCP output. The constructor casts DetailSettings to
 * ModbusTcpSetting, keeps the communication as the selected one, copies the realtime IP address
 * from the current LAN settings and stores the telegrams. No place list is built. InitializeModel
 * subscribes to the trouble-shoot model in App.Current.Properties so that Level2Log changes are
 * re-announced as OutputLog, whose getter rebuilds a filtered copy of the log on each read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Wpf.Client.Service;
using Cynerix.MultilabGlobal.Service.General.LAN;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
	public class ModelCommunicatonOutputModbusTcp : ModelBase
	{
		private Communication _communication;
		private ModbusTcpSetting _communicationSettings;
		private Communication _selectedCommunication;
		/// <summary>
		/// Kept as a long. It stays 0 when no LAN settings are returned.
		/// </summary>
		private long _realtimeIPAddress;
		private List<Telegram> _telegrams;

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

		public ModbusTcpSetting CommunicationSettings
		{
			get { return _communicationSettings; }
			set
			{
				_communicationSettings = value;
				OnPropertyChanged("CommunicationSettings");
			}
		}

		public long RealtimeIPAddress
		{
			get { return _realtimeIPAddress; }
			set
			{
				_realtimeIPAddress = value;
				OnPropertyChanged("RealtimeIPAddress");
			}
		}

		#endregion "Properties"

        /// <summary>
        /// Leaves the settings, communications and telegrams null, and RealtimeIPAddress at 0.
        /// </summary>
        public ModelCommunicatonOutputModbusTcp()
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

		public ModelCommunicatonOutputModbusTcp(Communication communication, List<Telegram> telegram, InstrumentMode stationMode)
            :base()
        {
            AddIgnoredProperty("OutputLog");
			// Throws InvalidCastException for settings of any other type.
			_communicationSettings = (ModbusTcpSetting) communication.DetailSettings;
			_selectedCommunication = communication;

			LANSettings lanSettings = Utils.GetLANSettings();

			// Without LAN settings the address is never assigned, so it keeps its default of 0 and
			// no RealtimeIPAddress notification is raised.
			if (lanSettings != null)
				RealtimeIPAddress = lanSettings.RealtimeIPAddress;
            this.Telegrams = telegram;
        }

        protected override void InitializeModel()
        {
            // Weak subscription to every property of the trouble-shoot model, because the property
            // name is empty; the handler keeps only Level2Log.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot, ModelTroubleShoot_PropertyChanged, string.Empty);
        }

        public ObservableCollection<Level2Log> OutputLog
        {
          get
          {
              // The filter uses the fixed ModbusTcp type rather than the selected communication,
              // so every Modbus TCP entry is listed, newest LogDate first, in a new collection per
              // read.
              return new ObservableCollection<Level2Log>
                  (((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.Level2Log
                  .Where(l => l.TypeOfCommunication == CommunicationType.ModbusTcp).OrderByDescending(l => l.LogDate).ToList());
          }
        }

        private void ModelTroubleShoot_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
          if (e.PropertyName == "Level2Log")
          {
            OnPropertyChanged("OutputLog");
          }
        }


        ~ModelCommunicatonOutputModbusTcp()
        {
          if (App.Current != null && App.Current.Properties["ViewModelTroubleShoot"] != null)
                ((ViewModelTroubleShoot)App.Current.Properties["ViewModelTroubleShoot"]).ModelTroubleShoot.PropertyChanged -= ModelTroubleShoot_PropertyChanged;
        }
    }
}
