using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Entity class representing instance of ModbusTcpSetting in database
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class has many properties")]
    public class ModbusTcpSetting : DataEntityBase
    {
        #region private members
        private int _communicationId;
        private bool _onStatusChange;
        private bool _afterEvaluation;
        private bool _afterCalculation;
        private bool _onSample;
        private ObservableCollection<ApplicationTelegram> _telegramSettings;
        private bool _useSingleTelegram;
        #endregion

        #region properites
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
        /// <summary>X-on/X-off on the link; no settings column holds it, so it stays off.</summary>
        public bool LinkXOnOff { get; set; }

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
                _useSingleTelegram = value;
                OnPropertyChanged("UseSingleTelegram");
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Creates Instance of <see cref="ModbusTcpSetting" /> using <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </summary>
        /// <param name="communicationId">
        /// Value of <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </param>
        /// <returns>
        /// Instance of <see cref="ModbusTcpSetting" /> containing all entities
        /// associated to the <see cref="BarcodeElement" />.<see cref="BarcodeElement.CommunicationId" />
        /// </returns>
        public static ModbusTcpSetting SelectByCommunicationId(int communicationId)
        {
            ModbusTcpSetting result = null;

            var sqlStatement = new StringBuilder();
            sqlStatement.Append("SELECT e.CommunicationId , e.OnStatusChange, e.OnSample, ");
            sqlStatement.Append(" e.AfterEvaluation, e.AfterCalculation ");
            sqlStatement.Append("FROM ModbusTcpSetting e ");
            sqlStatement.Append("WHERE e.CommunicationId = @id ");
            var parameters = new SerializableDictionary<string, object> { { "@id", communicationId } };

            using (var manager = new DataManager())
            {
                result = manager.ExecuteSelectToObject<ModbusTcpSetting>(sqlStatement.ToString(), parameters);
                if (result != null)
                {
                    ObservableCollection<ApplicationTelegram> tels = ApplicationTelegram.GetByCommunicationId(communicationId, manager);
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
        /// Saves <see cref="ModbusTcpSetting" /> using definition from <see cref="DataEntityBase.Save" />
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
            // The insert runs only for a new object, where CommunicationId is 0, or when a
            // "commId" is supplied. In every other case Save does nothing. If CommunicationId is 0
            // and parameters is null, the indexer below throws.
            if(CommunicationId == 0 || (parameters != null && parameters.ContainsKey("commId")))
            { 
                var statement = new StringBuilder();
                statement.Append("INSERT INTO ModbusTcpSetting (CommunicationId, OnStatusChange, OnSample, AfterEvaluation, ");
                statement.Append("AfterCalculation) ");
                statement.Append(" VALUES (@commId, ");
                statement.Append(" @onstatus, @onsample, @aftereval, @aftercalc) ");

                // The id written is parameters["commId"], not CommunicationId. The owner decides
                // which id the row belongs to.
                executer.ExecuteSave(statement.ToString(), new SerializableDictionary<string, object>(){
                {"@commId",parameters["commId"]},
                {"@onstatus",OnStatusChange},
                {"@onsample",OnSample},{"@aftereval",AfterEvaluation},{"@aftercalc",AfterCalculation}
            });
                // Only the collection selected by UseSingleTelegram is written. This mirrors how
                // SelectByCommunicationId splits the telegrams on load.
                if (UseSingleTelegram)
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], SingleTelegramSettings);
                else
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], TelegramSettings);
            }
           
        }

        /// <summary>
        /// Compare of all properties, if telegram should be compared is only an optional comparison
        /// </summary>
        /// <param name="obj">Object to compare with it</param>
        /// <returns>Indicates if they are equal or not</returns>
        public override bool CustomEquals(object obj)
        {
            return CustomEquals(obj, new Dictionary<string, object>() { { "CompareTelegram", true } });
        }

        /// <summary>
        /// Compare of all properties, if telegram should be compared is only an optional comparison
        /// </summary>
        /// <param name="obj">Object to compare with it</param>
        /// <param name="compareParameters">Decides is only the properties of the class begind compared or together with the telegram</param>
        /// <returns>Indicates if they are equal or not</returns>
        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            bool compareTelegram = true;
            // A missing "CompareTelegram" key means the telegrams are compared. A null
            // compareParameters throws here.
            if (compareParameters.ContainsKey("CompareTelegram"))
            {
                compareTelegram = (bool)compareParameters["CompareTelegram"];
            }
            if (obj == null)
            {
                return false;
            }

            // Reference equality skips the field checks and the database reads.
            if (obj == this)
            {
                return true;
            }

            ModbusTcpSetting other = obj as ModbusTcpSetting;
            if (other == null)
            {
                return false;
            }
            // Only the four trigger flags are compared. CommunicationId and UseSingleTelegram do
            // not affect equality.
            if (other._afterCalculation != _afterCalculation)
                return false;
            if (other._afterEvaluation != _afterEvaluation)
                return false;
            if (other._onStatusChange != _onStatusChange)
                return false;
            if (other._onSample != _onSample)
                return false;

            if (compareTelegram)
            {
                // Both telegram sets are loaded from the database by CommunicationId, so the
                // result reflects saved state and ignores unsaved collection edits.
                Dictionary<Places, Dictionary<Enums.TelegramApplicationType, string>> otherTelegram = ApplicationTelegram.GetTelegramString(other.CommunicationId);
                Dictionary<Places, Dictionary<Enums.TelegramApplicationType, string>> currentTelegram = ApplicationTelegram.GetTelegramString(CommunicationId);
                // The check runs in both directions, with the non-short-circuit | so that both
                // calls always execute. A telegram that exists on only one side still makes the
                // settings unequal.
                if (ApplicationTelegram.SettingsChanged(otherTelegram, currentTelegram) | ApplicationTelegram.SettingsChanged(currentTelegram, otherTelegram))
                    return false;
            }
                return true;
        }
        #endregion
    }
}
