using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// One parameter value of a parameter set (table InstrumentParamUsedValue) with its default of
    /// the current temperature mode, its limits and its name. ParamValueType says which of the
    /// typed values holds it ('B' bit, 'I' integer, 'D' decimal, 'A'/'C' text, other letters
    /// integer codes).
    /// </summary>
    public class UsedParameter : DataEntityBase
    {
        /// <summary>
        /// Only the four current values raise change notifications, because only they are edited.
        /// Defaults, limits and names are read-only here.
        /// </summary>
        private bool? _paramBitValue;
        private int? _paramIntegerValue;
        private double? _paramDecimalValue;
        private string _paramAlphanumericValue;

        public int ParamSetId { get; set; }

        public int ParamNameId { get; set; }

        public string ParamValueType { get; set; }

        public bool? ParamBitValue
        {
            get { return _paramBitValue; }
            set
            {
                _paramBitValue = value;
                OnPropertyChanged("ParamBitValue");
            }
        }

        public int? ParamIntegerValue
        {
            get { return _paramIntegerValue; }
            set
            {
                _paramIntegerValue = value;
                OnPropertyChanged("ParamIntegerValue");
            }
        }

        public double? ParamDecimalValue
        {
            get { return _paramDecimalValue; }
            set
            {
                _paramDecimalValue = value;
                OnPropertyChanged("ParamDecimalValue");
            }
        }

        public string ParamAlphanumericValue
        {
            get { return _paramAlphanumericValue; }
            set
            {
                _paramAlphanumericValue = value;
                OnPropertyChanged("ParamAlphanumericValue");
            }
        }

        public bool? DefaultParamBitValue { get; set; }

        public int? DefaultParamIntegerValue { get; set; }

        public double? DefaultParamDecimalValue { get; set; }

        public string DefaultParamAlphanumericValue { get; set; }

        public double MinimumValue { get; set; }

        public double MaximumValue { get; set; }

        public string TranslatedParamName { get; set; }

        public string ApplicationTypeDesc { get; set; }

        public bool IsObsolete { get; set; }

        /// <summary>
        /// Takes the current values as the unchanged state.
        /// </summary>
        public void CommitChanges()
        {
            DeleteBackUp();
            HasChanges = false;
        }

        /// <summary>
        /// The parameters of the place's set in the given settings version, or in the active one when
        /// no version is given, keyed by ParamNameId.
        /// </summary>
        public static SerializableDictionary<int, UsedParameter> GetCurrentParameterValues(Places place, LanguageEnum language, int versionSetId = -1)
        {
            // Any place other than Place2 reads Place1UsedSet.
            string setColumn = place == Places.Place2 ? "Place2UsedSet" : "Place1UsedSet";
            // -1 means the active version. In that case @versionSetId is still bound, as -1, but
            // not referenced.
            string version = versionSetId == -1
                ? "(SELECT CurrentParamVersionId FROM Config WHERE IsCurrentlyActive = 1)"
                : "@versionSetId";
            // The current values come from the used-value columns named ParamValueDefault*,
            // aliased to the Param*Value properties. Defaults always follow the active Config's
            // temperature mode, even when an older version is read. The name-set join is inner, so
            // a value without a name row is left out. A missing default, translation or
            // application type leaves only that property null.
            string query =
                "SELECT v.ParamSetId, v.ParamNameId, n.ParamValueType, " +
                "v.ParamValueDefaultBit ParamBitValue, v.ParamValueDefaultInt ParamIntegerValue, " +
                "v.ParamValueDefaultDecimal ParamDecimalValue, v.ParamValueDefaultAlphanumeric ParamAlphanumericValue, " +
                "d.ParamValueDefaultBit DefaultParamBitValue, d.ParamValueDefaultInt DefaultParamIntegerValue, " +
                "d.ParamValueDefaultDecimal DefaultParamDecimalValue, d.ParamValueDefaultAlphanumeric DefaultParamAlphanumericValue, " +
                "n.MinimumValue, n.MaximumValue, n.IsObsolete, t.Description TranslatedParamName, a.Description ApplicationTypeDesc " +
                "FROM InstrumentParamUsedValue v " +
                "JOIN InstrumentParamNameSet n ON n.ParamNameId = v.ParamNameId " +
                "LEFT OUTER JOIN InstrumentParamDefault d ON d.ParamNameId = v.ParamNameId " +
                "AND d.TemperatureModeId = (SELECT TemperatureModeId FROM Config WHERE IsCurrentlyActive = 1) " +
                "LEFT OUTER JOIN InstrumentParamNameDescription t ON t.ParamNameId = v.ParamNameId AND t.LanguageId = @languageId " +
                "LEFT OUTER JOIN ApplicationType a ON a.ApplicationTypeId = n.ApplicationTypeId " +
                "WHERE v.ParamSetId = (SELECT " + setColumn + " FROM InstrumentParamNamedSetVerion WHERE VersionSetId = " + version + ")";

            SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object>
            {
                { "@languageId", (int)language },
                { "@versionSetId", versionSetId }
            };

            using (DataManager dm = new DataManager())
            {
                SerializableDictionary<int, UsedParameter> result = dm.ExecuteSelect<int, UsedParameter>(query, p => p.ParamNameId, parameters);
                foreach (UsedParameter parameter in result.Values)
                {
                    // Cleared after mapping so values just read count as unchanged.
                    parameter.HasChanges = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Writes all four typed columns, so a null typed value is stored as NULL. Defaults, limits
        /// and names are never written. The row is matched by ParamSetId and ParamNameId; with no
        /// such row, the update changes nothing.
        /// </summary>
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            executer.ExecuteSave(
                "UPDATE InstrumentParamUsedValue SET ParamValueDefaultBit = @bit, ParamValueDefaultInt = @int, " +
                "ParamValueDefaultDecimal = @decimal, ParamValueDefaultAlphanumeric = @text " +
                "WHERE ParamSetId = @setId AND ParamNameId = @nameId",
                new SerializableDictionary<string, object>
                {
                    { "@bit", ParamBitValue },
                    { "@int", ParamIntegerValue },
                    { "@decimal", ParamDecimalValue },
                    { "@text", ParamAlphanumericValue },
                    { "@setId", ParamSetId },
                    { "@nameId", ParamNameId }
                });
        }
    }
}
