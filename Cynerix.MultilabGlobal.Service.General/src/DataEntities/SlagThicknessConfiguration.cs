/*
 * Holds the editable slag thickness settings and moves them, together with chart axis settings,
 * between this object and a dictionary of UsedParameter entries keyed by integer id. Each of the
 * five settings has a backing field, a property that raises a change notification, and Minimum,
 * Maximum and Default companions that its IsInRange attribute names as bounds. BeginEdit copies
 * values and bounds out of the dictionary, then opens editing on each entry it read and on this
 * object. EndEdit writes the values back and closes the edit on each entry, then on this object.
 * CancelEdit abandons the edit on the same entries without copying anything. BeginEdit has to run
 * before EndEdit, because only BeginEdit creates ApplicationDisplayConfiguration when it is
 * missing.
 */
using System.Drawing;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Licensing;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;



namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class SlagThicknessConfiguration : ApplicationConfigurationBase
    {
        #region SensorSlagDetectThreshold

        /// <summary>
        /// Bounds and default for SensorSlagDetectThreshold. BeginEdit fills all three from
        /// parameter 114, and the IsInRange attribute on the property refers to the first two by
        /// name.
        /// </summary>
        public double SensorSlagDetectThresholdMinimum { get; set; }
        public double SensorSlagDetectThresholdMaximum { get; set; }
        public double SensorSlagDetectThresholdDefault { get; set; }

        private double _sensorSlagDetectThreshold;

        /// <summary>
        /// Declares that the value must lie between the two companion properties named here, which
        /// are looked up by their string names.
        /// </summary>
        [IsInRange("SensorSlagDetectThresholdMinimum", "SensorSlagDetectThresholdMaximum", "", false)]
        public double SensorSlagDetectThreshold
        {
            get
            {
                return _sensorSlagDetectThreshold;
            }

            set
            {
                // The notification fires only on a real change. Assigning 2.5 over a stored 2.5
                // does nothing, while assigning 3.0 over 2.5 stores it and raises the change for
                // SensorSlagDetectThreshold. Because NaN never equals itself, assigning NaN always
                // raises it.
                if (_sensorSlagDetectThreshold != value)
                {
                    _sensorSlagDetectThreshold = value;
                    OnPropertyChanged("SensorSlagDetectThreshold");
                }
            }
        }

        #endregion

        #region SensorSteelDetectThreshold

        /// <summary>
        /// Bounds and default for SensorSteelDetectThreshold. BeginEdit fills them from parameter
        /// 115, and the IsInRange attribute below uses the first two as its range.
        /// </summary>
        public double SensorSteelDetectThresholdMinimum { get; set; }
        public double SensorSteelDetectThresholdMaximum { get; set; }
        public double SensorSteelDetectThresholdDefault { get; set; }

        private double _sensorSteelDetectThreshold;

        [IsInRange("SensorSteelDetectThresholdMinimum", "SensorSteelDetectThresholdMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "SensorSupplyCurrentMaximum", "SensorSupplyCurrentMaximum")]
        public double SensorSteelDetectThreshold
        {
            get
            {
                return _sensorSteelDetectThreshold;
            }

            set
            {
                // Same change-only notification as the other settings, so assigning an unchanged
                // value raises nothing.
                if (_sensorSteelDetectThreshold != value)
                {
                    _sensorSteelDetectThreshold = value;
                    OnPropertyChanged("SensorSteelDetectThreshold");
                }
            }
        }

        #endregion

        #region SlagToSteelTravelTimeout

        /// <summary>
        /// Bounds and default for SlagToSteelTravelTimeout, loaded from parameter 116 in BeginEdit.
        /// </summary>
        public double SlagToSteelTravelTimeoutMinimum { get; set; }
        public double SlagToSteelTravelTimeoutMaximum { get; set; }
        public double SlagToSteelTravelTimeoutDefault { get; set; }

        private double _slagToSteelTravelTimeout;

        [IsInRange("SlagToSteelTravelTimeoutMinimum", "SlagToSteelTravelTimeoutMaximum", "", false)]
        public double SlagToSteelTravelTimeout
        {
            get
            {
                return _slagToSteelTravelTimeout;
            }

            set
            {
                if (_slagToSteelTravelTimeout != value)
                {
                    _slagToSteelTravelTimeout = value;
                    OnPropertyChanged("SlagToSteelTravelTimeout");
                }
            }
        }

        #endregion

        #region SensorSupplyCurrentMinimum

        /// <summary>
        /// Bounds and default for SensorSupplyCurrentMinimum, loaded from parameter 117 in
        /// BeginEdit.
        /// </summary>
        public double SensorSupplyCurrentMinimumMinimum { get; set; }
        public double SensorSupplyCurrentMinimumMaximum { get; set; }
        public double SensorSupplyCurrentMinimumDefault { get; set; }

        private double _sensorSupplyCurrentMinimum;

        [IsInRange("SensorSupplyCurrentMinimumMinimum", "SensorSupplyCurrentMinimumMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "SensorSupplyCurrentMaximum", "SensorSupplyCurrentMaximum")]
        public double SensorSupplyCurrentMinimum
        {
            get
            {
                return _sensorSupplyCurrentMinimum;
            }

            set
            {
                if (_sensorSupplyCurrentMinimum != value)
                {
                    _sensorSupplyCurrentMinimum = value;
                    OnPropertyChanged("SensorSupplyCurrentMinimum");
                }
            }
        }

        #endregion

        #region SensorSupplyCurrentMaximum

        /// <summary>
        /// Loaded from parameter 118 in BeginEdit. The IsInRange attribute below refers to the
        /// Minmum spelling by string, so renaming this property means changing that string too.
        /// </summary>
        public double SensorSupplyCurrentMaximumMinmum { get; set; }
        public double SensorSupplyCurrentMaximumMaximum { get; set; }
        public double SensorSupplyCurrentMaximumDefault { get; set; }
        private double _sensorSupplyCurrentMaximum;

        [IsInRange("SensorSupplyCurrentMaximumMinmum", "SensorSupplyCurrentMaximumMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "SensorSteelDetectThreshold", "Sensorsteeldetectthreshold")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "SensorSupplyCurrentMinimum", "SensorSupplyCurrentMinimum")]
        public double SensorSupplyCurrentMaximum
        {
            get
            {
                return _sensorSupplyCurrentMaximum;
            }

            set
            {
                if (_sensorSupplyCurrentMaximum != value)
                {
                    _sensorSupplyCurrentMaximum = value;
                    OnPropertyChanged("SensorSupplyCurrentMaximum");
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads the axis settings and the five slag settings from the dictionary, then opens
        /// editing on every entry it read and on this object. Each .Value read on
        /// ParamDecimalValue, and on the five slag defaults, needs a non-null value; otherwise
        /// Nullable throws InvalidOperationException before any entry's edit has begun. The ref
        /// parameter is never reassigned here.
        /// </summary>
        public void BeginEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // Created on first use. EndEdit reads this object with no such check, so EndEdit
            // depends on this call having run first.
            if (this.ApplicationDisplayConfiguration == null) this.ApplicationDisplayConfiguration = new ApplicationDisplayConfiguration();

            // The two Y axis colors are parsed from alphanumeric parameters as HTML color strings.
            // The X axis color is fixed and is not read from the dictionary.
            this.ApplicationDisplayConfiguration.LeftYColor = ColorTranslator.FromHtml(paramDictionary[126].ParamAlphanumericValue);
            this.ApplicationDisplayConfiguration.RightYColor = ColorTranslator.FromHtml(paramDictionary[131].ParamAlphanumericValue);
            this.ApplicationDisplayConfiguration.XColor = Color.FromArgb(238, 113, 0);

            this.ApplicationDisplayConfiguration.LeftYMinValue = paramDictionary[127].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.LeftYMaxValue = paramDictionary[128].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.RightYMinValue = paramDictionary[132].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.RightYMaxValue = paramDictionary[133].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.XMinValue = paramDictionary[124].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.XMaxValue = paramDictionary[125].ParamDecimalValue.Value;

            // All three axes are always marked as used, whatever the parameters hold.
            this.ApplicationDisplayConfiguration.LeftYUsed = true;
            this.ApplicationDisplayConfiguration.RightYUsed = true;
            this.ApplicationDisplayConfiguration.XUsed = true;

            // Each Y axis takes one label parameter for both its min and its max label.
            this.ApplicationDisplayConfiguration.LeftYMinLabel = paramDictionary[129].ParamAlphanumericValue;
            this.ApplicationDisplayConfiguration.LeftYMaxLabel = paramDictionary[129].ParamAlphanumericValue;
            this.ApplicationDisplayConfiguration.RightYMinLabel = paramDictionary[134].ParamAlphanumericValue;
            this.ApplicationDisplayConfiguration.RightYMaxLabel = paramDictionary[134].ParamAlphanumericValue;

            // Lance axis support is switched on unconditionally, with its right-axis bounds taken
            // from parameter 273 for the minimum and 274 for the maximum.
            this.ApplicationDisplayConfiguration.LanceAxisSupport = true;
            this.ApplicationDisplayConfiguration.RightYMaxValueLance = paramDictionary[274].ParamDecimalValue.Value;
            this.ApplicationDisplayConfiguration.RightYMinValueLance = paramDictionary[273].ParamDecimalValue.Value;

            // Copies the allowed range and default of each axis parameter into the display
            // configuration. These defaults are copied as they are, without the .Value unwrapping
            // used for the slag settings below.
            this.ApplicationDisplayConfiguration.LeftYMinValueMaximum = paramDictionary[127].MaximumValue;
            this.ApplicationDisplayConfiguration.LeftYMinValueMinimum = paramDictionary[127].MinimumValue;
            this.ApplicationDisplayConfiguration.LeftYMinValueDefault = paramDictionary[127].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.LeftYMaxValueMaximum = paramDictionary[128].MaximumValue;
            this.ApplicationDisplayConfiguration.LeftYMaxValueMinimum = paramDictionary[128].MinimumValue;
            this.ApplicationDisplayConfiguration.LeftYMaxValueDefault = paramDictionary[128].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.RightYMinValueMaximum = paramDictionary[132].MaximumValue;
            this.ApplicationDisplayConfiguration.RightYMinValueMinimum = paramDictionary[132].MinimumValue;
            this.ApplicationDisplayConfiguration.RightYMinValueDefault = paramDictionary[132].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.RightYMaxValueMaximum = paramDictionary[133].MaximumValue;
            this.ApplicationDisplayConfiguration.RightYMaxValueMinimum = paramDictionary[133].MinimumValue;
            this.ApplicationDisplayConfiguration.RightYMaxValueDefault = paramDictionary[133].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.RightYMinValueLanceMaximum = paramDictionary[273].MaximumValue;
            this.ApplicationDisplayConfiguration.RightYMinValueLanceMinimum = paramDictionary[273].MinimumValue;
            this.ApplicationDisplayConfiguration.RightYMinValueLanceDefault = paramDictionary[273].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.RightYMaxValueLanceMaximum = paramDictionary[274].MaximumValue;
            this.ApplicationDisplayConfiguration.RightYMaxValueLanceMinimum = paramDictionary[274].MinimumValue;
            this.ApplicationDisplayConfiguration.RightYMaxValueLanceDefault = paramDictionary[274].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.XMinValueMaximum = paramDictionary[124].MaximumValue;
            this.ApplicationDisplayConfiguration.XMinValueMinimum = paramDictionary[124].MinimumValue;
            this.ApplicationDisplayConfiguration.XMinValueDefault = paramDictionary[124].DefaultParamDecimalValue;

            this.ApplicationDisplayConfiguration.XMaxValueMaximum = paramDictionary[125].MaximumValue;
            this.ApplicationDisplayConfiguration.XMaxValueMinimum = paramDictionary[125].MinimumValue;
            this.ApplicationDisplayConfiguration.XMaxValueDefault = paramDictionary[125].DefaultParamDecimalValue;

            // Only these eight axis entries are opened for editing, and only after their values
            // have been copied. EndEdit and CancelEdit act on the same eight.
            paramDictionary[127].BeginEdit();
            paramDictionary[128].BeginEdit();
            paramDictionary[132].BeginEdit();
            paramDictionary[133].BeginEdit();
            paramDictionary[124].BeginEdit();
            paramDictionary[125].BeginEdit();
            paramDictionary[273].BeginEdit();
            paramDictionary[274].BeginEdit();



            // Each value is set before its Minimum and Maximum. So when the setter runs and
            // notifies, the companion bounds can still hold values from an earlier call, or zero
            // on a new object.
            this.SensorSlagDetectThreshold = paramDictionary[114].ParamDecimalValue.Value;
            this.SensorSlagDetectThresholdMinimum = paramDictionary[114].MinimumValue;
            this.SensorSlagDetectThresholdMaximum = paramDictionary[114].MaximumValue;
            this.SensorSlagDetectThresholdDefault = paramDictionary[114].DefaultParamDecimalValue.Value;

            this.SensorSteelDetectThreshold = paramDictionary[115].ParamDecimalValue.Value;
            this.SensorSteelDetectThresholdMinimum = paramDictionary[115].MinimumValue;
            this.SensorSteelDetectThresholdMaximum = paramDictionary[115].MaximumValue;
            this.SensorSteelDetectThresholdDefault = paramDictionary[115].DefaultParamDecimalValue.Value;

            this.SensorSupplyCurrentMaximum = paramDictionary[118].ParamDecimalValue.Value;
            this.SensorSupplyCurrentMaximumMinmum = paramDictionary[118].MinimumValue;
            this.SensorSupplyCurrentMaximumMaximum = paramDictionary[118].MaximumValue;
            this.SensorSupplyCurrentMaximumDefault = paramDictionary[118].DefaultParamDecimalValue.Value;

            this.SensorSupplyCurrentMinimum = paramDictionary[117].ParamDecimalValue.Value;
            this.SensorSupplyCurrentMinimumMinimum = paramDictionary[117].MinimumValue;
            this.SensorSupplyCurrentMinimumMaximum = paramDictionary[117].MaximumValue;
            this.SensorSupplyCurrentMinimumDefault = paramDictionary[117].DefaultParamDecimalValue.Value;

            this.SlagToSteelTravelTimeout = paramDictionary[116].ParamDecimalValue.Value;
            this.SlagToSteelTravelTimeoutMinimum = paramDictionary[116].MinimumValue;
            this.SlagToSteelTravelTimeoutMaximum = paramDictionary[116].MaximumValue;
            this.SlagToSteelTravelTimeoutDefault = paramDictionary[116].DefaultParamDecimalValue.Value;

            // The five setting entries are opened in the order they were read: 114, 115, 118, 117,
            // 116.
            paramDictionary[114].BeginEdit();
            paramDictionary[115].BeginEdit();
            paramDictionary[118].BeginEdit();
            paramDictionary[117].BeginEdit();
            paramDictionary[116].BeginEdit();


            // This object's own edit starts last, once every value and bound above has been
            // loaded.
            this.BeginEdit();
        }

        /// <summary>
        /// Writes the edited values back into the same thirteen entries, then closes the edit on
        /// each entry and finally on this object. Every value is written before any EndEdit call,
        /// so each entry closes its edit with the new value already in place.
        /// </summary>
        public void EndEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // Axis values are taken from ApplicationDisplayConfiguration, not from properties of
            // this class.
            paramDictionary[127].ParamDecimalValue = this.ApplicationDisplayConfiguration.LeftYMinValue;
            paramDictionary[128].ParamDecimalValue = this.ApplicationDisplayConfiguration.LeftYMaxValue;
            paramDictionary[132].ParamDecimalValue = this.ApplicationDisplayConfiguration.RightYMinValue;
            paramDictionary[133].ParamDecimalValue = this.ApplicationDisplayConfiguration.RightYMaxValue;
            paramDictionary[273].ParamDecimalValue = this.ApplicationDisplayConfiguration.RightYMinValueLance;
            paramDictionary[274].ParamDecimalValue = this.ApplicationDisplayConfiguration.RightYMaxValueLance;
            paramDictionary[124].ParamDecimalValue = this.ApplicationDisplayConfiguration.XMinValue;
            paramDictionary[125].ParamDecimalValue = this.ApplicationDisplayConfiguration.XMaxValue;

            // The five slag settings go back to the ids they were loaded from: 114 slag threshold,
            // 115 steel threshold, 118 current maximum, 117 current minimum, 116 timeout.
            paramDictionary[114].ParamDecimalValue = this.SensorSlagDetectThreshold;
            paramDictionary[115].ParamDecimalValue = this.SensorSteelDetectThreshold;
            paramDictionary[118].ParamDecimalValue = this.SensorSupplyCurrentMaximum;
            paramDictionary[117].ParamDecimalValue = this.SensorSupplyCurrentMinimum;
            paramDictionary[116].ParamDecimalValue = this.SlagToSteelTravelTimeout;


            paramDictionary[127].EndEdit();
            paramDictionary[128].EndEdit();
            paramDictionary[132].EndEdit();
            paramDictionary[133].EndEdit();
            paramDictionary[273].EndEdit();
            paramDictionary[274].EndEdit();
            paramDictionary[124].EndEdit();
            paramDictionary[125].EndEdit();

            paramDictionary[114].EndEdit();
            paramDictionary[115].EndEdit();
            paramDictionary[118].EndEdit();
            paramDictionary[117].EndEdit();
            paramDictionary[116].EndEdit();
            // This object's edit is closed after all entries, matching BeginEdit, where it was
            // opened last.
            this.EndEdit();
        }

        /// <summary>
        /// Abandons the edit on the same thirteen entries and on this object. Nothing is copied
        /// from this object or from ApplicationDisplayConfiguration into the dictionary, so edited
        /// values do not reach the entries.
        /// </summary>
        public void CancelEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            paramDictionary[127].CancelEdit();
            paramDictionary[128].CancelEdit();
            paramDictionary[132].CancelEdit();
            paramDictionary[133].CancelEdit();
            paramDictionary[273].CancelEdit();
            paramDictionary[274].CancelEdit();
            paramDictionary[124].CancelEdit();
            paramDictionary[125].CancelEdit();

            paramDictionary[114].CancelEdit();
            paramDictionary[115].CancelEdit();
            paramDictionary[118].CancelEdit();
            paramDictionary[117].CancelEdit();
            paramDictionary[116].CancelEdit();



            this.CancelEdit();
        }
    }
}
