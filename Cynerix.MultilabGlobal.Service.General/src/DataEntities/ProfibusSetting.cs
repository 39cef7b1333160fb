/*
 * Holds one communication's fieldbus output flags, station id and telegrams, and loads, saves and
 * compares them. SelectByCommunicationId reads the settings row, then reads the telegrams with the
 * same DataManager and sorts them into one of two lists, setting UseSingleTelegram to match. Save
 * inserts when CommunicationId is zero or the parameters carry a "commId" entry, takes the new
 * row's id from that entry, and then writes the list that UseSingleTelegram selects; otherwise it
 * updates only the flags and station id of the existing row. CustomEquals compares the flags and
 * station id and, by default, the telegrams as stored in the database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Fieldbus output settings for one communication, with its telegrams held in one of two lists
    /// chosen by UseSingleTelegram.
    /// </summary>
    public class ProfibusSetting : DataEntityBase
    {
        /// <summary>
        /// Key of the settings row; while it is zero, Save takes the insert path.
        /// </summary>
        private int _communicationId;
        private bool _onStatusChange;
        private bool _afterEvaluation;
        private bool _afterCalculation;
        private bool _onSample;
        private ObservableCollection<ApplicationTelegram> _telegramSettings;
        private bool _useSingleTelegram;
        private int _stationId;

        public int CommunicationId
        {
            get { return _communicationId; }
            set
            {
                // Assigning the value already held raises no PropertyChanged, and the other flag
                // setters and StationId do the same.
                if (_communicationId != value)
                {
                    _communicationId = value;
                    OnPropertyChanged("CommunicationId");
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
        /// Replacing the collection raises the change event without an equality check, unlike most
        /// setters here.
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
                if (_SingleTelegramSettings != value)
                {
                    _SingleTelegramSettings = value;
                    OnPropertyChanged("SingleTelegramSettings");
                }
            }
        }

        /// <summary>
        /// Selects which of the two telegram lists Save writes; SelectByCommunicationId sets it
        /// from the loaded telegrams.
        /// </summary>
        public bool UseSingleTelegram
        {
            get { return _useSingleTelegram; }
            set
            {
                // Unlike the flag setters, this one raises PropertyChanged even when the value is
                // unchanged.
                _useSingleTelegram = value;
                OnPropertyChanged("UseSingleTelegram");
            }
        }

        /// <summary>
        /// Validation attributes require a station id and limit it to the declared range of 1 to
        /// 125.
        /// </summary>
        [IsRequired]
        [IsInRange(1, 125)]
        public int StationId
        {
            get { return _stationId; }
            set
            {
                if (_stationId != value)
                {
                    _stationId = value;
                    OnPropertyChanged("StationId");
                }
            }
        }

        /// <summary>
        /// Returns null when no settings row exists for the communication id; telegrams are loaded
        /// only when a row is found.
        /// </summary>
        public static ProfibusSetting SelectByCommunicationId(int communicationId)
        {
            ProfibusSetting profiSetting = null;

            var strCmd = new StringBuilder();
            strCmd.Append("SELECT e.CommunicationId , e.OnStatusChange, e.OnSample, ");
            strCmd.Append(" e.AfterEvaluation, e.AfterCalculation, e.StationId ");
            strCmd.Append("FROM ProfibusSetting e ");
            strCmd.Append("WHERE e.CommunicationId = @id ");

            var parameter = new SerializableDictionary<string, object>
            {
                { "@id", communicationId }
            };

            using (var dataManager = new DataManager())
            {
                // The query selects neither UseSingleTelegram nor LinkXOnOff, so the first is set
                // below from the telegrams and the second keeps its default.
                profiSetting = dataManager.ExecuteSelectToObject<ProfibusSetting>(strCmd.ToString(), parameter);

                if (profiSetting != null)
                {
                    // Reuses the open DataManager, so the telegrams are read before the using
                    // block disposes it.
                    var telegrams = ApplicationTelegram.GetByCommunicationId(communicationId, dataManager);

                    // One telegram for all applications switches the whole set into
                    // single-telegram mode, and the per-application list is left empty.
                    if (telegrams.Where(t => t.ApplicationType == TelegramApplicationType.ApplicationTypeAllApplications).Count() > 0)
                    {
                        // The whole loaded list goes here, not only the all-applications entry:
                        // with one all-applications telegram and two per-application ones, all
                        // three end up in SingleTelegramSettings and TelegramSettings is empty.
                        profiSetting.SingleTelegramSettings = telegrams;
                        profiSetting.TelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        profiSetting.UseSingleTelegram = true;
                    }
                    else
                    {
                        profiSetting.TelegramSettings = telegrams;
                        profiSetting.SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
                        profiSetting.UseSingleTelegram = false;
                    }
                }
            }

            return profiSetting;
        }

        [CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            // For example, CommunicationId 0 with a "commId" entry of 9 inserts a row with id 9;
            // CommunicationId 7 with a "commId" entry of 9 also inserts with id 9; CommunicationId
            // 7 with null parameters updates the row whose id is 7. The key is looked up as
            // "commId", without the "@" prefix used for the SQL parameters.
            if (CommunicationId == 0 || (parameters != null && parameters.ContainsKey("commId")))
            {
                var strCmd = new StringBuilder();
                strCmd.Append("INSERT INTO ProfibusSetting (CommunicationId, OnStatusChange, OnSample, AfterEvaluation, ");
                strCmd.Append("AfterCalculation,  StationId) ");
                strCmd.Append(" VALUES (@commId, ");
                strCmd.Append(" @onstatus, @onsample, @aftereval, @aftercalc,  @StationId) ");

                // The new row's id is taken from parameters["commId"], not from CommunicationId,
                // and it must be an int because SaveSet below casts it.
                var param = new SerializableDictionary<string, object>
                {
                    { "@commId", parameters["commId"] },
                    { "@onstatus", OnStatusChange },
                    { "@onsample", OnSample },
                    { "@aftereval", AfterEvaluation },
                    { "@aftercalc", AfterCalculation },
                    { "@StationId", StationId }
                };
                // The telegram set is written through the same executer after the settings row.
                executer.ExecuteSave(strCmd.ToString(), param);

                // Only the list matching UseSingleTelegram is saved; the other list is discarded.
                if (UseSingleTelegram)
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], SingleTelegramSettings);
                else
                    ApplicationTelegram.SaveSet(executer, (int)parameters["commId"], TelegramSettings);
            }
            else
            {
                // Update leaves the telegrams untouched, so telegram changes are stored only
                // through the insert path.
                var strCmd = new StringBuilder();
                // The update is keyed by CommunicationId, so it changes nothing if no row with
                // that id exists.
                strCmd.Append("UPDATE ProfibusSetting SET ");
                strCmd.Append(" OnStatusChange = @change,OnSample = @sample, AfterEvaluation = @evaluation, AfterCalculation = @calculation, StationId = @StationId ");
                strCmd.Append(" WHERE CommunicationId= @id");

                var param = new SerializableDictionary<string, object>
                {
                    { "@change", OnStatusChange },
                    { "@sample", OnSample },
                    { "@evaluation", AfterEvaluation },
                    { "@calculation", AfterCalculation },
                    { "@id", CommunicationId },
                    { "@StationId", StationId }
                };
                executer.ExecuteSave(strCmd.ToString(), param);
            }
        }

        /// <summary>
        /// Delegates to the overload with "CompareTelegram" set to true, so a plain comparison
        /// includes the stored telegrams.
        /// </summary>
        public override bool CustomEquals(object obj)
        {
            // Compares telegrams unless told otherwise.
            return CustomEquals(obj, new Dictionary<string, object> { { "CompareTelegram", true } });
        }

        public override bool CustomEquals(object obj, Dictionary<string, object> compareParameters)
        {
            // Missing "CompareTelegram" key means telegrams are compared.
            var CompareTelegram = true;
            // The entry's value is cast to bool, so any other type throws here.
            if (compareParameters.ContainsKey("CompareTelegram"))
                CompareTelegram = (bool)compareParameters["CompareTelegram"];

            if (obj == null)
                return false;

            // Reference identity ends the comparison early without reading telegrams.
            if (obj == this)
                return true;

            // A non-ProfibusSetting argument gives false instead of throwing, unlike the cast used
            // by the channel comparison.
            var pfs = obj as ProfibusSetting;
            if (pfs == null)
                return false;

            // The other object's private fields can be read here because the code runs in the same
            // class; each differing flag returns false at once.
            if (pfs._afterCalculation != _afterCalculation)
                return false;

            if (pfs._afterEvaluation != _afterEvaluation)
                return false;

            if (pfs.StationId != StationId)
                return false;

            if (pfs._onStatusChange != _onStatusChange)
                return false;

            if (pfs._onSample != _onSample)
                return false;

            // With "CompareTelegram" false, two settings for different communications that have
            // the same flags and station id compare equal.
            if (CompareTelegram)
            {
                // Telegrams are read from the database by CommunicationId, not from the in-memory
                // lists, so unsaved telegram edits do not count.
                var listR = ApplicationTelegram.GetTelegramString(pfs.CommunicationId);
                // Both lists come from the stored rows of each object's CommunicationId, so two
                // objects with the same id always match on telegrams regardless of their in-memory
                // lists.
                var listT = ApplicationTelegram.GetTelegramString(CommunicationId);
                // Checks both directions with a non-short-circuit OR, so a telegram present on
                // only one side still counts as a change.
                if (ApplicationTelegram.SettingsChanged(listR, listT) | ApplicationTelegram.SettingsChanged(listT, listR))
                    return false;
            }

            // Reached when every check passes; CommunicationId, UseSingleTelegram and LinkXOnOff
            // are never compared.
            return true;
        }

        /// <summary>
        /// Starts as an empty list so the single-telegram list is never null before a load.
        /// </summary>
        private ObservableCollection<ApplicationTelegram> _SingleTelegramSettings = new ObservableCollection<ApplicationTelegram>();
    }
}
