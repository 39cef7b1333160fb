/*
 * Loads application types with their formula type ids, builds per-place display settings for them,
 * and moves each application's description and active flag between itself and a shared parameter
 * dictionary during edits. SelectAll reads ApplicationType, then walks ApplicationFormulaType rows
 * and appends each formula type id to the matching applications. GetCurrentApplicationSettings
 * calls SelectAll once per place and fills six display slots per application from the current
 * version set's evaluation links. BeginEdit opens an edit on one UsedParameter chosen by
 * ApplicationTypeId, and EndEdit or CancelEdit closes it, so ApplicationTypeId must not change
 * between these calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Localization;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Declares types that can appear inside serialized instances so data contract serialization
    /// can resolve them.
    /// </summary>
    [KnownType(typeof(ModelApplicationDisplay))]
    [KnownType(typeof(List<int>))]
    public class ApplicationDetails : DataEntityBase
    {
        public Places Place;
        /// <summary>
        /// Created up front so GetCurrentApplicationSettings can assign DisplayValues without a
        /// null check.
        /// </summary>
        private ModelApplicationDisplay _modelAppDisplay = new ModelApplicationDisplay();

        /// <summary>
        /// Also created up front so its ScoreboardEvaluationLinks can be set directly.
        /// </summary>
        public ModelApplicationRemoteDisplay ModelAppRemoteDisplay { get; set; } =
            new ModelApplicationRemoteDisplay();

        private int _applicationTypeId;
        public int ApplicationTypeId
        {
            get { return _applicationTypeId; }
            set
            {
                // Notifies only on a real change, so assigning the same value raises no event.
                if (_applicationTypeId != value)
                {
                    _applicationTypeId = value;
                    OnPropertyChanged("ApplicationTypeId");
                }
            }
        }

        /// <summary>
        /// Stays null for an application that no ApplicationFormulaType row refers to; the setter
        /// raises no change notification.
        /// </summary>
        private List<int> _applicationFormulaTypeIdList;
        public List<int> ApplicationFormulaTypeIdList
        {
            get { return _applicationFormulaTypeIdList; }
            set { _applicationFormulaTypeIdList = value; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                    // LocalizedDescription is derived from Description, so both are notified.
                    OnPropertyChanged("LocalizedDescription");
                }
            }
        }

        public string LocalizedDescription
        {
            // Translated on every read; nothing is cached.
            get { return LocalizationManager.GetTranslatedText(Description); }
        }

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Two queries: the first creates one object per application type, the second attaches
        /// formula type ids to those objects in memory.
        /// </summary>
        public static List<ApplicationDetails> SelectAll()
        {
            var appList = new List<ApplicationDetails>();

            var selectSql = new StringBuilder();
            selectSql.Append("SELECT        ApplicationTypeId ");
            selectSql.Append("FROM            ApplicationType AS a ");
            // Rows with ApplicationTypeId 2 are left out, so formula rows for that type find no
            // match below.
            selectSql.Append("WHERE        (ApplicationTypeId <> 2)");
            using (var dm = new DataManager())
            {
                // Only ApplicationTypeId is selected, so Description and IsActive keep their
                // defaults until BeginEdit fills them.
                appList = dm.ExecuteSelect<ApplicationDetails>(selectSql.ToString());
            }

            selectSql = new StringBuilder();
            selectSql.Append("SELECT        * from ApplicationFormulaType ");

            using (var dm1 = new DataManager())
            {
                var applicationFormulaTypeTable = dm1.ExecuteSelect(selectSql.ToString());
                foreach (DataRow dr in applicationFormulaTypeTable.Rows)
                {
                    // Direct casts throw if either column holds DBNull or a non-int value.
                    var applicationFormulaTypeId = (int)dr["ApplicationFormulaTypeId"];
                    var applicationTypeId = (int)dr["ApplicationTypeId"];

                    // Every loaded application with this type id receives the id; ToList copies
                    // the matches so ForEach can run over them.
                    appList.Where(l => l.ApplicationTypeId == applicationTypeId).ToList().ForEach(
                        l =>
                        {
                            // The list is made lazily. Example: rows (5,1), (6,1), (5,1) as
                            // (formula, application) give application 1 the list [5, 6], because
                            // the duplicate 5 is skipped.
                            if (l.ApplicationFormulaTypeIdList == null)
                            {
                                l.ApplicationFormulaTypeIdList = new List<int>();
                            }

                            if (!l.ApplicationFormulaTypeIdList.Contains(applicationFormulaTypeId))
                            {
                                l.ApplicationFormulaTypeIdList.Add(applicationFormulaTypeId);
                            }
                        });
                }
            }
            return appList;
        }

        public ModelApplicationDisplay ModelAppDisplay
        {
            get { return _modelAppDisplay; }
            set
            {
                _modelAppDisplay = value;
                OnPropertyChanged("ModelAppDisplay");
            }
        }

        /// <summary>
        /// Reads Description and IsActive from the parameter keys chosen for this application type
        /// and opens an edit on the flag parameter only; any type not listed just calls the base
        /// BeginEdit.
        /// </summary>
        public void BeginEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            switch ((AppType)ApplicationTypeId)
            {
                case AppType.TempCelox:
                    Description = paramDictionary[35].ParamAlphanumericValue;
                    // Value throws if the flag parameter holds no value.
                    IsActive = paramDictionary[225].ParamBitValue.Value;
                    paramDictionary[225].BeginEdit();
                    break;
                case AppType.Slac:
                    Description = paramDictionary[102].ParamAlphanumericValue;
                    IsActive = paramDictionary[86].ParamBitValue.Value;
                    paramDictionary[86].BeginEdit();
                    break;
                case AppType.DDL:
                    Description = paramDictionary[123].ParamAlphanumericValue;
                    IsActive = paramDictionary[113].ParamBitValue.Value;
                    paramDictionary[113].BeginEdit();
                    break;
                case AppType.TapTip:
                    Description = paramDictionary[168].ParamAlphanumericValue;
                    IsActive = paramDictionary[140].ParamBitValue.Value;
                    paramDictionary[140].BeginEdit();
                    break;
                case AppType.Carbon:
                    Description = paramDictionary[207].ParamAlphanumericValue;
                    IsActive = paramDictionary[190].ParamBitValue.Value;
                    paramDictionary[190].BeginEdit();
                    break;
            }
            base.BeginEdit();
        }

        /// <summary>
        /// Writes only IsActive back; Description is not copied into the dictionary.
        /// </summary>
        public void EndEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            switch ((AppType)ApplicationTypeId)
            {
                case AppType.TempCelox:
                    paramDictionary[225].ParamBitValue = IsActive;
                    paramDictionary[225].EndEdit();
                    break;
                case AppType.Slac:
                    paramDictionary[86].ParamBitValue = IsActive;
                    paramDictionary[86].EndEdit();
                    break;
                case AppType.DDL:
                    paramDictionary[113].ParamBitValue = IsActive;
                    paramDictionary[113].EndEdit();
                    break;
                case AppType.TapTip:
                    paramDictionary[140].ParamBitValue = IsActive;
                    paramDictionary[140].EndEdit();
                    break;
                case AppType.Carbon:
                    paramDictionary[190].ParamBitValue = IsActive;
                    paramDictionary[190].EndEdit();
                    break;
            }
            base.EndEdit();
        }

        /// <summary>
        /// Only the flag parameter chosen by ApplicationTypeId is told to cancel; Description has
        /// no parameter edit to undo here.
        /// </summary>
        public void CancelEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            switch ((AppType)ApplicationTypeId)
            {
                case AppType.TempCelox:
                    paramDictionary[225].CancelEdit();
                    break;
                case AppType.Slac:
                    paramDictionary[86].CancelEdit();
                    break;
                case AppType.DDL:
                    paramDictionary[113].CancelEdit();
                    break;
                case AppType.TapTip:
                    paramDictionary[140].CancelEdit();
                    break;
                case AppType.Carbon:
                    paramDictionary[190].CancelEdit();
                    break;
            }
            base.CancelEdit();
        }

        /// <summary>
        /// Builds, for each place, the application list with its scoreboard links and six display
        /// slots filled from the current version set.
        /// </summary>
        public static SerializableDictionary<Places, List<ApplicationDetails>> GetCurrentApplicationSettings(List<Formula> formulas)
        {
            // SelectAll runs once per place, so the two places hold separate objects and display
            // settings written for one never show up in the other.
            var result =
                new SerializableDictionary<Places, List<ApplicationDetails>>
                {
                    {Places.Place1, SelectAll()},
                    {Places.Place2, SelectAll()}
                };

            // Links from both places are read for this one version set.
            var versionSetId = SettingsVersion.GetCurrentVersionSet().VersionSetId;

            var evaluationLinkDictionary =
                new SerializableDictionary<Places, List<EvaluationLink>>
                {
                    {Places.Place1, EvaluationLink.GetEvaluationLinks(versionSetId, Places.Place1)},
                    {Places.Place2, EvaluationLink.GetEvaluationLinks(versionSetId, Places.Place2)}
                };
            // Loaded once and searched for every link below.
            var evaluationTypeList = EvaluationTypeEntity.SelectAll();

            foreach (var appTypeList in result)
            {
                foreach (var app in appTypeList.Value)
                {
                    // Scoreboard
                    app.ModelAppRemoteDisplay.ScoreboardEvaluationLinks =
                        new ObservableCollection<ScoreboardEvaluationLink>(
                            ScoreboardEvaluationLink.GetActiveEvaluationLinks(appTypeList.Key));

                    // Display variables
                    app.ModelAppDisplay.DisplayValues = new List<DisplayVariableType>();
                    // Six placeholder slots; a slot that no link targets keeps its default
                    // DisplayVariableType.
                    for (var i = 0; i < 6; i++)
                    {
                        app.ModelAppDisplay.DisplayValues.Add(new DisplayVariableType());
                    }

                    // Each place's links hold every application's links, so those for other
                    // application types are skipped.
                    foreach (var evaluationLink in evaluationLinkDictionary[appTypeList.Key])
                    {
                        if (evaluationLink.ApplicationTypeId != app.ApplicationTypeId)
                        {
                            continue;
                        }

                        var Entity = evaluationTypeList.SingleOrDefault(x => x.EvaluationTypeId == evaluationLink.EvaluationTypeId);
                        var residueDisplay = Entity.Description;

                        // For a non-Evaluated family, the display text becomes the first formula
                        // with the same evaluation type id; with no such formula it stays the
                        // entity description.
                        if (Entity.Family != EvaluationFamily.Evaluated)
                        {
                            var correspondingFormula = formulas.Where(f => f.EvaluationType != null && f.EvaluationType.EvaluationTypeId == Entity.EvaluationTypeId).FirstOrDefault();
                            if (correspondingFormula != null)
                            {
                                residueDisplay = correspondingFormula.DisplayName;
                            }
                        }

                        // The last argument is true exactly when the family is not Evaluated.
                        var displayType = new DisplayVariableType(residueDisplay, Entity.Name, evaluationLink.EvaluationTypeId, !(Entity.Family == EvaluationFamily.Evaluated));

                        // Finds the first link with the same application and evaluation type; its
                        // DisplaySequenceId picks the slot.
                        var displayLink = evaluationLinkDictionary[appTypeList.Key].Find(l => l.ApplicationTypeId == app.ApplicationTypeId && l.EvaluationTypeId == evaluationLink.EvaluationTypeId);
                        if (displayLink != null)
                        {
                            // Only sequence ids 0 to 5 fit the six slots. Example: sequence 2
                            // replaces slot 2 and sequence 6 is ignored; a later link with the
                            // same sequence overwrites an earlier one.
                            if ((evaluationLink.DisplaySequenceId >= 0) && (evaluationLink.DisplaySequenceId < app.ModelAppDisplay.DisplayValues.Count()))
                            {
                                app.ModelAppDisplay.DisplayValues[displayLink.DisplaySequenceId] = displayType;
                            }
                        }
                    }
                }
            }
            // The dictionary holds exactly the keys Place1 and Place2.
            return result;
        }
    }
}
