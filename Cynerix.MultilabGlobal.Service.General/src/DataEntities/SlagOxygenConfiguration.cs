/*
 * Holds an editable copy of the slag oxygen measurement settings, each with its current value and
 * the lowest, highest and default values it may take. BeginEdit fills the chart settings in
 * ApplicationDisplayConfiguration and this object's properties from a parameter dictionary keyed
 * by integer ids, then starts an edit on each entry it will later write. EndEdit writes the values
 * back into those same keys and commits them, while CancelEdit cancels the same entries instead.
 * Every value property raises OnPropertyChanged only when its value really changes, and a change
 * of CurrentSlacMode flows on into SlopeTriggeredWindowEnabled and the two properties whose
 * relation attributes name it. The expected order is BeginEdit first, then exactly one of EndEdit
 * or CancelEdit.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [System.CLSCompliant(false)]
    public class SlagOxygenConfiguration : Base.ApplicationConfigurationBase
    {
        /// <summary>
        /// Backing fields for the edited values. In the shown code each one is changed only through
        /// its property setter, so every real change also raises a notification.
        /// </summary>
        private bool _filteringEnabled;
        private bool _averageFilteringEnabled;
        private double _evaluationDelay;
        private double _measurementTimeMaximum;
        private double _shapeMinimum;
        private double _shapeMaximum;
        private double _slopeMaximum;
        private double _noiseMaximum;
        private double _slopeTriggeredWindow;
        private double _slopeTriggeredMinimum;
        private double _levelTriggeredThresholdMaximum;
        private double _levelTriggeredThresholdMinimum;
        private int _filterCoefficient;
        /// <summary>
        /// Starts at the enum's zero member. BeginEdit only recomputes SlopeTriggeredWindowEnabled
        /// when the loaded mode differs from this starting value.
        /// </summary>
        private Enums.SlacMode _currentSlacMode;
        /// <summary>
        /// Not loaded from or saved to the dictionary. It is derived from CurrentSlacMode in that
        /// property's setter, but it can also be set directly through its public setter.
        /// </summary>
        private bool _slopeTriggeredWindowEnabled;

        /// <summary>
        /// Property for the "Signal filtering switched on/off" parameter
        /// </summary>
        public bool FilteringEnabled
        {
            get
            {
                return _filteringEnabled;
            }
            set
            {
                // The equality guard makes assigning an unchanged value a no-op, so no
                // notification is raised. Reloading the same data in BeginEdit therefore leaves
                // listeners silent for this property.
                if (_filteringEnabled != value)
                {
                    _filteringEnabled = value;
                    OnPropertyChanged("FilteringEnabled");
                }
            }
        }

        /// <summary>
        /// Property for the "Average filtering switched on/off" parameter
        /// </summary>
        public bool AverageFilteringEnabled
        {
            get
            {
                return _averageFilteringEnabled;
            }
            set
            {
                if (_averageFilteringEnabled != value)
                {
                    // Kept under key 251, apart from FilteringEnabled under key 93. Neither setter
                    // changes the other, so the two switches can hold any of the four
                    // combinations.
                    _averageFilteringEnabled = value;
                    OnPropertyChanged("AverageFilteringEnabled");
                }
            }
        }

        /// <summary>
        /// Property for the "SLAC Europe or SLAC Japan" parameter
        /// </summary>
        public Enums.SlacMode CurrentSlacMode
        {
            get
            {
                return _currentSlacMode;
            }
            set
            {
                // The block below runs only on a real mode change. If BeginEdit loads a mode equal
                // to the current one, SlopeTriggeredWindowEnabled keeps whatever value it already
                // had and is not recomputed.
                if (_currentSlacMode != value)
                {
                    _currentSlacMode = value;
                    OnPropertyChanged("CurrentSlacMode");

                    // Assigning through the property rather than the field makes its setter raise
                    // its own notifications. For example, a change from Europe to any other mode
                    // sets it to false, while a change back to Europe sets it to true.
                    SlopeTriggeredWindowEnabled = (CurrentSlacMode == Enums.SlacMode.Europe);
                }
            }
        }


        /// <summary>
        /// A switch with no dictionary key of its own. The relation attributes on
        /// MeasurementTimeMaximum and EvaluationDelay pass its name together with true as extra
        /// arguments.
        /// </summary>
        public bool SlopeTriggeredWindowEnabled
        {
            get
            {
                return _slopeTriggeredWindowEnabled;
            }
            set
            {
                // Like the other setters, this one does nothing on an unchanged value, so the
                // dependent notifications below fire only when the switch actually flips.
                if (_slopeTriggeredWindowEnabled != value)
                {
                    _slopeTriggeredWindowEnabled = value;
                    OnPropertyChanged("SlopeTriggeredWindowEnabled");

                    // Re-raises both dependent properties even though their values did not change.
                    // Anything that evaluates their relation attributes, which name this switch,
                    // then sees the switch's new state. Without these two calls, only a later edit
                    // of those properties would raise them again.
                    OnPropertyChanged("MeasurementTimeMaximum");
                    OnPropertyChanged("EvaluationDelay");
                }
            }
        }


        #region Filter coefficient data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public int FilterCoefficientMinimum { get; set; }

        /// <summary>
        /// Maximum value  as set in Database.
        /// </summary>
        public int FilterCoefficientMaximum { get; set; }

        /// <summary>
        /// Default value  as set in Database.
        /// </summary>
        public int FilterCoefficientDefault { get; set; }

        /// <summary>
        /// Property for the "Filter coefficient for signal filtering" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("FilterCoefficientMinimum", "FilterCoefficientMaximum", "", false)]
        public int FilterCoefficient
        {
            get
            {
                return _filterCoefficient;
            }
            // Stores any integer it is given. IsInRange names FilterCoefficientMinimum and
            // FilterCoefficientMaximum as the limits, but nothing here clamps the value, so an
            // out-of-range value stays in place until something evaluates the attribute.
            set
            {
                if (_filterCoefficient != value)
                {
                    _filterCoefficient = value;
                    OnPropertyChanged("FilterCoefficient");
                }
            }
        }
        #endregion Filter coefficient data

        #region Threshold lower data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMinimumMinimum { get; set; }

        /// <summary>
        /// Maximum value  as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMinimumMaximum { get; set; }

        /// <summary>
        /// Default value  as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMinimumDefault { get; set; }

        /// <summary>
        /// Property for the "Measurement threshold - lower" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("LevelTriggeredThresholdMinimumMinimum", "LevelTriggeredThresholdMinimumMaximum", "", false)]
        [Service.General.DataEntities.Validation.Attributes.IsValidRelation(Service.General.DataEntities.Validation.Attributes.IsValidRelation.EquationMethod.SmallerThen, "LevelTriggeredThresholdMaximum")]
        public double LevelTriggeredThresholdMinimum
        {
            get
            {
                return _levelTriggeredThresholdMinimum;
            }
            set
            {
                // Only this property's own name is raised. LevelTriggeredThresholdMaximum, whose
                // relation attribute names this property, gets no notification from this setter
                // when the lower threshold moves.
                if (_levelTriggeredThresholdMinimum != value)
                {
                    _levelTriggeredThresholdMinimum = value;
                    OnPropertyChanged("LevelTriggeredThresholdMinimum");
                }
            }
        }

        #endregion Threshold lower data

        #region Threshold upper data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMaximumMinimum { get; set; }

        /// <summary>
        /// Maximum value  as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMaximumMaximum { get; set; }

        /// <summary>
        /// Default value  as set in Database.
        /// </summary>
        public double LevelTriggeredThresholdMaximumDefault { get; set; }

        /// <summary>
        /// Property for the "Measurement threshold - upper" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("LevelTriggeredThresholdMaximumMinimum", "LevelTriggeredThresholdMaximumMaximum", "", false)]
        [Service.General.DataEntities.Validation.Attributes.IsValidRelation(Service.General.DataEntities.Validation.Attributes.IsValidRelation.EquationMethod.LargerThen, "LevelTriggeredThresholdMinimum")]
        public double LevelTriggeredThresholdMaximum
        {
            get
            {
                return _levelTriggeredThresholdMaximum;
            }
            set
            {
                // The mirror of the lower threshold. Its relation attribute points back at
                // LevelTriggeredThresholdMinimum, and this setter also raises only its own name.
                if (_levelTriggeredThresholdMaximum != value)
                {
                    _levelTriggeredThresholdMaximum = value;
                    OnPropertyChanged("LevelTriggeredThresholdMaximum");
                }
            }
        }

        #endregion Threshold upper data

        #region Slope threshold data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double SlopeTriggeredMinimumMinimum { get; set; }

        /// <summary>
        /// Maximum value  as set in Database.
        /// </summary>
        public double SlopeTriggeredMinimumMaximum { get; set; }

        /// <summary>
        /// Default value  as set in Database.
        /// </summary>
        public double SlopeTriggeredMinimumDefault { get; set; }

        /// <summary>
        /// Property for the "Slope threshold" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("SlopeTriggeredMinimumMinimum", "SlopeTriggeredMinimumMaximum", "", false)]
        public double SlopeTriggeredMinimum
        {
            get
            {
                return _slopeTriggeredMinimum;
            }
            set
            {
                // The comparison on doubles is exact. A value that differs only in the last bit,
                // such as 0.1 + 0.2 against 0.3, counts as a change. NaN never equals itself, so
                // assigning NaN again raises the notification each time.
                if (_slopeTriggeredMinimum != value)
                {
                    _slopeTriggeredMinimum = value;
                    OnPropertyChanged("SlopeTriggeredMinimum");
                }
            }
        }

        #endregion Slope threshold data

        #region Slope window data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double SlopeTriggeredWindowMinimum { get; set; }

        /// <summary>
        /// Maximum value  as set in Database.
        /// </summary>
        public double SlopeTriggeredWindowMaximum { get; set; }

        /// <summary>
        /// Default value  as set in Database.
        /// </summary>
        public double SlopeTriggeredWindowDefault { get; set; }

        /// <summary>
        /// Property for the "Duration of slope threshold window" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("SlopeTriggeredWindowMinimum", "SlopeTriggeredWindowMaximum", "", false)]
        public double SlopeTriggeredWindow
        {
            get
            {
                return _slopeTriggeredWindow;
            }
            set
            {
                // The window is stored and raised whether or not SlopeTriggeredWindowEnabled is
                // set. The setter does not consult the switch, and it does not notify
                // MeasurementTimeMaximum or EvaluationDelay, although both name this property in
                // their relation attributes.
                if (_slopeTriggeredWindow != value)
                {
                    _slopeTriggeredWindow = value;
                    OnPropertyChanged("SlopeTriggeredWindow");
                }
            }
        }

        #endregion Slope window data

        #region Noise maximum data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double NoiseMaximumMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double NoiseMaximumMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double NoiseMaximumDefault { get; set; }

        /// <summary>
        /// Property for the "Maximum noise" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("NoiseMaximumMinimum", "NoiseMaximumMaximum", "", false)]
        public double NoiseMaximum
        {
            get
            {
                return _noiseMaximum;
            }
            set
            {
                if (_noiseMaximum != value)
                {
                    // NoiseMaximum appears in no relation attribute in this class, so its only
                    // check is its own IsInRange limits.
                    _noiseMaximum = value;
                    OnPropertyChanged("NoiseMaximum");
                }
            }
        }

        #endregion Noise maximum data

        #region Slope maximum data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double SlopeMaximumMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double SlopeMaximumMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double SlopeMaximumDefault { get; set; }

        /// <summary>
        /// Property for the "Maximum slope in measurement window" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("SlopeMaximumMinimum", "SlopeMaximumMaximum", "", false)]
        public double SlopeMaximum
        {
            get
            {
                return _slopeMaximum;
            }
            set
            {
                if (_slopeMaximum != value)
                {
                    // Like NoiseMaximum, this value is tied to no other property by an attribute.
                    // Changing it affects nothing else in this class.
                    _slopeMaximum = value;
                    OnPropertyChanged("SlopeMaximum");
                }
            }
        }

        #endregion Slope maximum data

        #region Shape minimum data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double ShapeMinimumMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double ShapeMinimumMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double ShapeMinimumDefault { get; set; }

        /// <summary>
        /// Property for the "Minimum peak height" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("ShapeMinimumMinimum", "ShapeMinimumMaximum", "", false)]
        public double ShapeMinimum
        {
            get
            {
                return _shapeMinimum;
            }
            set
            {
                if (_shapeMinimum != value)
                {
                    // No relation attribute links ShapeMinimum to ShapeMaximum, so each is limited
                    // only by its own IsInRange bounds.
                    _shapeMinimum = value;
                    OnPropertyChanged("ShapeMinimum");
                }
            }
        }

        #endregion Shape minimum data

        #region Shape maximum data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double ShapeMaximumMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double ShapeMaximumMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double ShapeMaximumDefault { get; set; }

        /// <summary>
        /// Property for the "Maximum peak height" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("ShapeMaximumMinimum", "ShapeMaximumMaximum", "", false)]
        public double ShapeMaximum
        {
            get
            {
                return _shapeMaximum;
            }
            set
            {
                if (_shapeMaximum != value)
                {
                    // Kept under key 250, whereas ShapeMinimum uses key 96. The two are loaded,
                    // saved and committed independently.
                    _shapeMaximum = value;
                    OnPropertyChanged("ShapeMaximum");
                }
            }
        }

        #endregion Shape maximum data

        #region Measurement time maximum data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double MeasurementTimeMaximumMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double MeasurementTimeMaximumMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double MeasurementTimeMaximumDefault { get; set; }

        /// <summary>
        /// Property for the "Maximum measurement time" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("MeasurementTimeMaximumMinimum", "MeasurementTimeMaximumMaximum", "", false)]
        [Service.General.DataEntities.Validation.Attributes.IsValidRelation(Service.General.DataEntities.Validation.Attributes.IsValidRelation.EquationMethod.LargerThen, "SlopeTriggeredWindow", "SlopeTriggeredWindowEnabled", true)]
        [Service.General.DataEntities.Validation.Attributes.IsValidRelation(Service.General.DataEntities.Validation.Attributes.IsValidRelation.EquationMethod.LargerThen, "EvaluationDelay")]
        public double MeasurementTimeMaximum
        {
            get
            {
                return _measurementTimeMaximum;
            }
            set
            {
                // Besides this setter, the SlopeTriggeredWindowEnabled setter also raises
                // MeasurementTimeMaximum. Changes to EvaluationDelay or SlopeTriggeredWindow,
                // which its attributes name, do not raise it.
                if (_measurementTimeMaximum != value)
                {
                    _measurementTimeMaximum = value;
                    OnPropertyChanged("MeasurementTimeMaximum");
                }
            }
        }

        #endregion Measurement time maximum data

        #region Evaluation delay data

        /// <summary>
        /// Minimum value as set in Database.
        /// </summary>
        public double EvaluationDelayMinimum { get; set; }

        /// <summary>
        /// Maximum value as set in Database.
        /// </summary>
        public double EvaluationDelayMaximum { get; set; }

        /// <summary>
        /// Default value as set in Database.
        /// </summary>
        public double EvaluationDelayDefault { get; set; }

        /// <summary>
        /// Property for the "Evaluation delay" parameter
        /// </summary>
        [Service.General.DataEntities.Validation.Attributes.IsInRange("EvaluationDelayMinimum", "EvaluationDelayMaximum", "", false)]
        [Service.General.DataEntities.Validation.Attributes.IsValidRelation(Service.General.DataEntities.Validation.Attributes.IsValidRelation.EquationMethod.LargerThenOrEqualTo, "SlopeTriggeredWindow", "SlopeTriggeredWindowEnabled", true)]
        public double EvaluationDelay
        {
            get
            {
                return _evaluationDelay;
            }
            set
            {
                // Also raised by the SlopeTriggeredWindowEnabled setter. This setter does not
                // notify MeasurementTimeMaximum, whose attribute compares against this delay.
                if (_evaluationDelay != value)
                {
                    _evaluationDelay = value;
                    OnPropertyChanged("EvaluationDelay");
                }
            }
        }
        #endregion Evaluation delay data


        #region ModelBase

        /// <summary>
        /// Reads entries 87 through 251 and 103 through 109 by key, copies them into the chart
        /// configuration and this object, then calls BeginEdit on eighteen of them and finally the
        /// parameterless BeginEdit. Each .Value on a nullable member throws
        /// InvalidOperationException when that entry holds no value, and the method stops at that
        /// point with only part of the data copied.
        /// </summary>
        public void BeginEdit(ref CustomCollections.SerializableDictionary<int, UsedParameter> paramDictionary)        
        {
            //Part 1, config setup for the line charts
            if (ApplicationDisplayConfiguration == null)
            {
                // Created only when missing. An existing configuration object is reused and has
                // each listed setting overwritten below. EndEdit dereferences this object
                // directly, so it depends on this method having run first.
                ApplicationDisplayConfiguration = new ApplicationDisplayConfiguration();
            }

            // ColorTranslator.FromHtml turns HTML color text into a Color. For example, "#0000FF"
            // gives blue and a known color name gives that color.
            ApplicationDisplayConfiguration.LeftYColor = System.Drawing.ColorTranslator.FromHtml(paramDictionary[109].ParamAlphanumericValue);
            ApplicationDisplayConfiguration.RightYColor = System.Drawing.Color.Black;
            // The right-axis and X-axis colors are fixed here and are not read from the
            // dictionary.
            ApplicationDisplayConfiguration.XColor = System.Drawing.Color.FromArgb(238, 113, 0);
            ApplicationDisplayConfiguration.LeftYMinValue = paramDictionary[107].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.LeftYMaxValue = (double)paramDictionary[106].ParamDecimalValue.Value;
            // The right axis gets zero limits and is marked unused below. Its values are not
            // written back in EndEdit.
            ApplicationDisplayConfiguration.RightYMinValue = 0.0;
            ApplicationDisplayConfiguration.RightYMaxValue = 0.0;
            ApplicationDisplayConfiguration.XMinValue = (double)paramDictionary[103].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.XMaxValue = (double)paramDictionary[104].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.LeftYUsed = true;
            ApplicationDisplayConfiguration.RightYUsed = false;
            ApplicationDisplayConfiguration.XUsed = true;

            // Both left-axis labels take the same text from key 105. Keys 105 and 109 are only
            // read: no edit is begun, ended or cancelled on them.
            ApplicationDisplayConfiguration.LeftYMinLabel = paramDictionary[105].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.LeftYMaxLabel = paramDictionary[105].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.RightYMinLabel = "";
            ApplicationDisplayConfiguration.RightYMaxLabel = "";
            // The chart limits come from the entries' MinimumValue, MaximumValue and
            // DefaultParamDecimalValue. They are not written back in EndEdit, which saves only the
            // current values.
            ApplicationDisplayConfiguration.LeftYMinValueMaximum = paramDictionary[107].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMinValueMinimum = paramDictionary[107].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMinValueDefault = paramDictionary[107].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.LeftYMaxValueMaximum = paramDictionary[106].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMinimum = paramDictionary[106].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueDefault = paramDictionary[106].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.XMinValueMaximum = paramDictionary[103].MaximumValue;
            ApplicationDisplayConfiguration.XMinValueMinimum = paramDictionary[103].MinimumValue;
            ApplicationDisplayConfiguration.XMaxValueMaximum = paramDictionary[104].MaximumValue;
            ApplicationDisplayConfiguration.XMaxValueMinimum = paramDictionary[104].MinimumValue;
            ApplicationDisplayConfiguration.XMinValueDefault = paramDictionary[103].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.XMaxValueDefault = paramDictionary[104].DefaultParamDecimalValue;

            // An edit is begun on the four chart entries only after their values have been read.
            // EndEdit and CancelEdit later act on these same four keys.
            paramDictionary[107].BeginEdit();
            paramDictionary[106].BeginEdit();
            paramDictionary[103].BeginEdit();
            paramDictionary[104].BeginEdit();

            //Part 2, this class' properties setup
            CurrentSlacMode = (Enums.SlacMode)paramDictionary[87].ParamIntegerValue.Value;
            // ParamBitValue.Value throws if the entry has no bit value. The same holds for every
            // other .Value read in this block.
            FilteringEnabled = paramDictionary[93].ParamBitValue.Value;
            AverageFilteringEnabled = paramDictionary[251].ParamBitValue.Value;
            FilterCoefficient = paramDictionary[94].ParamIntegerValue.Value;
            // The (int) cast drops any fractional part of the stored limit, so 2.9 becomes 2. A
            // limit beyond the int range does not fit into FilterCoefficientMinimum.
            FilterCoefficientMinimum = (int)paramDictionary[94].MinimumValue;
            FilterCoefficientMaximum = (int)paramDictionary[94].MaximumValue;
            FilterCoefficientDefault = paramDictionary[94].DefaultParamIntegerValue.Value;
            // In each group the value is assigned before its limits and default. Any handler that
            // reacts to the value's notification therefore still sees the limits from the previous
            // load.
            LevelTriggeredThresholdMinimum = paramDictionary[88].ParamDecimalValue.Value;
            LevelTriggeredThresholdMinimumMinimum = paramDictionary[88].MinimumValue;
            LevelTriggeredThresholdMinimumMaximum = paramDictionary[88].MaximumValue;
            LevelTriggeredThresholdMinimumDefault = paramDictionary[88].DefaultParamDecimalValue.Value;
            LevelTriggeredThresholdMaximum = paramDictionary[89].ParamDecimalValue.Value;
            LevelTriggeredThresholdMaximumMinimum = paramDictionary[89].MinimumValue;
            LevelTriggeredThresholdMaximumMaximum = paramDictionary[89].MaximumValue;
            LevelTriggeredThresholdMaximumDefault = paramDictionary[89].DefaultParamDecimalValue.Value;
            SlopeTriggeredMinimum = paramDictionary[92].ParamDecimalValue.Value;
            SlopeTriggeredMinimumMinimum = paramDictionary[92].MinimumValue;
            SlopeTriggeredMinimumMaximum = paramDictionary[92].MaximumValue;
            SlopeTriggeredMinimumDefault = paramDictionary[92].DefaultParamDecimalValue.Value;
            SlopeTriggeredWindow = paramDictionary[91].ParamDecimalValue.Value;
            SlopeTriggeredWindowMinimum = paramDictionary[91].MinimumValue;
            SlopeTriggeredWindowMaximum = paramDictionary[91].MaximumValue;
            SlopeTriggeredWindowDefault = paramDictionary[91].DefaultParamDecimalValue.Value;
            NoiseMaximum = paramDictionary[98].ParamDecimalValue.Value;
            NoiseMaximumMinimum = paramDictionary[98].MinimumValue;
            NoiseMaximumMaximum = paramDictionary[98].MaximumValue;
            NoiseMaximumDefault = paramDictionary[98].DefaultParamDecimalValue.Value;
            SlopeMaximum = paramDictionary[99].ParamDecimalValue.Value;
            SlopeMaximumMinimum = paramDictionary[99].MinimumValue;
            SlopeMaximumMaximum = paramDictionary[99].MaximumValue;
            SlopeMaximumDefault = paramDictionary[99].DefaultParamDecimalValue.Value;
            ShapeMinimum = paramDictionary[96].ParamDecimalValue.Value;
            ShapeMinimumMinimum = paramDictionary[96].MinimumValue;
            ShapeMinimumMaximum = paramDictionary[96].MaximumValue;
            ShapeMinimumDefault = paramDictionary[96].DefaultParamDecimalValue.Value;
            ShapeMaximum = paramDictionary[250].ParamDecimalValue.Value;
            ShapeMaximumMinimum = paramDictionary[250].MinimumValue;
            ShapeMaximumMaximum = paramDictionary[250].MaximumValue;
            ShapeMaximumDefault = paramDictionary[250].DefaultParamDecimalValue.Value;
            MeasurementTimeMaximum = paramDictionary[97].ParamDecimalValue.Value;
            MeasurementTimeMaximumMinimum = paramDictionary[97].MinimumValue;
            MeasurementTimeMaximumMaximum = paramDictionary[97].MaximumValue;
            MeasurementTimeMaximumDefault = paramDictionary[97].DefaultParamDecimalValue.Value;
            EvaluationDelay = paramDictionary[95].ParamDecimalValue.Value;
            EvaluationDelayMinimum = paramDictionary[95].MinimumValue;
            EvaluationDelayMaximum = paramDictionary[95].MaximumValue;
            EvaluationDelayDefault = paramDictionary[95].DefaultParamDecimalValue.Value;

            // Begins an edit on the fourteen procedure entries, including key 87 for the mode.
            // Together with the four chart keys, this gives the same eighteen keys that EndEdit
            // and CancelEdit handle.
            paramDictionary[93].BeginEdit();
            paramDictionary[251].BeginEdit();
            paramDictionary[94].BeginEdit();
            paramDictionary[88].BeginEdit();
            paramDictionary[89].BeginEdit();
            paramDictionary[92].BeginEdit();
            paramDictionary[91].BeginEdit();
            paramDictionary[98].BeginEdit();
            paramDictionary[99].BeginEdit();
            paramDictionary[96].BeginEdit();
            paramDictionary[250].BeginEdit();
            paramDictionary[97].BeginEdit();
            paramDictionary[95].BeginEdit();
            paramDictionary[87].BeginEdit();

            // The parameterless BeginEdit runs last, after every dictionary entry is loaded and in
            // edit.
            BeginEdit();
        }

        /// <summary>
        /// Copies the chart values and this object's properties back into the same keys that
        /// BeginEdit read, then calls EndEdit on all eighteen entries and finally the parameterless
        /// EndEdit. All the values are written before any entry is ended, so each entry commits the
        /// final value.
        /// </summary>
        public void EndEdit(ref CustomCollections.SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            //Part 1, convert data from display format to datatype
            paramDictionary[107].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMinValue;
            // The chart values go back into the same keys they were read from. Their entries are
            // committed below together with the procedure entries.
            paramDictionary[106].ParamDecimalValue = (double)ApplicationDisplayConfiguration.LeftYMaxValue;
            // The X-axis limits go back to keys 103 and 104, matching where BeginEdit read them.
            paramDictionary[103].ParamDecimalValue = (double)ApplicationDisplayConfiguration.XMinValue;
            paramDictionary[104].ParamDecimalValue = (double)ApplicationDisplayConfiguration.XMaxValue;

            //Part 2 
            paramDictionary[93].ParamBitValue = FilteringEnabled;
            paramDictionary[251].ParamBitValue = AverageFilteringEnabled;
            // An int is stored into the entry's integer value. No range check happens here, so a
            // FilterCoefficient outside its IsInRange limits is saved as it is.
            paramDictionary[94].ParamIntegerValue = FilterCoefficient;
            paramDictionary[88].ParamDecimalValue = LevelTriggeredThresholdMinimum;
            paramDictionary[89].ParamDecimalValue = LevelTriggeredThresholdMaximum;
            paramDictionary[92].ParamDecimalValue = SlopeTriggeredMinimum;
            paramDictionary[91].ParamDecimalValue = SlopeTriggeredWindow;
            paramDictionary[98].ParamDecimalValue = NoiseMaximum;
            paramDictionary[99].ParamDecimalValue = SlopeMaximum;
            paramDictionary[96].ParamDecimalValue = ShapeMinimum;
            paramDictionary[250].ParamDecimalValue = ShapeMaximum;
            paramDictionary[97].ParamDecimalValue = MeasurementTimeMaximum;
            paramDictionary[95].ParamDecimalValue = EvaluationDelay;
            // The reverse of the cast in BeginEdit. The enum is saved as its underlying integer
            // under key 87.
            paramDictionary[87].ParamIntegerValue = (int)CurrentSlacMode;

            // The order of ending is chart keys first, then procedure keys, with key 87 last. This
            // matches the order in which the edits were begun in BeginEdit.
            paramDictionary[107].EndEdit();
            paramDictionary[106].EndEdit();
            paramDictionary[103].EndEdit();
            paramDictionary[104].EndEdit();
            paramDictionary[93].EndEdit();
            paramDictionary[251].EndEdit();
            paramDictionary[94].EndEdit();
            paramDictionary[88].EndEdit();
            paramDictionary[89].EndEdit();
            paramDictionary[92].EndEdit();
            paramDictionary[91].EndEdit();
            paramDictionary[98].EndEdit();
            paramDictionary[99].EndEdit();
            paramDictionary[96].EndEdit();
            paramDictionary[250].EndEdit();
            paramDictionary[97].EndEdit();
            paramDictionary[95].EndEdit();
            paramDictionary[87].EndEdit();

            // The parameterless EndEdit runs only after every dictionary entry has been ended.
            EndEdit();
        }

        /// <summary>
        /// Cancels the edit on the same eighteen keys that BeginEdit began, then calls the
        /// parameterless CancelEdit. This object's properties and ApplicationDisplayConfiguration
        /// are not reassigned from the dictionary here, and nothing is written into the entries
        /// before they are cancelled.
        /// </summary>
        public void CancelEdit(ref CustomCollections.SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            paramDictionary[107].CancelEdit();
            paramDictionary[106].CancelEdit();
            paramDictionary[103].CancelEdit();
            paramDictionary[104].CancelEdit();

            // The procedure entries are cancelled in the same order in which EndEdit commits them,
            // with key 87 last.
            paramDictionary[93].CancelEdit();
            paramDictionary[251].CancelEdit();
            paramDictionary[94].CancelEdit();
            paramDictionary[88].CancelEdit();
            paramDictionary[89].CancelEdit();
            paramDictionary[92].CancelEdit();
            paramDictionary[91].CancelEdit();
            paramDictionary[98].CancelEdit();
            paramDictionary[99].CancelEdit();
            paramDictionary[96].CancelEdit();
            paramDictionary[250].CancelEdit();
            paramDictionary[97].CancelEdit();
            paramDictionary[95].CancelEdit();
            paramDictionary[87].CancelEdit();

            // The parameterless CancelEdit is called after all the entries have been cancelled,
            // the same order EndEdit uses for its own final call.
            CancelEdit();
        }

        #endregion ModelBase
    }
}
