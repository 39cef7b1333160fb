/*
 * Holds an editable copy of the bath level detection and EMF parameters for two places, Place1 and
 * Place2, for a data grid to bind to. BeginEdit copies current values, limits and defaults out of
 * the per-place parameter dictionaries into the properties, then opens an edit on each parameter.
 * EndEdit writes the properties back into the same dictionaries and closes those edits, while
 * CancelEdit only cancels the parameter edits. Limits are read from the Place1 dictionary and
 * shared by both places. Setters call OnPropertyChanged so bound views can refresh, and the range
 * and relation attributes name the properties they compare against by string.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
    using Cynerix.MultilabGlobal.Service.General.Place;
    using Cynerix.MultilabGlobal.Service.General;

    using System.Data.Common;

    /// <summary> Bathlevel data element (copy of all parameters).
    /// Used for the datagrid </summary>
    public class BathlevelConfiguration : DataEntityBase, System.ComponentModel.INotifyPropertyChanged
    {
        #region Parameter: Visualize lance position

        /// <summary>
        /// Backing field for the Place1 lance position flag; BeginEdit fills it from the
        /// ParamBitValue of the VisualizeLancePosition parameter, and EndEdit writes it back to
        /// that same bit slot.
        /// </summary>
        private bool _visualizeLancePositionPlace1;
        /// <summary> Visualize lance position </summary>
        public bool VisualizeLancePositionPlace1
        {
            get { return this._visualizeLancePositionPlace1; }
            set
            {
                this._visualizeLancePositionPlace1 = value;
                // Unlike the temperature setters further down, this one raises the notification on
                // every assignment without comparing against the old value, and it names the
                // property through an expression rather than a string literal, so a rename of the
                // property is carried into the notification.
                this.OnPropertyChanged(() => this.VisualizeLancePositionPlace1);
            }
        }

        /// <summary>
        /// Place2 lance flag, loaded from the same VisualizeLancePosition parameter number, but
        /// looked up in the Place2 dictionary.
        /// </summary>
        private bool _visualizeLancePositionPlace2;
        /// <summary> Visualize lance position </summary>
        public bool VisualizeLancePositionPlace2
        {
            get { return this._visualizeLancePositionPlace2; }
            set
            {
                this._visualizeLancePositionPlace2 = value;
                this.OnPropertyChanged(() => this.VisualizeLancePositionPlace2);
            }
        }

        #endregion Parameter: Visualize lance position

        #region Parameter: Temperature rise to detect bath levelPlace1

        /// <summary> This value regulates the temperature rise to be detected </summary>
        public double TempRiseDetectionPlaceMax { get; set; }
        /// <summary> This value regulates the temperature rise to be detected </summary>
        public double TempRiseDetectionPlaceMin { get; set; }
        /// <summary> This value regulates the temperature rise to be detected </summary>
        public double TempRiseDetectionPlaceDefault { get; set; }

        /// <summary>
        /// Place1 temperature rise, loaded from the decimal slot of the
        /// TemperatureRiseToDetectBathLevelPlace1 parameter. Its IsInRange bounds are the shared
        /// TempRiseDetectionPlaceMin and TempRiseDetectionPlaceMax, which BeginEdit reads from the
        /// Place1 dictionary alone, so TempRiseDetectionPlace2 is checked against these same
        /// limits.
        /// </summary>
        private double _tempRiseDetectionPlace1;
        /// <summary> This value regulates the temperature rise to be detected </summary>
        [IsInRange("TempRiseDetectionPlaceMin", "TempRiseDetectionPlaceMax")]
        public double TempRiseDetectionPlace1
        {
            get { return _tempRiseDetectionPlace1; }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises
                // nothing. The comparison is exact double equality: setting 10.0 when the field
                // already holds 10.0 stays silent, while 10.0000001 notifies.
                if (_tempRiseDetectionPlace1 != value)
                {
                    this._tempRiseDetectionPlace1 = value;
                    // The literal must match the property name exactly for bound views to pick up
                    // the change, so a rename of the property has to update this string by hand.
                    this.OnPropertyChanged("TempRiseDetectionPlace1");
                }
            }
        }
        #endregion Parameter: Temperature rise to detect bath level

        #region Parameter: Maximum temperature drop to detect bath level

        /// <summary> This value regulates the maximum temperature that may drop </summary>
        public double MaxTempDropMax { get; set; }
        /// <summary> This value regulates the maximum temperature that may drop </summary>
        public double MaxTempDropMin { get; set; }
        /// <summary> This value regulates the maximum temperature that may drop </summary>
        public double MaxTempDropDefault { get; set; }

        /// <summary>
        /// Place1 maximum temperature drop. Besides its range check, the IsValidRelation attribute
        /// ties it to DetectionEndTempPlace1 with SmallerThen, and DetectionEndTempPlace1 carries
        /// the matching LargerThen pointing back here, so the pairing is declared from both sides
        /// and an edit to either property involves the other.
        /// </summary>
        private double _maxTempDropPlace1;
        /// <summary> This value regulates the maximum temperature that may drop </summary>
        [IsInRange("MaxTempDropMin", "MaxTempDropMax")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "DetectionEndTempPlace1", "Detectiontemperaturethreshold")]
        public double MaxTempDropPlace1
        {
            get { return this._maxTempDropPlace1; }
            set
            {
                if (_maxTempDropPlace1 != value)
                {
                    this._maxTempDropPlace1 = value;
                    this.OnPropertyChanged("MaxTempDropPlace1");
                }
            }
        }

        #endregion Parameter: Maximum temperature drop to detect bath level

        #region Parameter: Start temperature to detect bath level

        /// <summary> This value regulates the start temperature for the bath level detection </summary>
        public double DetectionStartTempMax { get; set; }
        /// <summary> This value regulates the start temperature for the bath level detection </summary>
        public double DetectionStartTempMin { get; set; }
        /// <summary> This value regulates the start temperature for the bath level detection </summary>
        public double DetectionStartTempDefault { get; set; }

        /// <summary>
        /// Place1 start temperature, loaded from the StartTemperatureToDetectBathLevel parameter;
        /// the same parameter number is looked up in the Place2 dictionary to fill
        /// DetectionStartTempPlace2.
        /// </summary>
        private double _detectionStartTempPlace1;
        /// <summary> This value regulates the start temperature for the bath level detection </summary>
        [IsInRange("DetectionStartTempMin", "DetectionStartTempMax")]
        public double DetectionStartTempPlace1
        {
            get { return _detectionStartTempPlace1; }
            set
            {
                if (_detectionStartTempPlace1 != value)
                {
                    this._detectionStartTempPlace1 = value;
                    this.OnPropertyChanged("DetectionStartTempPlace1");
                }
            }
        }
        #endregion Parameter: Start temperature to detect bath level

        #region Parameter: Detection temperature threshold in degrees

        /// <summary> This value regulates the detection temperature in degrees threshold </summary>
        public double DetectionTempThresholdMax { get; set; }
        /// <summary> This value regulates the detection temperature in degrees threshold </summary>
        public double DetectionTempThresholdMin { get; set; }
        /// <summary> This value regulates the detection temperature in degrees threshold </summary>
        public double DetectionTempThresholdDefault { get; set; }

        /// <summary>
        /// Held as a double although the stored default is an integer; BeginEdit loads the stored
        /// value from the integer slot, where EndEdit writes it.
        /// </summary>
        private double _detectionTempThresholdPlace1;
        /// <summary> This value regulates the detection temperature in degrees threshold </summary>
        [IsInRange("DetectionTempThresholdMin", "DetectionTempThresholdMax")]
        public double DetectionTempThresholdPlace1
        {
            // Whole numbers survive the round trip unchanged, but a fractional value typed into
            // this double property is rounded by Convert.ToInt32 when EndEdit stores it in the
            // integer slot, with ties going to the even neighbour: 7.5 becomes 8, 6.5 becomes 6
            // and 6.6 becomes 7.
            get { return this._detectionTempThresholdPlace1; }
            set
            {
                if (_detectionTempThresholdPlace1 != value)
                {
                    this._detectionTempThresholdPlace1 = value;
                    this.OnPropertyChanged("DetectionTempThresholdPlace1");
                }
            }
        }
        #endregion Parameter: Detection temperature threshold in degrees

        #region Parameter: End temperature to detect bath level

        /// <summary> This value regulates the end temperature for the bath level detection </summary>
        public double DetectionEndTempMax { get; set; }
        /// <summary> This value regulates the end temperature for the bath level detection </summary>
        public double DetectionEndTempMin { get; set; }
        /// <summary> This value regulates the end temperature for the bath level detection </summary>
        public double DetectionEndTempDefault { get; set; }

        /// <summary>
        /// Place1 end temperature. Its relation attributes put it above MaxTempDropPlace1 and below
        /// both the oxygen and the carbon start temperatures of Place1. For example, with an oxygen
        /// start of 1400 and a carbon start of 1450, an end temperature of 1420 meets the carbon
        /// relation but not the oxygen one. Those two start temperatures are filled by BeginEdit
        /// and are never written back by EndEdit.
        /// </summary>
        private double _detectionEndTempPlace1;
        /// <summary> This value regulates the end temperature for the bath level detection </summary>
        [IsInRange("DetectionEndTempMin", "DetectionEndTempMax")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MaxTempDropPlace1", "Detectionstarttemperature")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "TempOxygenStartTempPlace1", "BathLevelLowerThenStart")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "TempCarbonStartTempPlace1", "BathLevelLowerThenStart")]
        public double DetectionEndTempPlace1
        {
            get { return _detectionEndTempPlace1; }
            set
            {
                if (_detectionEndTempPlace1 != value)
                {
                    this._detectionEndTempPlace1 = value;
                    this.OnPropertyChanged("DetectionEndTempPlace1");
                }
            }
        }
        #endregion Parameter: End Temperature to detect bath level

        #region Parameter: Temperature rise to detect bath level

        /// <summary>
        /// Place2 counterpart of TempRiseDetectionPlace1. It reads the same
        /// TemperatureRiseToDetectBathLevelPlace1 parameter number, but from the Place2 dictionary,
        /// because both place dictionaries are keyed by the same numbers.
        /// </summary>
        private double _tempRiseDetectionPlace2;
        /// <summary> This value regulates the temperature rise to be detected </summary>
        [IsInRange("TempRiseDetectionPlaceMin", "TempRiseDetectionPlaceMax")]
        public double TempRiseDetectionPlace2
        {
            get { return _tempRiseDetectionPlace2; }
            set
            {
                if (_tempRiseDetectionPlace2 != value)
                {
                    this._tempRiseDetectionPlace2 = value;
                    this.OnPropertyChanged("TempRiseDetectionPlace2");
                }
            }
        }
        #endregion Parameter: Temperature rise to detect bath level

        #region Parameter: Maximum temperature drop to detect bath level

        /// <summary>
        /// Place2 drop; its relation attribute points at DetectionEndTempPlace2, so each place's
        /// drop is compared only with the end temperature of that same place.
        /// </summary>
        private double _maxTempDropPlace2;
        /// <summary> This value regulates the maximum temperature that may drop </summary>
        [IsInRange("MaxTempDropMin", "MaxTempDropMax")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "DetectionEndTempPlace2", "Detectiontemperaturethreshold")]
        public double MaxTempDropPlace2
        {
            get { return _maxTempDropPlace2; }
            set
            {
                if (_maxTempDropPlace2 != value)
                {
                    this._maxTempDropPlace2 = value;
                    this.OnPropertyChanged("MaxTempDropPlace2");
                }
            }
        }

        #endregion Parameter: Maximum temperature drop to detect bath level

        #region Parameter: Start temperature to detect bath level

        /// <summary>
        /// Place2 start temperature, bounded by the same shared start limits as Place1.
        /// </summary>
        private double _detectionStartTempPlace2;
        /// <summary> This value regulates the start temperature for the bath level detection </summary>
        [IsInRange("DetectionStartTempMin", "DetectionStartTempMax")]
        public double DetectionStartTempPlace2
        {
            get { return this._detectionStartTempPlace2; }
            set
            {
                if (_detectionStartTempPlace2 != value)
                {
                    this._detectionStartTempPlace2 = value;
                    this.OnPropertyChanged("DetectionStartTempPlace2");
                }
            }
        }
        #endregion Parameter: Start temperature to detect bath level

        #region Parameter: Detection temperature threshold in degrees

        /// <summary>
        /// Place2 threshold; like Place1 it is a double that BeginEdit fills from the integer slot.
        /// </summary>
        private double _detectionTempThresholdPlace2;
        /// <summary> This value regulates the detection temperature in degrees threshold </summary>
        [IsInRange("DetectionTempThresholdMin", "DetectionTempThresholdMax")]
        public double DetectionTempThresholdPlace2
        {
            get { return _detectionTempThresholdPlace2; }
            set
            {
                if (_detectionTempThresholdPlace2 != value)
                {
                    this._detectionTempThresholdPlace2 = value;
                    this.OnPropertyChanged("DetectionTempThresholdPlace2");
                }
            }
        }
        #endregion Parameter: Detection temperature threshold in degrees

        #region Parameter: End temperature to detect bath level

        /// <summary>
        /// Place2 end temperature; the relations mirror Place1 but compare against
        /// MaxTempDropPlace2 and the Place2 oxygen and carbon start temperatures.
        /// </summary>
        private double _detectionEndTempPlace2;
        /// <summary> This value regulates the end temperature for the bath level detection </summary>
        [IsInRange("DetectionEndTempMin", "DetectionEndTempMax")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MaxTempDropPlace2", "Detectionstarttemperature")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "TempOxygenStartTempPlace2", "BathLevelLowerThenStart")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "TempCarbonStartTempPlace2", "BathLevelLowerThenStart")]
        public double DetectionEndTempPlace2
        {
            get { return _detectionEndTempPlace2; }
            set
            {
                if (_detectionEndTempPlace2 != value)
                {
                    this._detectionEndTempPlace2 = value;
                    this.OnPropertyChanged("DetectionEndTempPlace2");
                }
            }
        }
        #endregion Parameter: End Temperature to detect bath level

        #region Relation validation

        /// <summary> Contains the temperature to turn on the oxygen </summary>
        public double TempOxygenStartTempPlace1 { get; set; }

        /// <summary> Contains the temperatures to turn on the carbon </summary>
        public double TempCarbonStartTempPlace1 { get; set; }

        /// <summary> Contains the temperature to turn on the oxygen </summary>
        public double TempOxygenStartTempPlace2 { get; set; }

        /// <summary> Contains the temperatures to turn on the carbon </summary>
        public double TempCarbonStartTempPlace2 { get; set; }
        #endregion Relation validation

        #region Parameter: EMF search time

        /// <summary>
        /// Place1 EMF search time, held in the decimal slot of the BathlevelEMFSearchTime
        /// parameter; Place2 uses the same number in its own dictionary and shares these Min and
        /// Max bounds.
        /// </summary>
        private double _bathLevelEmfPlace1SearchTime;
        /// <summary> Used to define the EMF search time </summary>
        [IsInRange("BathLevelEmf_SearchTime_Min", "BathLevelEmf_SearchTime_Max")]
        public double BathLevelEmf_Place1_SearchTime
        {
            get { return _bathLevelEmfPlace1SearchTime; }
            set
            {
                // No equality check here, so re-entering the same search time still raises a
                // notification. The same holds for every EMF and evaluation method setter below,
                // unlike the temperature setters above.
                _bathLevelEmfPlace1SearchTime = value;
                this.OnPropertyChanged("BathLevelEmf_Place1_SearchTime");
            }
        }
        private double _bathLevelEmfPlace2SearchTime;
        /// <summary> Used to define the EMF search time </summary>
        [IsInRange("BathLevelEmf_SearchTime_Min", "BathLevelEmf_SearchTime_Max")]
        public double BathLevelEmf_Place2_SearchTime
        {
            get { return _bathLevelEmfPlace2SearchTime; }
            set
            {
                _bathLevelEmfPlace2SearchTime = value;
                this.OnPropertyChanged("BathLevelEmf_Place2_SearchTime");
            }
        }

        /// <summary> BathLevelEmf_SearchTime_Min Value </summary>
        public double BathLevelEmf_SearchTime_Min { get; set; }
        /// <summary> BathLevelEmf_SearchTime_Max Value </summary>
        public double BathLevelEmf_SearchTime_Max { get; set; }
        /// <summary> BathLevelEmf_SearchTime_Default Value </summary>
        public double BathLevelEmf_SearchTime_Default { get; set; }
        #endregion Parameter: EMF search time

        #region Parameter: Temperature threshold for detection of bath level

        /// <summary>
        /// Declared int because it maps to the integer slot of BathlevelEMFTempThreshold, both when
        /// BeginEdit reads it and when EndEdit writes it, whereas the Min, Max and Default
        /// properties it is checked against are declared double.
        /// </summary>
        private int _bathLevelEmfPlace1TempThreshold;
        /// <summary> Defines the temperature threshold for the detection of bath level. </summary>
        [IsInRange("BathLevelEmf_TempThreshold_Min", "BathLevelEmf_TempThreshold_Max")]
        public int BathLevelEmf_Place1_TempThreshold
        {
            get { return _bathLevelEmfPlace1TempThreshold; }
            set
            {
                _bathLevelEmfPlace1TempThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place1_TempThreshold");
            }
        }

        private int _bathLevelEmfPlace2TempThreshold;
        /// <summary> Defines the temperature threshold for the detection of bath level. </summary>
        [IsInRange("BathLevelEmf_TempThreshold_Min", "BathLevelEmf_TempThreshold_Max")]
        public int BathLevelEmf_Place2_TempThreshold
        {
            get { return _bathLevelEmfPlace2TempThreshold; }
            set
            {
                _bathLevelEmfPlace2TempThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place2_TempThreshold");
            }
        }

        /// <summary> BathLevelEmf_TempThreshold_Min Value </summary>
        public double BathLevelEmf_TempThreshold_Min { get; set; }
        /// <summary> BathLevelEmf_TempThreshold_Max Value </summary>
        public double BathLevelEmf_TempThreshold_Max { get; set; }
        /// <summary> BathLevelEmf_TempThreshold_Default Value </summary>
        public double BathLevelEmf_TempThreshold_Default { get; set; }
        #endregion Parameter: Temperature threshold for detection of bath level

        #region Parameter: Evaluation of bath level value

        /// <summary>
        /// Place1 EMF threshold, an int taken from and returned to the integer slot of
        /// BathlevelEMFThreshold. Because the types match, EndEdit stores it unchanged, so no
        /// rounding applies as it does for the detection temperature threshold.
        /// </summary>
        private int _bathLevelEmfPlace1EmfThreshold;
        /// <summary> Defines the EMF threshold for the evaluation of bath level. </summary>
        [IsInRange("BathLevelEmf_EmfThreshold_Min", "BathLevelEmf_EmfThreshold_Max")]
        public int BathLevelEmf_Place1_EmfThreshold
        {
            get { return _bathLevelEmfPlace1EmfThreshold; }
            set
            {
                _bathLevelEmfPlace1EmfThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place1_EmfThreshold");
            }
        }

        private int _bathLevelEmfPlace2EmfThreshold;
        /// <summary> Defines the EMF threshold for the evaluation of bath level. </summary>
        [IsInRange("BathLevelEmf_EmfThreshold_Min", "BathLevelEmf_EmfThreshold_Max")]
        public int BathLevelEmf_Place2_EmfThreshold
        {
            get { return _bathLevelEmfPlace2EmfThreshold; }
            set
            {
                _bathLevelEmfPlace2EmfThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place2_EmfThreshold");
            }
        }

        /// <summary> BathLevelEmf_EmfThreshold_Min Value </summary>
        public double BathLevelEmf_EmfThreshold_Min { get; set; }
        /// <summary> BathLevelEmf_EmfThreshold_Max Value </summary>
        public double BathLevelEmf_EmfThreshold_Max { get; set; }
        /// <summary> BathLevelEmf_EmfThreshold_Default Value </summary>
        public double BathLevelEmf_EmfThreshold_Default { get; set; }
        #endregion Parameter: Evaluation of bath level value

        #region Parameter: EMF threshold for EMF only mode

        /// <summary>
        /// Place1 EMF-only detection threshold, an int kept in the integer slot of
        /// BathLevelEMFOnlyDetectionThreshold. BeginEdit loads it together with its shared Min, Max
        /// and Default, and EndEdit writes it back for each place.
        /// </summary>
        private int _bathLevelEmf_Place1_EmfOnlyDetectionThreshold;
        public int BathLevelEmf_Place1_EmfOnlyDetectionThreshold
        {
            get { return this._bathLevelEmf_Place1_EmfOnlyDetectionThreshold; }
            set
            {
                this._bathLevelEmf_Place1_EmfOnlyDetectionThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place1_EmfOnlyDetectionThreshold");
            }
        }

        private int _bathLevelEmf_Place2_EmfOnlyDetectionThreshold;
        public int BathLevelEmf_Place2_EmfOnlyDetectionThreshold
        {
            get { return this._bathLevelEmf_Place2_EmfOnlyDetectionThreshold; }
            set
            {
                this._bathLevelEmf_Place2_EmfOnlyDetectionThreshold = value;
                this.OnPropertyChanged("BathLevelEmf_Place2_EmfOnlyDetectionThreshold");
            }
        }

        /// <summary>
        /// Limits for the EMF-only threshold, read from the Place1 dictionary and shared by both
        /// places, like every other limit in this class.
        /// </summary>
        public double BathLevelEmf_EmfOnlyDetectionThreshold_Min { get; set; }
        public double BathLevelEmf_EmfOnlyDetectionThreshold_Max { get; set; }
        public double BathLevelEmf_EmfOnlyDetectionThreshold_Default { get; set; }
        #endregion Parameter: EMF threshold for EMF only mode

        #region evaluation method
        //Scenarios: Quality 1 and Quality 2, Quality 1, Quality 2
        private BathLevelEmfEvaluationMethod _bathLevelEmfPlace1EvaluationMethod;
        /// <summary>
        /// Before BeginEdit runs, the backing field holds Quality1AndQuality2, the enum's first
        /// member and therefore its zero value. BeginEdit derives the value from two bit
        /// parameters, and EndEdit splits it back into them.
        /// </summary>
        public BathLevelEmfEvaluationMethod BathLevelEmf_Place1_EvaluationMethod
        {
            get { return _bathLevelEmfPlace1EvaluationMethod; }
            set
            {
                // Notifies on every set, so choosing the method that is already selected still
                // raises a notification.
                _bathLevelEmfPlace1EvaluationMethod = value;
                this.OnPropertyChanged("BathLevelEmf_Place1_EvaluationMethod");
            }
        }

        /// <summary>
        /// Place2 evaluation method, derived from and written back to the Place2 quality flags
        /// independently of Place1.
        /// </summary>
        private BathLevelEmfEvaluationMethod _bathLevelEmfPlace2EvaluationMethod;
        public BathLevelEmfEvaluationMethod BathLevelEmf_Place2_EvaluationMethod
        {
            get { return _bathLevelEmfPlace2EvaluationMethod; }
            set
            {
                _bathLevelEmfPlace2EvaluationMethod = value;
                this.OnPropertyChanged("BathLevelEmf_Place2_EvaluationMethod");
            }
        }
        #endregion

        #region Interface implementation methods

        /// <summary> This method creates copies of all relevant paramters for edit </summary>
        /// <param name="paramDictionary"></param>
        public void BeginEdit(ref SerializableDictionary<Places, SerializableDictionary<Int32, UsedParameter>> paramDictionary)
        {
            // Both place entries must be present in paramDictionary, and every parameter number
            // read below must exist in each place dictionary with the slot it is read from filled
            // in, because each read goes straight through the indexer and then the value accessor.
            SerializableDictionary<Int32, UsedParameter> bathLevelPlace1 = paramDictionary[Places.Place1];
            // Both place dictionaries are fetched up front and reused for every read and BeginEdit
            // call below.
            SerializableDictionary<Int32, UsedParameter> bathLevelPlace2 = paramDictionary[Places.Place2];

            // The oxygen and carbon start temperatures are copied only so the relation checks on
            // the end temperatures have values to compare against; they get no Min, Max or Default
            // here.
            TempOxygenStartTempPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureToTurnOnTheOxygen)].ParamDecimalValue.Value;
            TempCarbonStartTempPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureToTurnOnTheCarbon)].ParamDecimalValue.Value;

            // Place2 start temperatures use the same parameter numbers as Place1, looked up in the
            // Place2 dictionary.
            TempOxygenStartTempPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureToTurnOnTheOxygen)].ParamDecimalValue.Value;
            TempCarbonStartTempPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureToTurnOnTheCarbon)].ParamDecimalValue.Value;

            //+------------------+
            //|  Place1  |Place2 |
            //|  Values  |Values |
            //+------------------+
            TempRiseDetectionPlaceMin = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].MinimumValue;
            // Limits come from MinimumValue and MaximumValue of the Place1 parameter alone, and
            // the defaults from its default slot; the Place2 properties are validated against
            // these same values.
            TempRiseDetectionPlaceMax = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].MaximumValue;
            TempRiseDetectionPlaceDefault = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].DefaultParamDecimalValue.Value;

            // The drop limits likewise come from Place1 only and bound both MaxTempDropPlace1 and
            // MaxTempDropPlace2.
            MaxTempDropMin = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].MinimumValue;
            MaxTempDropMax = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].MaximumValue;
            MaxTempDropDefault = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].DefaultParamDecimalValue.Value;

            DetectionStartTempMin = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].MinimumValue;
            DetectionStartTempMax = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].MaximumValue;
            DetectionStartTempDefault = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].DefaultParamDecimalValue.Value;

            DetectionTempThresholdMin = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].MinimumValue;
            DetectionTempThresholdMax = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].MaximumValue;
            // This parameter keeps its default in the integer slot, not the decimal one, matching
            // where its value is read and written; the int converts implicitly into the double
            // Default property.
            DetectionTempThresholdDefault = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].DefaultParamIntegerValue.Value;

            // End temperature limits are shared the same way. They bound the value directly, while
            // the oxygen and carbon start temperatures bound it through the relation attributes.
            DetectionEndTempMin = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].MinimumValue;
            DetectionEndTempMax = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].MaximumValue;
            DetectionEndTempDefault = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].DefaultParamDecimalValue.Value;

            //Define the actually used values:
            TempRiseDetectionPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].ParamDecimalValue.Value;
            MaxTempDropPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].ParamDecimalValue.Value;
            DetectionStartTempPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].ParamDecimalValue.Value;
            //Note: this one is different... its default is int, its value is in the integer slot
            DetectionTempThresholdPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].ParamIntegerValue.Value;
            DetectionEndTempPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].ParamDecimalValue.Value;
            // The lance flag is read from the bit slot and needs no limits, being a bool.
            VisualizeLancePositionPlace1 = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].ParamBitValue.Value;

            // Place2 values are read with the same parameter numbers, including the ones whose
            // names end in Place1, because each place dictionary is keyed by the same numbers.
            TempRiseDetectionPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].ParamDecimalValue.Value;
            MaxTempDropPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].ParamDecimalValue.Value;
            DetectionStartTempPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].ParamDecimalValue.Value;
            //Note: this one is different... its default is int, its value is in the integer slot
            DetectionTempThresholdPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].ParamIntegerValue.Value;
            DetectionEndTempPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].ParamDecimalValue.Value;

            VisualizeLancePositionPlace2 = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].ParamBitValue.Value;

            //EMF Search time
            BathLevelEmf_Place1_SearchTime = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].ParamDecimalValue.Value;
            // Search time limits are read right after the Place1 value; the Place2 value is loaded
            // further down and is bounded by these same limits.
            BathLevelEmf_SearchTime_Min = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].MinimumValue;
            BathLevelEmf_SearchTime_Max = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].MaximumValue;
            BathLevelEmf_SearchTime_Default = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].DefaultParamDecimalValue.Value;
            //Temperature threshold
            BathLevelEmf_Place1_TempThreshold = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].ParamIntegerValue.Value;
            // Temperature threshold limits are read into double properties although the value
            // itself is an int.
            BathLevelEmf_TempThreshold_Min = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].MinimumValue;
            BathLevelEmf_TempThreshold_Max = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].MaximumValue;
            // This default and the defaults of the two other integer-based EMF parameters below
            // come from the integer default slot, consistent with their int-typed value
            // properties.
            BathLevelEmf_TempThreshold_Default = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].DefaultParamIntegerValue.Value;
            //EMF threshold
            BathLevelEmf_Place1_EmfThreshold = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].ParamIntegerValue.Value;
            BathLevelEmf_EmfThreshold_Min = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].MinimumValue;
            BathLevelEmf_EmfThreshold_Max = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].MaximumValue;
            BathLevelEmf_EmfThreshold_Default = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].DefaultParamIntegerValue.Value;
            //EMF only threshold
            BathLevelEmf_Place1_EmfOnlyDetectionThreshold = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].ParamIntegerValue.Value;
            // EMF-only limits and default, shared by both places like the other limits.
            BathLevelEmf_EmfOnlyDetectionThreshold_Min = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].MinimumValue;
            BathLevelEmf_EmfOnlyDetectionThreshold_Max = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].MaximumValue;
            BathLevelEmf_EmfOnlyDetectionThreshold_Default = bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].DefaultParamIntegerValue.Value;

            #region Place 2
            //EMF Search time
            BathLevelEmf_Place2_SearchTime = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].ParamDecimalValue.Value;
            //Temperature threshold
            BathLevelEmf_Place2_TempThreshold = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].ParamIntegerValue.Value;
            //EMF threshold
            BathLevelEmf_Place2_EmfThreshold = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].ParamIntegerValue.Value;
            //EMF only threshold
            BathLevelEmf_Place2_EmfOnlyDetectionThreshold = bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].ParamIntegerValue.Value;
            #endregion

            //Scenario
            BathLevelEmf_Place1_EvaluationMethod = CalculateBathLevelEmfEvaluationMethod(bathLevelPlace1);
            //Scenario
            BathLevelEmf_Place2_EvaluationMethod = CalculateBathLevelEmfEvaluationMethod(bathLevelPlace2);

            //Call all the BeginEdits
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].BeginEdit();
            // The properties above only read from the parameters, so opening the parameter edits
            // after them leaves the parameter values untouched until EndEdit writes to them.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].BeginEdit();

            //EMF params
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].BeginEdit();

            // The oxygen and carbon edits are opened under these parameter numbers, and EndEdit
            // and CancelEdit close the same two numbers.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].BeginEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].BeginEdit();

            //Bathlevel Evaluation method
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].BeginEdit();
            // Both quality flags get an edit opened because EndEdit rewrites both of them from the
            // single evaluation method, even when only one of them changes.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].BeginEdit();

            //Place 2
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].BeginEdit();
            // Place2 opens edits on the same set of parameter numbers as Place1, in the same
            // order.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].BeginEdit();

            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].BeginEdit();

            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].BeginEdit();

            //Bathlevel Evaluation method
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].BeginEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].BeginEdit();

            // The entity's own BeginEdit runs last, after every parameter edit is open; EndEdit
            // and CancelEdit likewise finish with the entity's own call.
            this.BeginEdit();
        }

        /// <summary>
        /// Determine the evaluation method based on the state of the 2 relevant parameters
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private BathLevelEmfEvaluationMethod CalculateBathLevelEmfEvaluationMethod(SerializableDictionary<Int32, UsedParameter> parameters)
        {
            // Each flag is read from the bit slot of its parameter, so both must be filled in the
            // given place dictionary.
            bool bathLevelQuality1 = parameters[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].ParamBitValue.Value;
            bool bathLevelQuality2 = parameters[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].ParamBitValue.Value;

            // Mapping of (Quality1, Quality2): (true, true) gives Quality1AndQuality2, (true,
            // false) gives Quality1, (false, true) gives Quality2, and (false, false) also falls
            // back to Quality1AndQuality2. Since EndEdit turns Quality1AndQuality2 into (true,
            // true), a place loaded with both flags off is saved with both on unless another
            // method is chosen before EndEdit.
            if (bathLevelQuality1 && bathLevelQuality2)
                return BathLevelEmfEvaluationMethod.Quality1AndQuality2;
            else if (bathLevelQuality1)
                return BathLevelEmfEvaluationMethod.Quality1;
            else if (bathLevelQuality2)
                return BathLevelEmfEvaluationMethod.Quality2;
            else
                return BathLevelEmfEvaluationMethod.Quality1AndQuality2; //Defaultfallback
        }

        /// <summary>
        /// Writes each property back into the slot it was loaded from, then closes the parameter
        /// edits in both place dictionaries and finally the entity's own edit. Limits, defaults and
        /// the oxygen and carbon start temperatures are not written back.
        /// </summary>
        public void EndEdit(ref SerializableDictionary<Places, SerializableDictionary<Int32, UsedParameter>> paramDictionary)
        {
            // Place1 is accessed through its Dictionary<int, UsedParameter> type and Place2
            // through SerializableDictionary; both are indexed by the same parameter numbers.
            var bathLevelPlace1 = (Dictionary<int, UsedParameter>)paramDictionary[Places.Place1];
            var bathLevelPlace2 = paramDictionary[Places.Place2];

            //Visibility
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].ParamBitValue = VisualizeLancePositionPlace1;
            // Visibility flags go back into the bit slot that BeginEdit read them from.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].ParamBitValue = VisualizeLancePositionPlace2;

            //Place 1
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].ParamDecimalValue = TempRiseDetectionPlace1;
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].ParamDecimalValue = MaxTempDropPlace1;
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].ParamDecimalValue = DetectionStartTempPlace1;
            // The double threshold is stored in the integer slot of the parameter.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].ParamIntegerValue = Convert.ToInt32(DetectionTempThresholdPlace1);
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].ParamDecimalValue = DetectionEndTempPlace1;

            //EMF params
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].ParamDecimalValue = BathLevelEmf_Place1_SearchTime;
            // The int-typed EMF properties are assigned straight to the integer slots, so they
            // need no conversion, unlike the detection threshold above.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].ParamIntegerValue = BathLevelEmf_Place1_TempThreshold;
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].ParamIntegerValue = BathLevelEmf_Place1_EmfThreshold;
            // The EMF-only threshold is written back here, so every EMF value loaded by BeginEdit
            // returns to the slot it came from.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].ParamIntegerValue = BathLevelEmf_Place1_EmfOnlyDetectionThreshold;

            //Place 2
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].ParamDecimalValue = TempRiseDetectionPlace2;
            // Place2 writes mirror Place1, reusing the Place1-named parameter numbers as keys in
            // the Place2 dictionary.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].ParamDecimalValue = MaxTempDropPlace2;
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].ParamDecimalValue = DetectionStartTempPlace2;
            // The double threshold is stored in the integer slot of the Place2 parameter.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].ParamIntegerValue = Convert.ToInt32(DetectionTempThresholdPlace2);
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].ParamDecimalValue = DetectionEndTempPlace2;

            //EMF params
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].ParamDecimalValue = BathLevelEmf_Place2_SearchTime;
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].ParamIntegerValue = BathLevelEmf_Place2_TempThreshold;
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].ParamIntegerValue = BathLevelEmf_Place2_EmfThreshold;
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].ParamIntegerValue = BathLevelEmf_Place2_EmfOnlyDetectionThreshold;
            //Bathlevel Evaluation method
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].ParamBitValue = (BathLevelEmf_Place1_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1 || BathLevelEmf_Place1_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1AndQuality2);
            // Quality1 is set for Quality1 or Quality1AndQuality2, and Quality2 for Quality2 or
            // Quality1AndQuality2. For the three named members this gives Quality1 as (true,
            // false), Quality2 as (false, true) and Quality1AndQuality2 as (true, true), so at
            // least one flag ends up set.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].ParamBitValue = (BathLevelEmf_Place1_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality2 || BathLevelEmf_Place1_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1AndQuality2);

            //Bathlevel Evaluation method
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].ParamBitValue = (BathLevelEmf_Place2_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1 || BathLevelEmf_Place2_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1AndQuality2);
            // Same mapping for Place2, driven by its own evaluation method.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].ParamBitValue = (BathLevelEmf_Place2_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality2 || BathLevelEmf_Place2_EvaluationMethod == BathLevelEmfEvaluationMethod.Quality1AndQuality2);

            // finish the whole edit-session by call the EndEdits
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].EndEdit();
            // All writes for both places happen before any parameter EndEdit is called, so each
            // parameter closes its edit already holding its new value.
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].EndEdit();
            bathLevelPlace1[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].EndEdit();

            // Place2 parameters are closed with the same list and order as Place1.
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].EndEdit();
            bathLevelPlace2[Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].EndEdit();
            // The entity's own EndEdit comes after every parameter has been closed.
            this.EndEdit();
        }

        /// <summary>
        /// Call this method to abort the edit session
        /// </summary>
        /// <param name="paramDictionary"></param>
        public void CancelEdit(ref SerializableDictionary<Places, SerializableDictionary<Int32, UsedParameter>> paramDictionary)
        {
            // Cancels the edit on each listed parameter in both place dictionaries, then the
            // entity's own edit. It indexes paramDictionary directly instead of using local
            // variables and writes no property values into the parameters, so after a cancel the
            // parameters hold whatever their own CancelEdit leaves.
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].CancelEdit();
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].CancelEdit();
            //Scenario calc
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].CancelEdit();
            // Both quality flags are cancelled together, since both are tied to one evaluation
            // method.
            paramDictionary[Places.Place1][Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].CancelEdit();

            // Place2 is cancelled with the same parameter numbers and in the same order as Place1.
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.TemperatureRiseToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.MaximumTemperatureDropToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.StartTemperatureToDetectBathLevel)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.DetectionTemperatureInDegreesThreshold)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.EndTemperatureToDetectBathLevelPlace1)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathlevelEMFSearchTime)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathlevelEMFTempThreshold)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathlevelEMFThreshold)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheOxygen)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.TemperaturesToTurnOnTheCarbon)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.VisualizeLancePosition)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathLevelEMFOnlyDetectionThreshold)].CancelEdit();
            //Scenario calc
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathLevelQuality1)].CancelEdit();
            paramDictionary[Places.Place2][Convert.ToInt32(ParameterNumbers.BathLevelQuality2)].CancelEdit();
            // Runs after all parameter cancels, matching the last-call position of the entity's
            // own BeginEdit and EndEdit.
            this.CancelEdit();
        }

        #endregion Interface implementation methods
    }
}
