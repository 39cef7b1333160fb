using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Entity class representing instance of ModbusRtuSetting in database
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class has many properties")]
    public class ModbusRtuSetting : DataEntityBase
    {
        #region private members
        private int _communicationId;
        private string _comPort;
        private int _bautRateId;
        private int _parityId;
        private int _dataBit;
        private int _handshakeId;
        private int _stopBitId;
        private bool _onStatusChange;
        private bool _afterEvaluation;
        private bool _afterCalculation;
        private bool _onSample;
        /// <summary>
        /// TelegramSettings holds the per-application telegrams. SingleTelegramSettings holds the
        /// set that applies to all applications. UseSingleTelegram decides which of the two is
        /// saved.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _telegramSettings;
        private bool _useSingleTelegram;
        private int _slaveId;

        #endregion

        #region properties
        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.COMMUNICATIONID" />
        /// </summary>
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
        /// Property <see cref="string" /> according to column <see cref="SqlVariables.PORTNAME" />
        /// </summary>
        [IsRequired]
        public string COMPort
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

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.BAUDRATE" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.PARITY" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.DATABITS" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.HANDSHAKE" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.STOPBITS" />
        /// </summary>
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
        /// Property <see cref="bool" /> according to column <see cref="SqlVariables.ONSTATUSCHANGE" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="bool" /> according to column <see cref="SqlVariables.AFTEREVAL" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="bool" /> according to column <see cref="SqlVariables.AFTERCALCULATION" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="bool" /> according to column <see cref="SqlVariables.ONSAMPLE" />
        /// </summary>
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

        /// <summary>
        /// Property <see cref="ObservableCollection{ApplicationTelegram}" /> according to <see cref="ApplicationTelegram" />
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

        /// <summary>
        /// Property <see cref="ObservableCollection{ApplicationTelegram}" /> according to <see cref="ApplicationTelegram" />
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
        /// <summary>
        /// Property <see cref="ObservableCollection{ApplicationTelegram}" /> according to <see cref="ApplicationTelegram" />
        /// </summary>
        public ObservableCollection<ApplicationTelegram> SingleTelegramSettings
        {
            get { return _SingleTelegramSettings; }
            set
            {
                if (_SingleTelegramSettings != value)
                {
                    _SingleTelegramSettings = value;
                    OnPropertyChanged("SingleTelegramSettings");
                }
            }
        }

        /// <summary>
        /// Property <see cref="bool" /> according to column <see cref="SqlVariables.USESINGLETELEGRAM" />
        /// </summary>
        public bool UseSingleTelegram
        {
            get { return _useSingleTelegram; }
            set
            {
                // Unlike the other setters, this one always notifies, even when the value has not
                // changed.
                _useSingleTelegram = value;
                OnPropertyChanged("UseSingleTelegram");
            }
        }

        /// <summary>
        /// Property <see cref="int" /> according to column <see cref="SqlVariables.SlaveId" />
        /// </summary>
        [IsInRange(1, 247)]
        public int SlaveId
        {
            get { return _slaveId; }
            set
            {
                if (_slaveId != value)
                {
                    _slaveId = value;
                    OnPropertyChanged("SlaveId");
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Creates Instance of <see cref="ModbusRtuSetting" /> using <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </summary>
        /// <param name="communicationId">
        /// Value of <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </param>
        /// <returns>
        /// Instance of <see cref="ModbusRtuSetting" /> containing all entities
        /// associated to the <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </returns>
        public static ModbusRtuSetting SelectById(int communicationId)
        {
            ModbusRtuSetting result = null;

            var sqlStatement = new StringBuilder();
            // Each column is aliased to the property name it fills. The mapping into the object
            // relies on these aliases matching the property names exactly.
            sqlStatement.Append("SELECT s.CommunicationId, s.PortName COMPort, s.BaudRate BaudRateId, s.Parity ParityId, s.DataBits DataBit, ");
            sqlStatement.Append("		s.HandShake HandshakeId, s.StopBits StopBitId, ");
            sqlStatement.Append("		s.OnStatusChange OnStatusChange, s.OnSample OnSample, s.AfterEvaluation AfterEvaluation, ");
            sqlStatement.Append("		s.AfterCalculation AfterCalculation, s.SlaveId ");
            sqlStatement.Append("FROM ModbusRtuSetting s ");
            sqlStatement.Append("WHERE s.CommunicationId = @id ");
            var parameters = new SerializableDictionary<string, object> { { "@id", communicationId } };

            using (var manager = new DataManager())
            {
                result = manager.ExecuteSelectToObject<ModbusRtuSetting>(sqlStatement.ToString(), parameters);
                // A null result means no row exists for this id, and the caller receives null.
                if (result != null)
                {
                    // The telegrams are read through the manager that is already open, so the
                    // whole load uses one connection.
                    ObservableCollection<ApplicationTelegram> tels = ApplicationTelegram.GetByCommunicationId(communicationId, manager);
                    // If any telegram is of the all-applications type, the whole loaded set is
                    // treated as a single-telegram configuration. The other collection is then set
                    // to empty, never left null.
                    if (tels.Where(t => t.ApplicationType == Enums.TelegramApplicationType.ApplicationTypeAllApplications).Count() > 0)
                    {
                        result.SingleTelegramSettings = tels;
                        result.TelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        result.UseSingleTelegram = true;
                    }
                    else
                    {
                        result.TelegramSettings = tels;
                        result.SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        result.UseSingleTelegram = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Saves <see cref="ModbusRtuSetting" /> using definition from <see cref="DataEntityBase.Save(TransactionalExecuter, SerializableDictionary{string, object})" />
        /// </summary>
        /// <param name="executer">
        /// SQL executer which executes SQL statements in a single transaction. This
        /// makes an atomic change to database for one user action.
        /// </param>
        /// <param name="parameters">
        /// Dictionary yet not in use as we start a new transaction and reference Ids through variables @id
        /// </param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Method is testet and disposed")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Errorhandling is under test")]
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            var statement = new StringBuilder();
            statement.Append("INSERT INTO ModbusRtuSetting(CommunicationId,PortName,BaudRate,Parity,DataBits	,HandShake,StopBits	, ");
            statement.Append(" OnStatusChange,OnSample,AfterEvaluation,AfterCalculation, SlaveId) ");
            statement.Append(" VALUES (@commId, @name, @baudRate,@parity, @databits, @shake, @stopbits, ");
            statement.Append("  @onstatus, @onsample, @aftereval, @aftercalc, @SlaveId) ");

            // Like the other saves, this reads "commId" from parameters without a check, so a null
            // or incomplete dictionary throws. CommunicationId on this object is not what gets
            // written.
            executer.ExecuteSave(statement.ToString(), new SerializableDictionary<string, object>(){
                {"@commId",parameters["commId"]},{"@name",COMPort},{"@baudRate",BaudRateId},{"@parity",ParityId},
                {"@databits",DataBit},{"@shake",HandshakeId},{"@stopbits",StopBitId},{"@onstatus",OnStatusChange},
                {"@onsample",OnSample},{"@aftereval",AfterEvaluation},{"@aftercalc",AfterCalculation},{"@SlaveId", SlaveId}
            });
            // Only the collection that matches UseSingleTelegram is saved. The contents of the
            // other collection are dropped.
            if(UseSingleTelegram)
                ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], SingleTelegramSettings);
            else
                ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], TelegramSettings);
        }

        /// <summary>
        /// Compare of all properties, if telegram should be compared is only an optional comparison
        /// </summary>
        /// <param name="obj">Object to compare with it</param>
        /// <returns>If the objects are equal</returns>
        public override bool CustomEquals(object obj)
        {
            // With one argument, the comparison always includes the telegrams.
            return CustomEquals(obj, new Dictionary<string, object>() { { "CompareTelegram", true } });
        }

        /// <summary>
        /// Compare of all properties, if telegram should be compared is only an optional comparison
        /// </summary>
        /// <param name="obj">Object to compare with it</param>
        /// <param name="compareParameters">Decides is only the properties of the class begind compared or together with the telegram</param>
        /// <returns>If the objects are equal</returns>
        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            // When the key is missing, compareTelegram defaults to true. compareParameters itself
            // must not be null, because ContainsKey is called on it before any check.
            bool compareTelegram = true;
            if (compareParameters.ContainsKey("CompareTelegram"))
            {
                compareTelegram = (bool)compareParameters["CompareTelegram"];
            }
            if (obj == null)
            {
                return false;
            }

            // This is a reference check, so comparing an object with itself returns true without
            // any database reads.
            if (obj == this)
            {
                return true;
            }

            ModbusRtuSetting other = obj as ModbusRtuSetting;
            if (other == null)
            {
                return false;
            }

            // CommunicationId, UseSingleTelegram, AfterEvaluation and AfterCalculation are not
            // compared here. Two settings that differ only in those values count as equal.
            if (other._bautRateId != _bautRateId)
                return false;
            if (other._comPort != _comPort)
                return false;
            if (other._dataBit != _dataBit)
                return false;
            if (other._handshakeId != _handshakeId)
                return false;
            if (other._onStatusChange != _onStatusChange)
                return false;
            if (other._onSample != _onSample)
                return false;
            if (other._parityId != _parityId)
                return false;
            if (other._stopBitId != _stopBitId)
                return false;
            if (other.SlaveId != SlaveId)
                return false;
            if (compareTelegram)
            {
                // The telegrams are re-read from the database by each object's CommunicationId
                // rather than taken from the in-memory collections. Unsaved telegram edits
                // therefore do not affect the result.
                Dictionary<Places, Dictionary<Enums.TelegramApplicationType, string>> otherTelegram = ApplicationTelegram.GetTelegramString(other.CommunicationId);
                Dictionary<Places, Dictionary<Enums.TelegramApplicationType, string>> currentTelegram = ApplicationTelegram.GetTelegramString(CommunicationId);
                // SettingsChanged is called in both directions so that differences on either side
                // are caught. The non-short-circuit | makes both calls run even when the first one
                // already returns true.
                if (ApplicationTelegram.SettingsChanged(otherTelegram, currentTelegram) | ApplicationTelegram.SettingsChanged(currentTelegram, otherTelegram))
                    return false;
            }
            return true;
        }
        #endregion
    }
}
