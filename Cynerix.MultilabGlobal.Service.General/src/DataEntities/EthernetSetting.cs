/*
 * Holds one Ethernet communication setting and moves it to and from the EthernetSetting table. The
 * setting has an IPv4 address kept as four bytes, a port, a mode, flags such as OnStatusChange and
 * OnSample, and its application telegrams. Most setters raise a change notification only when the
 * value differs; TelegramSettings and UseSingleTelegram raise one on every assignment.
 * SelectByCommunicationId loads the row and then its telegrams, putting them either in
 * SingleTelegramSettings or in TelegramSettings. Save inserts or updates the row and writes
 * telegrams only on insert. CustomEquals compares field by field and, by default, also compares
 * the telegrams stored for both ids.
 */
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// KnownType and XmlInclude tell the data-contract and XML serializers which extra types can
    /// appear in this object's graph: the mode enum and the telegram items held in the two
    /// collections.
    /// </summary>
    [KnownType(typeof(EthernetMode))]
    [KnownType(typeof(ApplicationTelegram))]
    [XmlInclude(typeof(ApplicationTelegram))]
    public class EthernetSetting : DataEntityBase
    {
        #region Fields
        private int _communicationId;
        #endregion


        #region Properties
        /// <summary>
        /// Key of the EthernetSetting row; Save treats 0 as a setting that is not stored yet and
        /// takes the insert path.
        /// </summary>
        public int CommunicationId
        {
            get 
            { 
                return _communicationId; 
            }
            set
            {
                if (_communicationId != value)
                {
                    _communicationId = value;
                    OnPropertyChanged("CommunicationId");
                }
            }
        }

        /// <summary>
        /// Holds the IPAddress object built by the last IPAddress get or set; it stays null until
        /// one of them runs, and CustomEquals compares it.
        /// </summary>
        System.Net.IPAddress _addres;
        /// <summary>
        /// Packs the four address blocks into the single number stored in the IPAddress column, and
        /// splits such a number back into the blocks.
        /// </summary>
        public long IPAddress
        {
            get
            {
                // Every read rebuilds the address from the current blocks, in order from
                // FirstAddressBlock to LastAddressBlock.
                _addres = new System.Net.IPAddress(new byte[]
                { _firstAddressBlock, _secondAddressBlock, _thirdAddressBlock, _lastAddressBlock });

                return BitConverter.ToUInt32(_addres.GetAddressBytes(), 0);            
             
            }
            set
            {
                var currentAddress = this.IPAddress;
	
                // The comparison rebuilds the current number through the getter, so assigning the
                // value already held raises no notification.
                if (this.IPAddress != value)
                {
                    // IPAddress(long) gives back its lowest byte first from GetAddressBytes, so on
                    // a little-endian machine this reverses the getter: 167880896 splits back into
                    // 192, 168, 1, 10. A value below 0 or above 0xFFFFFFFF makes the constructor
                    // throw ArgumentOutOfRangeException.
                    _addres = new System.Net.IPAddress(value);
                           
                     // The blocks are written straight to their fields, so only the IPAddress
                     // notification below is raised and none of the four block notifications.
                     _firstAddressBlock = _addres.GetAddressBytes()[0];
                     _secondAddressBlock = _addres.GetAddressBytes()[1];
                     _thirdAddressBlock = _addres.GetAddressBytes()[2];
                     _lastAddressBlock = _addres.GetAddressBytes()[3];
                     
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        /// <summary>
        /// One octet of the IPv4 address; FirstAddressBlock is the leftmost in dotted notation,
        /// because the getter passes the blocks to IPAddress in this order.
        /// </summary>
        private byte _firstAddressBlock;
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsInRange(minValue: 0, maxValue: 255)]
        public byte FirstAddressBlock
        {
            get
            {
                return _firstAddressBlock;
            }
            set
            {
                if (_firstAddressBlock != value)
                {
                    _firstAddressBlock = value;
                    OnPropertyChanged("FirstAddressBlock");
                }
            }
        }

        private byte _secondAddressBlock;
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsInRange(minValue: 0, maxValue: 255)]
        public byte SecondAddressBlock
        {
            get
            {
                return _secondAddressBlock;
            }
            set
            {
                if (_secondAddressBlock != value)
                {
                    _secondAddressBlock = value;
                    OnPropertyChanged("SecondAddressBlock");
                }
            }
        }

        private byte _thirdAddressBlock;
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsInRange(minValue: 0, maxValue: 255)]
        public byte ThirdAddressBlock
        {
            get
            {
                return _thirdAddressBlock;
            }
            set
            {
                if (_thirdAddressBlock != value)
                {
                    _thirdAddressBlock = value;
                    OnPropertyChanged("ThirdAddressBlock");
                }
            }
        }

        private byte _lastAddressBlock;
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsInRange(minValue: 0, maxValue: 255)]
        public byte LastAddressBlock
        {
            get
            {
                return _lastAddressBlock;
            }
            set
            {
                if (_lastAddressBlock != value)
                {
                    _lastAddressBlock = value;
                    OnPropertyChanged("LastAddressBlock");
                }
            }
        }

        private int _port;
        /// <summary>
        /// The validation attribute limits the port to 1000..65535, but the setter itself accepts
        /// any int.
        /// </summary>
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsInRange(minValue: 1000, maxValue: 65535)]
        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// Persisted in the ClientServer column; SelectByCommunicationId aliases that column to
        /// Mode, and Save passes the enum value itself as the parameter.
        /// </summary>
        private EthernetMode _mode;
        [Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes.IsRequired]
        public EthernetMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }

        private int _socketCloseTimeout;
        /// <summary>
        /// Although marked obsolete, the value is still read by SelectByCommunicationId, written by
        /// both Save paths and compared by CustomEquals.
        /// </summary>
        [Obsolete("No longer used")]
        public int SocketCloseTimeout
        {
            get
            {
                return _socketCloseTimeout;
            }
            set
            {
                if (_socketCloseTimeout != value)
                {
                    _socketCloseTimeout = value;
                    OnPropertyChanged("SocketCloseTimeout");
                }
            }
        }

        private bool _onStatusChange;
        public bool OnStatusChange
        {
            get
            {
                return _onStatusChange;
            }
            set
            {
                if (_onStatusChange != value)
                {
                    _onStatusChange = value;
                    OnPropertyChanged("OnStatusChange");
                }
            }
        }

        private bool _afterEvaluation;
        public bool AfterEvaluation
        {
            get
            {
                return _afterEvaluation;
            }
            set
            {
                if (_afterEvaluation != value)
                {
                    _afterEvaluation = value;
                    OnPropertyChanged("AfterEvaluation");
                }
            }
        }

        private bool _afterCalculation;
        public bool AfterCalculation
        {
            get
            {
                return _afterCalculation;
            }
            set
            {
                if (_afterCalculation != value)
                {
                    _afterCalculation = value;
                    OnPropertyChanged("AfterCalculation");
                }
            }
        }

        private bool _onSample;
        /// <summary>X-on/X-off on the link; no settings column holds it, so it stays off.</summary>
        public bool LinkXOnOff { get; set; }

        public bool OnSample
        {
            get
            {
                return _onSample;
            }
            set
            {
                if (_onSample != value)
                {
                    _onSample = value;
                    OnPropertyChanged("OnSample");
                }
            }
        }

         /// <summary>
         /// Per-application telegrams, used when UseSingleTelegram is false. The field starts null
         /// until something assigns it, and the setter raises a notification even when the same
         /// collection is assigned again.
         /// </summary>
         private ObservableCollection<ApplicationTelegram> _telegramSettings;
        public ObservableCollection<ApplicationTelegram> TelegramSettings
        {
            get 
            {
                return _telegramSettings;
            }
            set
            {
                _telegramSettings = value;
                OnPropertyChanged("TelegramSettings");
            }
        }

        /// <summary>
        /// Telegrams that apply to all applications, used when UseSingleTelegram is true. Unlike
        /// TelegramSettings, this field starts as an empty collection.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _SingleTelegramSettings =
            new ObservableCollection<ApplicationTelegram>();
        public ObservableCollection<ApplicationTelegram> SingleTelegramSettings
        {
          get
          {
              return _SingleTelegramSettings;
          }
          set
          {
              if (this._SingleTelegramSettings != value)
              {
                  this._SingleTelegramSettings = value;
                  this.OnPropertyChanged("SingleTelegramSettings");
              }
          }
        }

        private bool _useSingleTelegram;
        /// <summary>
        /// Chooses which of the two telegram collections Save writes on insert;
        /// SelectByCommunicationId sets it from the loaded telegrams. The setter raises a
        /// notification on every assignment.
        /// </summary>
        public bool UseSingleTelegram
        {
          get
          {
              return _useSingleTelegram;
          }
          set
          {
              _useSingleTelegram = value;
              OnPropertyChanged("UseSingleTelegram");
          }
        }
        #endregion

        

        #region Methods
        /// <summary>
        /// Returns null when no row has this id. Otherwise the telegrams are loaded through the
        /// same DataManager before it is disposed, and the two collections and UseSingleTelegram
        /// are set from them.
        /// </summary>
        public static EthernetSetting SelectByCommunicationId(int communicationId)
        {
            EthernetSetting setting = null;
            StringBuilder sb = new StringBuilder();
            // ClientServer is aliased to Mode, so every selected column carries the name of an
            // EthernetSetting property.
            sb.Append("SELECT e.CommunicationId, e.IPAddress IPAddress, e.Port, e.ClientServer Mode, e.SocketCloseTimeout, e.OnStatusChange, e.OnSample, ");
            sb.Append(" e.AfterEvaluation, e.AfterCalculation ");
            sb.Append("FROM EthernetSetting e ");
            sb.Append("WHERE e.CommunicationId = @id ");
            SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>();
            parameters.Add("@id", communicationId);

            using (DataManager dm = new DataManager())
            {
                setting = dm.ExecuteSelectToObject<EthernetSetting>(sb.ToString(), parameters);
                if (setting != null)
                {
                    ObservableCollection<ApplicationTelegram> telegramSettings =
                        ApplicationTelegram.GetByCommunicationId(communicationId, dm);

                    // check if all telegrams are equal for all places
                    if (telegramSettings.Where(t => 
                        t.ApplicationType == TelegramApplicationType.ApplicationTypeAllApplications).Count() > 0)
                    {
                        // One AllApplications telegram is enough to move the whole loaded list
                        // here, including any other entries. For example, a list of one
                        // AllApplications entry and two others puts all three in
                        // SingleTelegramSettings and leaves TelegramSettings empty.
                        setting.SingleTelegramSettings = telegramSettings;
                        setting.TelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        setting.UseSingleTelegram = true;
                    }
                    else
                    {
                        // With no AllApplications entry the list stays per-application and the
                        // single collection is reset to empty, so only one of the two collections
                        // holds the loaded telegrams.
                        setting.TelegramSettings = telegramSettings;
                        setting.SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        setting.UseSingleTelegram = false;
                    }
                }
            }

             return setting;
        }


        /// <summary>
        /// Inserts when CommunicationId is 0 or the caller passes a "commId" key; otherwise it
        /// updates the row with this CommunicationId. Because &amp;&amp; binds tighter than ||, the
        /// test reads CommunicationId == 0 || (parameters != null &amp;&amp; parameters has
        /// "commId").
        /// </summary>
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // insert or update algorithm
            if (this.CommunicationId == 0 || parameters != null && parameters.ContainsKey("commId"))
            {
                // The insert path takes the row id from parameters["commId"], not from
                // CommunicationId, so a caller reaching it must pass that key. The same value is
                // cast to int as the owner id of the telegram set.
                StringBuilder sB = new StringBuilder();
                sB.Append("INSERT INTO EthernetSetting (CommunicationId, IPAddress, Port, ClientServer, SocketCloseTimeout ");
                sB.Append(",OnStatusChange, OnSample, AfterEvaluation, AfterCalculation) ");
                sB.Append(" VALUES (@commId, @address, @port ,@clientserver, @timeout, ");
                sB.Append(" @onstatus, @onsample, @aftereval, @aftercalc) ");

                executer.ExecuteSave(sB.ToString(), new SerializableDictionary<string,object>
                    {{"@commId", parameters["commId"]},{"@address", this.IPAddress}, {"@port", this.Port},
                    {"@clientserver", this.Mode},{"@timeout", this.SocketCloseTimeout}, {"@onstatus", this.OnStatusChange}, 
                    {"@onsample", this.OnSample},{"@aftereval", this.AfterEvaluation}, {"@aftercalc", this.AfterCalculation}});

                //save all assigned telegrams
                if (this.UseSingleTelegram == true)
                {
                  // Only the collection chosen by UseSingleTelegram is saved; the other one is not
                  // written.
                  ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], this.SingleTelegramSettings);
                }
                else
                {                  
                  ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], this.TelegramSettings);
                }
                
            }
            else
            {
                // The update path writes only the EthernetSetting row matched by CommunicationId
                // and does not save any telegrams.
                StringBuilder sB = new StringBuilder();
                sB.Append("UPDATE EthernetSetting SET IPAddress = @address, Port = @port, ClientServer = @mode, SocketCloseTimeout = @timeout, ");
                sB.Append(" OnStatusChange = @change,OnSample = @sample, AfterEvaluation = @evaluation, AfterCalculation = @calculation ");
                sB.Append(" WHERE CommunicationId= @id");

                executer.ExecuteSave(sB.ToString(), new SerializableDictionary<string, object>
                    {{"@address", this.IPAddress}, {"@port", this.Port}, {"@mode", this.Mode},{"@timeout", this.SocketCloseTimeout},
                    {"@change", this.OnStatusChange},{"@sample", this.OnSample},{"@evaluation", this.AfterEvaluation},
                    {"@calculation", this.AfterCalculation},{"@id",this.CommunicationId}});
            }
        }

        /// <summary>
        /// Default equality includes the telegrams stored for both ids.
        /// </summary>
        public override bool CustomEquals(object obj)
        {
            return CustomEquals(obj, new Dictionary<string, object>() { { "CompareTelegram", true} });
        }

        /// <summary>
        /// Compares value fields one after another and returns false at the first difference. A
        /// missing CompareTelegram key means telegrams are compared. CommunicationId itself is not
        /// compared, so two settings with different ids match when their values and stored
        /// telegrams agree.
        /// </summary>
        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            bool compareTelegrams = true;
            
            if(compareParameters.ContainsKey("CompareTelegram"))
            {
              compareTelegrams = (bool)compareParameters["CompareTelegram"];
            }

            if (obj == null)
            {
                return false;
            }

            if (obj == this)
            {
                return true;
            }

            EthernetSetting objEtherntetSetting = obj as EthernetSetting;
            if (objEtherntetSetting == null)
            {
                return false;
            }
          
            if (objEtherntetSetting._afterCalculation != this._afterCalculation)
            {
                return false;
            }

            if (objEtherntetSetting._afterEvaluation != this._afterEvaluation)
            {
                return false;
            }
            if (objEtherntetSetting._firstAddressBlock != this._firstAddressBlock)
            {
                return false;
            }
            if (objEtherntetSetting._lastAddressBlock != this._lastAddressBlock)
            {
                return false;
            }
            if (objEtherntetSetting._mode != this._mode)
            {
                return false;
            }
            if (objEtherntetSetting._onStatusChange != this._onStatusChange)
            {
                return false;
            }

            if (objEtherntetSetting._onSample != this._onSample)
            {
                return false;
            }
            
            
            if (objEtherntetSetting._port != this._port)
            {
                return false;
            }
            if (objEtherntetSetting._secondAddressBlock != this._secondAddressBlock)
            {
                return false;
            }
            if (objEtherntetSetting._socketCloseTimeout != this._socketCloseTimeout)
            {
                return false;
            }
            
            // Telegrams are read from the database by each object's CommunicationId, not taken
            // from the in-memory collections, so telegram edits that are not saved yet do not
            // change the result. SettingsChanged runs in both directions to catch entries present
            // on one side only, and the non-short-circuit | makes both calls run every time.
            if (compareTelegrams)
            {
              Dictionary<Places, Dictionary<TelegramApplicationType, string>> otherTelegrams = ApplicationTelegram.GetTelegramString(objEtherntetSetting.CommunicationId);
              Dictionary<Places, Dictionary<TelegramApplicationType, string>> currentTelegrams = ApplicationTelegram.GetTelegramString(this.CommunicationId);

              if (ApplicationTelegram.SettingsChanged(otherTelegrams, currentTelegrams) 
                  | ApplicationTelegram.SettingsChanged(currentTelegrams, otherTelegrams))
              {
                return false;
              }
            }
            if (objEtherntetSetting._thirdAddressBlock != this._thirdAddressBlock)
            {
                return false;
            }
            // _addres is set only after IPAddress has been read or written, so two objects with
            // equal blocks still differ here if only one of them had IPAddress accessed. When both
            // are set, IPAddress.Equals compares the two addresses.
            if (objEtherntetSetting._addres == null && this._addres != null)
            {
                return false;
            }
            if (objEtherntetSetting._addres != null && this._addres == null)
            {
                return false;
            }
            if (objEtherntetSetting._addres != null && !objEtherntetSetting._addres.Equals(this._addres))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
