/*
 * Holds the Profinet output options of one communication interface (four trigger flags plus its
 * application telegrams) and moves them to and from the ProfinetSetting table.
 * SelectByCommunicationId reads the flag row, loads the interface's telegrams, and files them
 * either as a single set or as a per-application set, recording the choice in UseSingleTelegram.
 * Save writes the flag row inside a caller's open transaction and passes only the set chosen by
 * UseSingleTelegram to ApplicationTelegram.SaveSet. CustomEquals compares the flags and, unless
 * told not to, the telegram data stored under both objects' communication ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Maps the ProfinetSetting table
    /// </summary>
    public class ProfinetSetting : DataEntityBase
    {

        private string _macAddress;
        public string MacAddress
        {
            get { return _macAddress; }
            // Unlike the guarded setters below, this one raises PropertyChanged on every
            // assignment, even when the value is unchanged.
            set
            {
                _macAddress = value;
                OnPropertyChanged("MacAddress");
            }
        }

        private int _communicationId;
        public int CommunicationId
        {
            get { return _communicationId; }
            set
            {
                // The change check stops bindings from being notified when the same value is
                // assigned again, and the four flag setters below follow the same pattern.
                if (_communicationId != value)
                {
                    _communicationId = value;
                    OnPropertyChanged("CommunicationId");
                }
            }
        }

        private bool _onStatusChange;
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

        private bool _afterEvaluation;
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

        private bool _afterCalculation;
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

        private bool _onSample;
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
        /// Stays null until SelectByCommunicationId or a caller assigns it, while the
        /// single-telegram list below starts as an empty collection.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _telegramSettings;
        public ObservableCollection<ApplicationTelegram> TelegramSettings
        {
            get { return _telegramSettings; }
            set
            {
                _telegramSettings = value;
                OnPropertyChanged("TelegramSettings");
            }
        }

        //Container for the single telegram settings
        private ObservableCollection<ApplicationTelegram> _SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();

        //Container for the single telegram settings
        public ObservableCollection<ApplicationTelegram> SingleTelegramSettings
        {
            get { return _SingleTelegramSettings; }
            set
            {
                if (this._SingleTelegramSettings != value)
                {
                    _SingleTelegramSettings = value;
                    OnPropertyChanged("SingleTelegramSettings");
                }
            }
        }

        /// <summary>
        /// Chooses which list Save persists: true saves SingleTelegramSettings and false saves
        /// TelegramSettings, and the other list is ignored on save.
        /// </summary>
        private bool _useSingleTelegram;
        public bool UseSingleTelegram
        {
            get { return _useSingleTelegram; }
            set
            {
                _useSingleTelegram = value;
                OnPropertyChanged("UseSingleTelegram");
            }
        }

        /// <summary>
        /// Static Instance method to get all settings of a profinet interface
        /// </summary>
        /// <param name="communicationId">the id for the interface</param>
        /// <returns>Instance of profinet setting</returns>
        public static ProfinetSetting SelectByCommunicationId(int communicationId)
        {
            // Stays null when the select yields no object; in that case no telegrams are loaded
            // and null is returned.
            ProfinetSetting setting = null;
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT e.CommunicationId , e.OnStatusChange, e.OnSample, ");
            commandText.Append(" e.AfterEvaluation, e.AfterCalculation ");
            commandText.Append("FROM ProfinetSetting e ");
            commandText.Append("WHERE e.CommunicationId = @id ");

            // The id is passed as a named parameter rather than being concatenated into the SQL
            // text.
            SerializableDictionary<string, object> parameters = 
               new SerializableDictionary<string, object>();
            parameters.Add("@id", communicationId);

            using (DataManager manager = new DataManager())
            {
                // Only the id and the four flags are selected, so every other property keeps its
                // default until it is filled below.
                setting =
                  manager.ExecuteSelectToObject<ProfinetSetting>(
                  commandText.ToString(), parameters);

                //if a setting exists
                if (setting != null)
                {
                    //Load all telegram settings of this interface
                    ObservableCollection<ApplicationTelegram> telegrams =
                        ApplicationTelegram.GetByCommunicationId(communicationId, manager);

                    // One telegram of type ApplicationTypeAllApplications is enough to treat the
                    // whole list as a single-telegram setup. For example, telegrams of types
                    // [AllApplications, X] both go to SingleTelegramSettings and TelegramSettings
                    // is left empty. With no telegram of that type, the full list becomes the
                    // per-application set instead.
                    if (telegrams.Where(t => t.ApplicationType == TelegramApplicationType.ApplicationTypeAllApplications).Count() > 0)
                    {
                        //Use single telegram settings
                        setting.SingleTelegramSettings = telegrams;
                        // The list not in use is set to an empty collection rather than null, so
                        // callers can enumerate both lists after a successful load.
                        setting.TelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        setting.UseSingleTelegram = true;
                    }
                    else
                    {
                        //Use multi telegram settings
                        setting.TelegramSettings = telegrams;
                        setting.SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        setting.UseSingleTelegram = false;
                    }

                }
            }

            return setting;
        }

        /// <summary>
        /// Saves this instance with all telegram settings
        /// </summary>
        /// <param name="executer">Already open transaction</param>
        /// <param name="parameters">Parameters for saving</param>
        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("INSERT INTO ProfinetSetting (CommunicationId, OnStatusChange, OnSample, AfterEvaluation, ");
            commandText.Append("AfterCalculation) ");
            commandText.Append(" VALUES (@commId, ");
            commandText.Append(" @onstatus, @onsample, @aftereval, @aftercalc) ");

            // The row's CommunicationId comes from parameters["commId"] (key without the @), not
            // from this.CommunicationId. parameters must therefore be non-null and hold that key;
            // the default null argument fails at this lookup.
            executer.ExecuteSave(commandText.ToString(),
              new SerializableDictionary<string, object>
              {
                  {"@commId", parameters["commId"]},
                  {"@onstatus", OnStatusChange},
                  {"@onsample", OnSample},
                  {"@aftereval", AfterEvaluation},
                  {"@aftercalc", AfterCalculation},
              });

            //Use single telegram settings for each applicationType
            if (UseSingleTelegram)
            {
                // The same value is unboxed to int here, so whatever is stored under commId must
                // be a boxed int, or the cast throws InvalidCastException.
                ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], this.SingleTelegramSettings);
            }
            else
            {
                ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], this.TelegramSettings);
            }
        }


        /// <summary>
        /// Overrides equality check with custom equality
        /// </summary>
        /// <param name="obj">object</param>
        /// <returns>true or false</returns>
        public override bool CustomEquals(object obj)
        {
            // The one-argument form always includes the telegram comparison, which reads from the
            // database.
            return this.CustomEquals(obj, new Dictionary<string, object>() { { "CompareTelegram", true } });
        }

        /// <summary>
        /// Overrides the custom equality with additional settings
        /// </summary>
        /// <param name="obj">object</param>
        /// <param name="compareParameters">an dictionary containing control information</param>
        /// <returns>true or false</returns>
        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            // Telegram comparison stays on unless the dictionary holds CompareTelegram set to
            // false. compareParameters itself must not be null, and the stored value must be a
            // bool for the cast.
            var compareTelegram = true;

            //If the key "CompareTelegram" exists, get the value out of the dictionary
            if (compareParameters.ContainsKey("CompareTelegram"))
            {
                compareTelegram = (bool)compareParameters["CompareTelegram"];
            }

            if (obj == null)
            {
                return false;
            }

            // Reference identity returns early, before any field or database comparison.
            if (obj == this)
            {
                return true;
            }

            var otherSettings = obj as ProfinetSetting;

            if (otherSettings == null)
            {
                return false;
            }

            // Only the four trigger flags are compared field by field; CommunicationId, MacAddress
            // and UseSingleTelegram are not compared directly.
            if (otherSettings._afterCalculation != this._afterCalculation)
            {
                return false;
            }

            if (otherSettings._afterEvaluation != this._afterEvaluation)
            {
                return false;
            }

            if (otherSettings._onStatusChange != this._onStatusChange)
            {
                return false;
            }

            if (otherSettings._onSample != this._onSample)
            {
                return false;
            }

            //Only compare the telegram settings if there is no information that the other settings have not been loaded intentional
            if (compareTelegram)
            {
                // Telegrams are reloaded from the database by each object's CommunicationId, so
                // unsaved edits in TelegramSettings or SingleTelegramSettings have no effect on
                // the result.
                Dictionary<Places, Dictionary<TelegramApplicationType, string>> otherTelegram = ApplicationTelegram.GetTelegramString(otherSettings.CommunicationId);
                // SettingsChanged runs in both directions, joined with the non-short-circuit |.
                // Both calls always execute, so a difference is caught whichever dictionary holds
                // the extra or changed entry.
                Dictionary<Places, Dictionary<TelegramApplicationType, string>> currentTelegram = ApplicationTelegram.GetTelegramString(this.CommunicationId);

                //compare both dictionaries
                if (ApplicationTelegram.SettingsChanged(otherTelegram, currentTelegram) | ApplicationTelegram.SettingsChanged(currentTelegram, otherTelegram))
                {
                    return false;
                }
            }

            // Reached only when all four flags match and either the telegram comparison was
            // switched off or it found no change.
            return true;
        }
    }
}
