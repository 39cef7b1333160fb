/*
 * Holds the serial-port configuration of one communication record, reads and writes it in the
 * SerialSetting table, and compares two configurations field by field. Every setter raises
 * OnPropertyChanged so listeners see edits; most skip the event when the value is unchanged.
 * SelectById loads the row and then its ApplicationTelegram list, puts that list into either
 * SingleTelegramSettings or TelegramSettings, and records the choice in UseSingleTelegram. Save
 * reads that flag back to decide which collection ApplicationTelegram.SaveSet writes on insert, so
 * callers that edit the collections must keep the flag consistent with them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Overrides Save and both CustomEquals overloads of DataEntityBase; OnPropertyChanged also
    /// comes from the base class.
    /// </summary>
    public class SerialSetting : DataEntityBase
    {
        #region fields
        private int _communicationId;
        private string _comPort;
        private int _bautRateId;
        /// <summary>
        /// Fixed upper bound for BaudRateId in TTY mode; MaxBaudrateTTY exposes it without a
        /// setter, so it stays 57600 for every instance.
        /// </summary>
        private int _maxBaudrateTTY = 57600;
        private int _parityId;
        private int _dataBit;
        private int _handshakeId;
        private int _stopBitId;
        private int _serialModeId;
        private bool _rxActive;
        private bool _rtsActive;
        private bool _txActive;
        private bool _ctsActive;
        private bool _onStatusChange; 
        private bool _afterEvaluation; 
        private bool _afterCalculation;
        private bool _onSample;
        private int _protocol;
        /// <summary>
        /// Starts null and stays null until SelectById or a caller assigns a collection.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _telegramSettings;
        private bool _useSingleTelegram;
        private bool _highPriority;
        private int _sendDBNr;
        private int _remoteDBNr;

        /// <summary>
        /// Starts as an empty collection, unlike _telegramSettings, so reading
        /// SingleTelegramSettings on a new instance gives an empty list rather than null.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
        #endregion
        #region properties
        public int CommunicationId
        {
            get { return _communicationId; }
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
        /// COMPort carries the required-value attribute; the setter itself accepts null or empty
        /// strings.
        /// </summary>
        [IsRequired]
        public String COMPort
        {
            get { return _comPort; }
            set
            {
                if (_comPort != value)
                {
                    _comPort = value;
                    OnPropertyChanged("COMPort");
                }
            }
        }

        public int MaxBaudrateTTY
        {
            get { return _maxBaudrateTTY; }
        }

        /// <summary>
        /// True only when SerialModeId equals TtyId, which is always 1.
        /// </summary>
        public bool IsTTY
        {
            get { return SerialModeId==TtyId; }
        }

        /// <summary>
        /// The relation attribute names MaxBaudrateTTY and IsTTY by string, so renaming either
        /// property means updating these literals.
        /// </summary>
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThenOrEqualTo, "MaxBaudrateTTY", "IsTTY", true)]
        public int BaudRateId
        {
            get { return _bautRateId; }
            set
            {
                if (_bautRateId != value)
                {
                    _bautRateId = value;
                    OnPropertyChanged("BaudRateId");
                }
            }
        }

        public int ParityId
        {
            get { return _parityId; }
            set
            {
                if (_parityId != value)
                {
                    _parityId = value;
                    OnPropertyChanged("ParityId");
                }
            }
        }

        public int DataBit
        {
            get { return _dataBit; }
            set
            {
                if (_dataBit != value)
                {
                    _dataBit = value;
                    OnPropertyChanged("DataBit");
                }
            }
        }
       
        public int HandshakeId
        {
            get { return _handshakeId; }
            set
            {
                if (_handshakeId != value)
                {
                    _handshakeId = value;
                    OnPropertyChanged("HandshakeId");
                }
            }
        }

        public int StopBitId
        {
            get { return _stopBitId; }
            set
            {
                if (_stopBitId != value)
                {
                    _stopBitId = value;
                    OnPropertyChanged("StopBitId");
                }
            }
        }

        /// <summary>
        /// Constant mode value that IsTTY and IsTtyAndInvalidBaud compare SerialModeId against.
        /// </summary>
        public int TtyId
        {
            get {return 1;}
        }

        /// <summary>
        /// Combines the TTY check with the baud bound: SerialModeId 1 and BaudRateId 115200 gives
        /// true because 115200 &gt; 57600, while BaudRateId 57600 or any other mode gives false.
        /// </summary>
        public bool IsTtyAndInvalidBaud
        {
            get { return ((SerialModeId == TtyId) && (_bautRateId > _maxBaudrateTTY));}
        }

        /// <summary>
        /// The attribute refers to TtyId and IsTtyAndInvalidBaud by string name, so those
        /// properties must keep these names.
        /// </summary>
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "TtyId", "IsTtyAndInvalidBaud", true)]
        public int SerialModeId
        {
            get { return _serialModeId; }
            set
            {
                if (_serialModeId != value)
                {
                    _serialModeId = value;
                    OnPropertyChanged("SerialModeId");
                }
            }
        }

        public bool RxActive
        {
            get { return _rxActive; }
            set
            {
                if (_rxActive != value)
                {
                    _rxActive = value;
                    OnPropertyChanged("RxActive");
                }
            }
        }

        public bool RtsActive
        {
            get { return _rtsActive; }
            set
            {
                if (_rtsActive != value)
                {
                    _rtsActive = value;
                    OnPropertyChanged("RtsActive");
                }
            }
        }

        public bool TxActive
        {
            get { return _txActive; }
            set
            {
                if (_txActive != value)
                {
                    _txActive = value;
                    OnPropertyChanged("TxActive");
                }
            }
        }

        public bool CtsActive
        {
            get { return _ctsActive; }
            set
            {
                if (_ctsActive != value)
                {
                    _ctsActive = value;
                    OnPropertyChanged("CtsActive");
                }
            }
        }

        public bool OnStatusChange
        {
            get { return _onStatusChange; }
            set
            {
                if (_onStatusChange != value)
                {
                    _onStatusChange = value;
                    OnPropertyChanged("OnStatusChange");
                }
            }
        }

        public bool AfterEvaluation
        {
            get { return _afterEvaluation; }
            set
            {
                if (_afterEvaluation != value)
                {
                    _afterEvaluation = value;
                    OnPropertyChanged("AfterEvaluation");
                }
            }
        }

        public bool AfterCalculation
        {
            get { return _afterCalculation; }
            set
            {
                if (_afterCalculation != value)
                {
                    _afterCalculation = value;
                    OnPropertyChanged("AfterCalculation");
                }
            }
        }

        /// <summary>X-on/X-off on the link; no settings column holds it, so it stays off.</summary>
        public bool LinkXOnOff { get; set; }

        /// <summary>Checksum on the serial telegrams; no settings column holds it, so it stays off.</summary>
        public bool Checksum { get; set; }

        public bool OnSample
        {
            get { return _onSample; }
            set
            {
                if (_onSample != value)
                {
                    _onSample = value;
                    OnPropertyChanged("OnSample");
                }
            }
        }

        public int Protocol
        {
            get { return _protocol; }
            set
            {
                if (_protocol != value)
                {
                    _protocol = value;
                    OnPropertyChanged("Protocol");
                }
            }
        }

        /// <summary>
        /// This setter raises the event on every assignment, even when the same collection is
        /// assigned again.
        /// </summary>
        public ObservableCollection<ApplicationTelegram> TelegramSettings
        {
            get { return _telegramSettings; }
            set
            {
                _telegramSettings = value;
                OnPropertyChanged("TelegramSettings");
            }
        }
        public ObservableCollection<ApplicationTelegram> SingleTelegramSettings
        {
            get { return _SingleTelegramSettings; }
            set
            {
                if(_SingleTelegramSettings != value)
                {
                    _SingleTelegramSettings = value;
                    OnPropertyChanged("SingleTelegramSettings");
                }
            }
        }
        /// <summary>
        /// No equality check here: each assignment raises the event, including the assignments
        /// SelectById makes while loading.
        /// </summary>
        public bool UseSingleTelegram
        {
            get { return _useSingleTelegram; }
            set
            {
                _useSingleTelegram = value;
                OnPropertyChanged("UseSingleTelegram");
            }
        }

        public bool HighPriority
        {
            get { return _highPriority; }
            set 
            {
                _highPriority = value;
                OnPropertyChanged("HighPriority");
            }
        }
        
        /// <summary>
        /// The range attribute states 1 to 256; the setter stores any value without clamping.
        /// </summary>
        [IsInRange(1, 256)]
        public int SendDBNr
        {
            get { return _sendDBNr; }
            set 
            {
                _sendDBNr = value;
                OnPropertyChanged("SendDBNr");
            }
        }
        
        /// <summary>
        /// Same 1 to 256 range rule as SendDBNr, again not enforced inside the setter.
        /// </summary>
        [IsInRange(1, 256)]
        public int RemoteDBNr
        {
            get { return _remoteDBNr; }
            set 
            {
                _remoteDBNr = value;
                OnPropertyChanged("RemoteDBNr");
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Loads the setting with the given CommunicationId plus its telegrams, returning null when
        /// the select produces no object.
        /// </summary>
        public static SerialSetting SelectById(int communicationId)
        {
            SerialSetting returnValue = null;
            StringBuilder stb = new StringBuilder();
            // Each column is aliased to the property name it fills, so renaming a property means
            // changing the matching alias.
            stb.Append("SELECT s.CommunicationId, s.PortName COMPort, s.BaudRate BaudRateId, s.Parity ParityId, s.DataBits DataBit, ");
            stb.Append("		s.HandShake HandshakeId, s.StopBits StopBitId, s.Mode SerialModeId, s.RxActive RxActive, s.RtsActive RtsActive, ");
            stb.Append("		s.TxActive TxActive, s.CtsActive CtsActive, s.OnStatusChange OnStatusChange, s.OnSample OnSample, s.AfterEvaluation AfterEvaluation, ");
            stb.Append("		s.AfterCalculation AfterCalculation, s.Protocol, s.HighPriority, s.SendDBNr, s.RemoteDBNr ");
            stb.Append("FROM SerialSetting s ");
            stb.Append("WHERE s.CommunicationId = @id ");

            // The id is passed as a parameter rather than concatenated into the SQL text.
            SerializableDictionary<string, object> sqlParameter = new SerializableDictionary<string, object>();
            sqlParameter.Add("@id", communicationId);

            // The same DataManager serves the setting select and the telegram lookup, so both run
            // before it is disposed.
            using (DataManager dataManager = new DataManager())
            {
                returnValue = dataManager.ExecuteSelectToObject<SerialSetting>(stb.ToString(), sqlParameter);
                // When no setting was found, telegrams are not loaded and null is returned.
                if (returnValue != null)
                {
                    ObservableCollection<ApplicationTelegram> telegrams = ApplicationTelegram.GetByCommunicationId(communicationId, dataManager);
                    // A single telegram of type ApplicationTypeAllApplications is enough to treat
                    // the whole list as a single-telegram setup.
                    if (telegrams.Where(t => t.ApplicationType == TelegramApplicationType.ApplicationTypeAllApplications).Count() > 0)
                    {
                        // The whole list, including any telegrams of other types, goes to
                        // SingleTelegramSettings, and TelegramSettings is reset to empty so only
                        // one collection holds data.
                        returnValue.SingleTelegramSettings = telegrams;
                        returnValue.TelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        returnValue.UseSingleTelegram = true;
                    }
                    else
                    {
                        // No all-applications telegram: the list becomes TelegramSettings and
                        // SingleTelegramSettings is emptied, mirroring the branch above.
                        returnValue.TelegramSettings = telegrams;
                        returnValue.SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        returnValue.UseSingleTelegram = false;
                    }
                   
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Inserts a new row when CommunicationId is 0 or the parameters carry a "commId" key;
        /// otherwise updates the existing row keyed by CommunicationId.
        /// </summary>
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder stb;

            // A caller supplying "commId" forces an insert even when CommunicationId is already
            // set.
            if ((CommunicationId == 0) || ((parameters != null) && (parameters.ContainsKey("commId"))))
            {

                stb = new StringBuilder();
                stb.Append("INSERT INTO SerialSetting(CommunicationId,PortName,BaudRate,Parity,DataBits	,HandShake,StopBits	,Mode ");
                stb.Append(",RxActive	,RtsActive,TxActive	,CtsActive,OnStatusChange,OnSample,AfterEvaluation,AfterCalculation, Protocol, HighPriority, SendDBNr, RemoteDBNr) ");
                stb.Append(" VALUES (@commId, @name, @baudRate,@parity, @databits, @shake, @stopbits, @mode ");
                stb.Append(" , @rxa, @rtsa, @txa, @ctsa, @onstatus, @onsample, @aftereval, @aftercalc, @Protocol, @HighPriority, @SendDBNr, @RemoteDBNr) ");

                SerializableDictionary<string, object> sqlParameter = new SerializableDictionary<string, object>();
                // The inserted key comes from parameters["commId"], not from the CommunicationId
                // property, and the telegram save below uses the same key cast to int.
                sqlParameter.Add("@commId", parameters["commId"]);
                sqlParameter.Add("@name", COMPort);
                sqlParameter.Add("@baudRate", BaudRateId);
                sqlParameter.Add("@parity", ParityId);
                sqlParameter.Add("@databits", DataBit);
                sqlParameter.Add("@shake", HandshakeId);
                sqlParameter.Add("@stopbits", StopBitId);
                sqlParameter.Add("@mode", SerialModeId);
                sqlParameter.Add("@rxa", RxActive);
                sqlParameter.Add("@rtsa", RtsActive);
                sqlParameter.Add("@txa", TxActive);
                sqlParameter.Add("@ctsa", CtsActive);
                sqlParameter.Add("@onstatus", OnStatusChange);
                sqlParameter.Add("@onsample", OnSample);
                sqlParameter.Add("@aftereval", AfterEvaluation);
                sqlParameter.Add("@aftercalc", AfterCalculation);
                sqlParameter.Add ("@Protocol", Protocol);
                sqlParameter.Add("@HighPriority", HighPriority);
                sqlParameter.Add("@SendDBNr", SendDBNr);
                sqlParameter.Add("@RemoteDBNr", RemoteDBNr);

                executer.ExecuteSave(stb.ToString(), sqlParameter);
                // UseSingleTelegram picks which collection is written; the other collection is not
                // saved, so it must match what SelectById would load.
                if (UseSingleTelegram)
                {
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], SingleTelegramSettings);
                }
                else
                {
                    // Per-application telegrams go through the same SaveSet call, keyed by the
                    // inserted communication id.
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], TelegramSettings);
                }
            }
            else
            {
                // The update branch writes only the SerialSetting row; neither telegram collection
                // is saved along this path.
                stb = new StringBuilder();
                stb.Append("UPDATE SerialSetting SET ");
                stb.Append("PortName = @PortName,BaudRate = @BaudRate,Parity = @Parity,DataBits= @DataBits	,HandShake= @HandShake,StopBits	= @StopBits,Mode = @Mode ");
                stb.Append(",RxActive = @RxActive	,RtsActive = @RtsActive,TxActive = @TxActive ,CtsActive = @CtsActive,OnStatusChange = @OnStatusChange,OnSample = @OnSample, AfterEvaluation = @AfterEvaluation ");
                stb.Append(",AfterCalculation = @AfterCalculation, Protocol = @Protocol, HighPriority = @HighPriority, SendDBNr = @SendDBNr, RemoteDBNr = @RemoteDBNr ");
                stb.Append("WHERE CommunicationId = @id ");

                SerializableDictionary<string, object> sqlParameter = new SerializableDictionary<string, object>();
                sqlParameter.Add("@PortName", COMPort);
                sqlParameter.Add("@BaudRate", BaudRateId);
                sqlParameter.Add("@Parity", ParityId);
                sqlParameter.Add("@DataBits", DataBit);
                sqlParameter.Add("@HandShake", HandshakeId);
                sqlParameter.Add("@StopBits", StopBitId);
                sqlParameter.Add("@Mode", SerialModeId);
                sqlParameter.Add("@RxActive", RxActive);
                sqlParameter.Add("@RtsActive", RtsActive);
                sqlParameter.Add("@TxActive", TxActive);
                sqlParameter.Add("@CtsActive", CtsActive);
                sqlParameter.Add("@OnStatusChange", OnStatusChange);
                sqlParameter.Add("@OnSample", OnSample);
                sqlParameter.Add("@AfterEvaluation", AfterEvaluation);
                sqlParameter.Add("@AfterCalculation", AfterCalculation);
                // CommunicationId feeds only the WHERE clause; the key column itself is never
                // changed by the update.
                sqlParameter.Add("@id", CommunicationId);
                sqlParameter.Add("@Protocol", Protocol);
                sqlParameter.Add("@HighPriority", HighPriority);
                sqlParameter.Add("@SendDBNr", SendDBNr);
                sqlParameter.Add("@RemoteDBNr", RemoteDBNr);

                executer.ExecuteSave(stb.ToString(), sqlParameter);

            }
        }

        /// <summary>
        /// Default comparison includes telegrams, which means two database reads per call.
        /// </summary>
        public override bool CustomEquals(object obj)
        {
            Dictionary<string, object> settings = new Dictionary<string, object>() { { "CompareTelegram", true } };

            return CustomEquals(obj, settings);
        }
        /// <summary>
        /// Without a "CompareTelegram" key, telegrams are compared as well; passing false limits
        /// the check to the serial fields.
        /// </summary>
        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            bool compareTelegram = true;
            if (compareParameters.ContainsKey("CompareTelegram"))
            {
                compareTelegram = (bool)compareParameters["CompareTelegram"];
            }
            if (obj == null)
            {
                return false;
            }
            // The same instance is equal without any field or database checks.
            if (obj == this)
            {
                return true;
            }

            // An object that is not a SerialSetting is never equal.
            SerialSetting other = obj as SerialSetting;
            if (other == null)
            {
                return false;
            }
            // Fields are compared directly and the first difference returns false; CommunicationId
            // is not among them, so two records with different ids can still be equal.
            if (other._afterCalculation != _afterCalculation)
            {
                return false;
            }
            if (other._afterEvaluation != _afterEvaluation)
            {
                return false;
            }
            if (other._bautRateId != _bautRateId)
            {
                return false;
            }
            // String comparison here is ordinal and case-sensitive, so "COM1" and "com1" differ.
            if (other._comPort != _comPort)
            {
                return false;
            }
            if (other._ctsActive != _ctsActive)
            {
                return false;
            }
            if (other._dataBit != _dataBit)
            {
                return false;
            }
            if (other._handshakeId != _handshakeId)
            {
                return false;
            }
            if (other._onStatusChange != _onStatusChange)
            {
                return false;
            }
            if (other._onSample != _onSample)
            {
                return false;
            }
            if (other._parityId != _parityId)
            {
                return false;
            }
            if (other._rtsActive != _rtsActive)
            {
                return false;
            }
            if (other._rxActive != _rxActive)
            {
                return false;
            }
            if (other._serialModeId != _serialModeId)
            {
                return false;
            }
            if (other._stopBitId != _stopBitId)
            {
                return false;
            }
            if (other._protocol != _protocol)
            {
                return false;
            }
            if (other._highPriority != _highPriority)
            {
                return false;
            }
            if (other._sendDBNr != _sendDBNr)
            {
                return false;
            }
            if (other._remoteDBNr != _remoteDBNr)
            {
                return false;
            }
            // Telegrams are read from the database by each object's CommunicationId, so unsaved
            // edits to TelegramSettings or SingleTelegramSettings do not affect the result.
            if (compareTelegram)
            {
                Dictionary<Places, Dictionary<TelegramApplicationType, string>> stringPlaces = ApplicationTelegram.GetTelegramString(other.CommunicationId);
                Dictionary<Places, Dictionary<TelegramApplicationType, string>> telegram = ApplicationTelegram.GetTelegramString(CommunicationId);
                // SettingsChanged is called in both directions, and the non-short-circuit | runs
                // both calls even when the first already reports a change.
                if (ApplicationTelegram.SettingsChanged(stringPlaces, telegram) | ApplicationTelegram.SettingsChanged(telegram, stringPlaces)) 
                {
                    return false;
                }
            }
            // TxActive is checked only after the telegram comparison, so with telegrams enabled
            // the database is queried even when TxActive alone differs.
            if (other._txActive != _txActive)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
