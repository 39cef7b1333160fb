/*
 * Holds the editable settings of an oxygen measurement application: temperature and EMF evaluation
 * windows, measurement times, proportional-time limits, thresholds and chart axis values. Most of
 * these are paired with Minimum, Maximum and Default properties whose names the IsInRange and
 * IsValidRelation attributes spell as strings. An instance is filled in one of two ways: the
 * two-argument constructor merges a parameter preset with an existing configuration, and BeginEdit
 * loads from a shared dictionary of UsedParameter entries keyed by parameter number and opens an
 * edit on each entry it uses. EndEdit writes the values back under the same keys and closes those
 * edits, and CancelEdit reverts them, so a caller pairs BeginEdit with one of the two. PresetId
 * drives several derived flags, both through its own setter and through UpdateEMFChannelQualities,
 * so every loading path assigns it before EmfEvalMethod.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using System.Drawing;
    using Cynerix.MultilabGlobal.CustomCollections;
    using Cynerix.MultilabGlobal.Service.General.DataEntities.Base;
    using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
    using System;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Besides the base class, this implements ICloneable through Clone and the preset interface.
    /// OnPropertyChanged, the parameterless BeginEdit, EndEdit and CancelEdit, and
    /// ApplicationDisplayConfiguration are inherited members that this class only calls. The four
    /// chart channel properties keep no state here and read and write that display configuration,
    /// so it must exist before they are touched.
    /// </summary>
    public class CeloxOxygenConfiguration : ApplicationConfigurationBase, ICloneable, IApplicationConfigurationWithPreset
    {
        #region Properties and Fields

        /// <summary>
        /// In this class only the PresetId setter writes this flag, so after any PresetId
        /// assignment it matches the rule stated there. No parameter table entry is read into it or
        /// written from it.
        /// </summary>
        private bool _proportionalTimeBasedAllowed;
        public bool ProportionalTimeBasedAllowed
        {
            get
            {
                return _proportionalTimeBasedAllowed;
            }
            set
            {
                // The equality check matters because the PresetId setter assigns this flag on
                // every call. Without the check, each repeated PresetId assignment would also
                // raise a ProportionalTimeBasedAllowed notification.
                if(_proportionalTimeBasedAllowed != value)
                {
                    _proportionalTimeBasedAllowed = value;
                    // This class announces properties in two ways: by a string name, as here, or
                    // by an expression, as in BathLevelAllowed. A string has to be changed by hand
                    // when the property is renamed, while the expression form names the property
                    // itself.
                    OnPropertyChanged("ProportionalTimeBasedAllowed");
                }
            }
        }

        /// <summary>
        /// Backing flag for BathLevelAllowed. Like the proportional-time flag, only the PresetId
        /// setter assigns it in this class, and that setter makes it false exactly when the id is
        /// 8.
        /// </summary>
        private bool _bathLevelAllowed;
        public bool BathLevelAllowed
        {
            get
            {
                return _bathLevelAllowed;
            }
            set
            {
                // This setter notifies on every set, and it is driven by the PresetId setter.
                _bathLevelAllowed = value;
                // This uses the expression overload of OnPropertyChanged, which passes the
                // property as a lambda instead of a string literal.
                OnPropertyChanged(() => BathLevelAllowed);
            }
        }

        /// <summary>
        /// Backing flag for BathLevelEmfAllowed. The PresetId setter assigns it from the same test
        /// as BathLevelAllowed, so the two stay equal unless an outside caller sets only one of
        /// them.
        /// </summary>
        private bool _bathLevelEmfAllowed;
        public bool BathLevelEmfAllowed
        {
            get
            {
                return _bathLevelEmfAllowed;
            }
            set
            {
                // Like BathLevelAllowed, this setter has no equality check. Each PresetId
                // assignment therefore raises a BathLevelEmfAllowed notification even when the
                // flag keeps its value.
                _bathLevelEmfAllowed = value;
                OnPropertyChanged(() => BathLevelEmfAllowed);
            }
        }

        /// <summary>
        /// Name of the loaded preset. The constructor takes it from preset.Name and Clone copies
        /// it, while BeginEdit leaves it untouched, so an object loaded only through BeginEdit
        /// keeps whatever name it had.
        /// </summary>
        private string _presetName;
        public string PresetName
        {
            get
            {
                return _presetName;
            }
            set
            {
                // Strings are compared by value here, so assigning an equal name raises no
                // notification, and assigning null over null is also skipped.
                if (_presetName != value)
                {
                    _presetName = value;
                    OnPropertyChanged("PresetName");
                }
            }
        }

        private int _presetId;
        /// <summary>
        /// The ids 1, 5 and 8 are tested here, in UpdateEMFChannelQualities and in the constructor.
        /// 0 is the id BeginEdit uses when the caller passes none. Changing the id changes several
        /// derived flags, so code that loads values must set this first.
        /// </summary>
        public int PresetId
        {
            get
            {
                return _presetId;
            }
            set
            {
                if (_presetId != value)
                {
                    // The field is stored before the notification so that listeners which read
                    // PresetId during the event see the new id.
                    _presetId = value;
                    // The derived flags below are recomputed only after this notification. A
                    // listener that reacts to PresetId therefore still sees the previous allowed
                    // flags at that moment.
                    OnPropertyChanged("PresetId");
                }

                // Presets 1, 5 and 8 turn off proportional time, and only preset 8 turns off
                // both bath level options. These flags are recomputed on every set, so setting
                // the same id again still brings them in line with it.
                ProportionalTimeBasedAllowed = ((PresetId != 1) && (PresetId != 5) && (PresetId != 8)) ? true : false;
                // Example: PresetId 8 makes this false and the next line false as well. PresetId 5
                // leaves both bath level flags true even though the line above turned proportional
                // time off. Id 0 turns everything on.
                BathLevelAllowed = (PresetId != 8);
                BathLevelEmfAllowed = (PresetId != 8);

            }
        }


        /// <summary>
        /// Returns PresetName, which is null until a preset name is assigned.
        /// </summary>
        public override string ToString()
        {
            // Any code that turns the object into text, such as a display list, gets the preset
            // name. An object built by the parameterless constructor and then loaded only through
            // BeginEdit returns null here.
            return PresetName;
        }

        /// <summary>
        /// BeginEdit and the preset constructor read this from parameter 64 as an integer, and
        /// EndEdit writes it back to the same entry. It carries no range or relation attribute.
        /// </summary>
        private int _tcTypeId;
        public int TCtypeId
        {
            get
            {
                return _tcTypeId;
            }
            set
            {
                if (_tcTypeId != value)
                {
                    _tcTypeId = value;
                    OnPropertyChanged("TCtypeId");
                }
            }
        }
        /// <summary>
        /// Stored under parameter 65 in the same way as TCtypeId, with no range or relation check.
        /// </summary>
        private int _tempScaleId;
        public int TempScaleId
        {
            get
            {
                return _tempScaleId;
            }
            set
            {
                if (_tempScaleId != value)
                {
                    _tempScaleId = value;
                    OnPropertyChanged("TempScaleId");
                }
            }
        }

        /// <summary>
        /// BeginEdit loads this from parameter 66 and EndEdit writes it there, but the preset
        /// constructor copies it from originalConfig instead of reading the preset.
        /// </summary>
        private int _burnoutId;
        public int BurnoutId
        {
            get
            {
                return _burnoutId;
            }
            set
            {
                if (_burnoutId != value)
                {
                    _burnoutId = value;
                    OnPropertyChanged("BurnoutId");
                }
            }
        }

        /// <summary>
        /// Integer from parameter 69. Unlike EmfEvalMethod, changing it triggers no other update in
        /// this class and decides no relation.
        /// </summary>
        private int _tempEvalMethod;
        public int TempEvalMethod
        {
            get
            {
                return _tempEvalMethod;
            }
            set
            {
                if (_tempEvalMethod != value)
                {
                    _tempEvalMethod = value;
                    OnPropertyChanged("TempEvalMethod");
                }
            }
        }

        /// <summary>
        /// The Minimum and Maximum properties are plain auto-properties without notifications. The
        /// strings in each IsInRange attribute spell these property names, so renaming one of them
        /// also requires changing the attribute that names it.
        /// </summary>
        public double TempStartThresholdMinimum { get; set; }

        public double TempStartThresholdMaximum { get; set; }

        /// <summary>
        /// In this class, Default properties are only loaded, copied and cloned. No setter and no
        /// validation attribute here reads them.
        /// </summary>
        public double TempStartThresholdDefault { get; set; }
        private double _tempStartThreshold;
        /// <summary>
        /// The start threshold must be larger than BathLevelEndTemperature. BeginEdit loads that
        /// value from parameter 77, and it raises no change notification of its own.
        /// </summary>
        [IsInRange("TempStartThresholdMinimum", "TempStartThresholdMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "BathLevelEndTemperature", "StartHigherThenBathLevel")]
        public double TempStartThreshold
        {
            get
            {
                return _tempStartThreshold;
            }
            set
            {
                // This is an exact double comparison. Assigning 1.0 over 1.0 raises nothing, while
                // a NaN never equals itself and would raise a notification on every set.
                if (_tempStartThreshold != value)
                {
                    _tempStartThreshold = value;
                    OnPropertyChanged("TempStartThreshold");
                }
            }
        }

        /// <summary>
        /// BeginEdit loads the range and default for TempEvaluationDelay from parameter 27, and the
        /// preset constructor copies them from originalConfig.
        /// </summary>
        public double TempEvaluationDelayMinimum { get; set; }

        public double TempEvaluationDelayMaximum { get; set; }

        public double TempEvaluationDelayDefault { get; set; }
        private double _tempEvaluationDelay;
        /// <summary>
        /// The delay must stay below MaxTempMeasurementTime minus TempQualityOneLength. Example: 10
        /// and 2 allow delays below 8.
        /// </summary>
        [IsInRange("TempEvaluationDelayMinimum", "TempEvaluationDelayMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxTempMeasurementTime", IsValidRelation.FieldCalculation.Minus, new string[] { "TempQualityOneLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusQualityOneLength")]
        public double TempEvaluationDelay
        {
            get
            {
                return _tempEvaluationDelay;
            }
            set
            {
                if (_tempEvaluationDelay != value)
                {
                    _tempEvaluationDelay = value;
                    OnPropertyChanged("TempEvaluationDelay");
                }
            }
        }

        /// <summary>
        /// The temperature quality windows are height and length pairs. Quality one uses parameters
        /// 19 and 17, two uses 50 and 49, three uses 52 and 51, and four uses 54 and 53. BeginEdit,
        /// EndEdit and the constructor all use these same numbers.
        /// </summary>
        public double TempQualityOneHeigthMinimum { get; set; }

        public double TempQualityOneHeigthMaximum { get; set; }

        public double TempQualityOneHeigthDefault { get; set; }
        private double _tempQualityOneHeigth;
        /// <summary>
        /// Only a range check applies to the heights. None of the relation attributes in this class
        /// refers to a height, temperature or EMF.
        /// </summary>
        [IsInRange("TempQualityOneHeigthMinimum", "TempQualityOneHeigthMaximum")]
        public double TempQualityOneHeigth
        {
            get
            {
                return _tempQualityOneHeigth;
            }
            set
            {
                if (_tempQualityOneHeigth != value)
                {
                    _tempQualityOneHeigth = value;
                    OnPropertyChanged("TempQualityOneHeigth");
                }
            }
        }

        /// <summary>
        /// Parameter 50 supplies this value, its range and its default in BeginEdit.
        /// </summary>
        public double TempQualityTwoHeigthMinimum { get; set; }

        public double TempQualityTwoHeigthMaximum { get; set; }

        public double TempQualityTwoHeigthDefault { get; set; }
        private double _tempQualityTwoHeigth;
        [IsInRange("TempQualityTwoHeigthMinimum", "TempQualityTwoHeigthMaximum")]
        public double TempQualityTwoHeigth
        {
            get
            {
                return _tempQualityTwoHeigth;
            }
            set
            {
                if (_tempQualityTwoHeigth != value)
                {
                    _tempQualityTwoHeigth = value;
                    OnPropertyChanged("TempQualityTwoHeigth");
                }
            }
        }

        /// <summary>
        /// Parameter 52 supplies this value, its range and its default in BeginEdit.
        /// </summary>
        public double TempQualityThreeHeigthMinimum { get; set; }

        public double TempQualityThreeHeigthMaximum { get; set; }

        public double TempQualityThreeHeigthDefault { get; set; }
        private double _tempQualityThreeHeigth;
        [IsInRange("TempQualityThreeHeigthMinimum", "TempQualityThreeHeigthMaximum")]
        public double TempQualityThreeHeigth
        {
            get
            {
                return _tempQualityThreeHeigth;
            }
            set
            {
                if (_tempQualityThreeHeigth != value)
                {
                    _tempQualityThreeHeigth = value;
                    OnPropertyChanged("TempQualityThreeHeigth");
                }
            }
        }

        /// <summary>
        /// Parameter 54 supplies this value, its range and its default in BeginEdit.
        /// </summary>
        public double TempQualityFourHeigthMinimum { get; set; }

        public double TempQualityFourHeigthMaximum { get; set; }

        public double TempQualityFourHeigthDefault { get; set; }
        private double _tempQualityFourHeigth;
        [IsInRange("TempQualityFourHeigthMinimum", "TempQualityFourHeigthMaximum")]
        public double TempQualityFourHeigth
        {
            get
            {
                return _tempQualityFourHeigth;
            }
            set
            {
                if (_tempQualityFourHeigth != value)
                {
                    _tempQualityFourHeigth = value;
                    OnPropertyChanged("TempQualityFourHeigth");
                }
            }
        }

        /// <summary>
        /// This length comes from parameter 17. It is the only temperature length that the
        /// TempEvaluationDelay relation subtracts from MaxTempMeasurementTime, so changing it also
        /// moves the limit on that delay.
        /// </summary>
        public double TempQualityOneLengthMinimum { get; set; }

        public double TempQualityOneLengthMaximum { get; set; }

        public double TempQualityOneLengthDefault { get; set; }
        private double _tempQualityOneLength;
        [IsInRange("TempQualityOneLengthMinimum", "TempQualityOneLengthMaximum")]
        public double TempQualityOneLength
        {
            get
            {
                return _tempQualityOneLength;
            }
            set
            {
                if (_tempQualityOneLength != value)
                {
                    _tempQualityOneLength = value;
                    OnPropertyChanged("TempQualityOneLength");
                }
            }
        }

        /// <summary>
        /// Parameters 49, 51 and 53 feed lengths two to four. No relation attribute in this class
        /// names them, so only their ranges are checked.
        /// </summary>
        public double TempQualityTwoLengthMinimum { get; set; }

        public double TempQualityTwoLengthMaximum { get; set; }

        public double TempQualityTwoLengthDefault { get; set; }
        private double _tempQualityTwoLength;
        [IsInRange("TempQualityTwoLengthMinimum", "TempQualityTwoLengthMaximum")]
        public double TempQualityTwoLength
        {
            get
            {
                return _tempQualityTwoLength;
            }
            set
            {
                if (_tempQualityTwoLength != value)
                {
                    _tempQualityTwoLength = value;
                    OnPropertyChanged("TempQualityTwoLength");
                }
            }
        }

        public double TempQualityThreeLengthMinimum { get; set; }

        public double TempQualityThreeLengthMaximum { get; set; }

        public double TempQualityThreeLengthDefault { get; set; }
        private double _tempQualityThreeLength;
        [IsInRange("TempQualityThreeLengthMinimum", "TempQualityThreeLengthMaximum")]
        public double TempQualityThreeLength
        {
            get
            {
                return _tempQualityThreeLength;
            }
            set
            {
                if (_tempQualityThreeLength != value)
                {
                    _tempQualityThreeLength = value;
                    OnPropertyChanged("TempQualityThreeLength");
                }
            }
        }

        public double TempQualityFourLengthMinimum { get; set; }

        public double TempQualityFourLengthMaximum { get; set; }

        public double TempQualityFourLengthDefault { get; set; }
        private double _tempQualityFourLength;
        [IsInRange("TempQualityFourLengthMinimum", "TempQualityFourLengthMaximum")]
        public double TempQualityFourLength
        {
            get
            {
                return _tempQualityFourLength;
            }
            set
            {
                if (_tempQualityFourLength != value)
                {
                    _tempQualityFourLength = value;
                    OnPropertyChanged("TempQualityFourLength");
                }
            }
        }

        /// <summary>
        /// Integer from parameter 224. It feeds both UpdateEMFChannelQualities and
        /// EmfEvaluationDelayUseOnlyFirstQuality, so it decides which EMF quality windows are shown
        /// and which EmfEvaluationDelay relation applies.
        /// </summary>
        private int _emfEvalMethod;
        public int EmfEvalMethod
        {
            get
            {
                return _emfEvalMethod;
            }
            set
            {
                // An equal value skips both the flag refresh and the notification. So if PresetId
                // changes and the same method value is then assigned again,
                // ShowMultipleEMFChannelQualities keeps its old state until
                // UpdateEMFChannelQualities is called directly.
                if (_emfEvalMethod != value)
                {
                    _emfEvalMethod = value;
                    // The flag is refreshed before EmfEvalMethod is announced, so listeners see a
                    // matching ShowMultipleEMFChannelQualities. It reads PresetId, so PresetId
                    // must be set before EmfEvalMethod wherever both are loaded.
                    UpdateEMFChannelQualities();
                    OnPropertyChanged("EmfEvalMethod");
                }
            }
        }

        /// <summary>
        /// Derives ShowMultipleEMFChannelQualities from PresetId and the backing field of
        /// EmfEvalMethod. It reads the field, not the property, which gives the same result when
        /// called from inside the setter because the field is stored before this call.
        /// </summary>
        private void UpdateEMFChannelQualities()
        {
            // Presets 5 and 8 always show the multiple EMF qualities, whatever the evaluation
            // method is.
            if (PresetId == 5 || PresetId == 8)
            {
                // The flag is assigned through its property, so a notification is raised only when
                // the flag actually changes.
                ShowMultipleEMFChannelQualities = true;
            }
            else
            {
                // This branch never sees presets 5 or 8. Once PresetId != 1 holds, the last term
                // reduces to _emfEvalMethod != 1. So the flag is true only for presets other than
                // 1 whose method is neither 1 nor 3. Example: preset 2 with method 2 gives true,
                // and preset 2 with method 1 or 3 gives false.
                ShowMultipleEMFChannelQualities = PresetId != 1 && _emfEvalMethod != 3 && (_emfEvalMethod != 1 || PresetId == 1);
            }
        }

        /// <summary>
        /// In BeginEdit, parameter 263 supplies the EMF start threshold together with its range and
        /// default.
        /// </summary>
        public double EmfStartThresholdMinimum { get; set; }

        public double EmfStartThresholdMaximum { get; set; }

        public double EmfStartThresholdDefault { get; set; }
        private double _emfStartThreshold;
        [IsInRange("EmfStartThresholdMinimum", "EmfStartThresholdMaximum")]
        public double EmfStartThreshold
        {
            get
            {
                return _emfStartThreshold;
            }
            set
            {
                if (_emfStartThreshold != value)
                {
                    _emfStartThreshold = value;
                    OnPropertyChanged("EmfStartThreshold");
                }
            }
        }

        /// <summary>
        /// Parameters 10 and 11 hold the two EMF thresholds. They have no range attribute and no
        /// Minimum, Maximum or Default companions, so nothing in this class bounds them or orders
        /// them against each other.
        /// </summary>
        private double _celoxEmfMinimumTreshold;
        public double CeloxEmfMinimumTreshold
        {
            get
            {
                return _celoxEmfMinimumTreshold;
            }
            set
            {
                if (_celoxEmfMinimumTreshold != value)
                {
                    _celoxEmfMinimumTreshold = value;
                    OnPropertyChanged("CeloxEmfMinimumTreshold");
                }
            }
        }

        /// <summary>
        /// Maximum threshold from parameter 11, loaded, written back and cloned in the same way as
        /// the minimum from parameter 10.
        /// </summary>
        private double _celoxEmfMaximumTreshold;
        public double CeloxEmfMaximumTreshold
        {
            get
            {
                return _celoxEmfMaximumTreshold;
            }
            set
            {
                if (_celoxEmfMaximumTreshold != value)
                {
                    _celoxEmfMaximumTreshold = value;
                    OnPropertyChanged("CeloxEmfMaximumTreshold");
                }
            }
        }

        /// <summary>
        /// This property has no setter and is computed on each get. No setter in this class
        /// announces it when CurveGradingAllowed, EnableCurveGrading or EmfEvalMethod change.
        /// Example: with grading allowed but not enabled the result is false, whatever the method.
        /// </summary>
        public bool EmfEvaluationDelayUseOnlyFirstQuality
        {
            get
            {
                // When curve grading is not allowed this is always true. Otherwise it is true only
                // if grading is enabled and the method is not 2. Example: allowed, enabled, method
                // 2 gives false.
                return !CurveGradingAllowed || (EnableCurveGrading && (EmfEvalMethod != 2));
            }
        }

        /// <summary>
        /// This and the next three flags split the cases by ProportionalTimeEnabled and
        /// EmfEvaluationDelayUseOnlyFirstQuality, so exactly one of the four is true. Their names
        /// are passed as condition properties to the relation attributes on EmfEvaluationDelay, and
        /// renaming any of them breaks that lookup.
        /// </summary>
        public bool PropTimeBasedAndOnlyFirstQuality
        {
            get
            {
                // Example: proportional time on and CurveGradingAllowed false make this flag true,
                // because the first-quality flag is true whenever grading is not allowed.
                return ProportionalTimeEnabled && EmfEvaluationDelayUseOnlyFirstQuality;
            }
        }

        public bool NoPropTimeBasedAndOnlyFirstQuality
        {
            get
            {
                // Example: the constructor with preset 1 sets CurveGradingAllowed false, so when
                // proportional time is also off, this is the one flag that is true.
                return !ProportionalTimeEnabled && EmfEvaluationDelayUseOnlyFirstQuality;
            }
        }

        public bool PropTimeBasedAndNotOnlyFirstQuality
        {
            get
            {
                // Expanding the first-quality flag, this is true only when proportional time is
                // on, grading is allowed, and grading is either disabled or set to method 2.
                return ProportionalTimeEnabled && !EmfEvaluationDelayUseOnlyFirstQuality;
            }
        }

        public bool NoPropTimeBasedAndNotOnlyFirstQuality
        {
            get
            {
                // Example: proportional time off, grading allowed and enabled, and method 2 make
                // this true, so the relation subtracting all four EMF lengths from
                // MaxOxygenMeasurementTime is the one selected.
                return !ProportionalTimeEnabled && !EmfEvaluationDelayUseOnlyFirstQuality;
            }
        }

        /// <summary>
        /// BeginEdit loads the EMF evaluation delay, its range and its default from parameter 28.
        /// The preset constructor keeps originalConfig's delay and never reads parameter 28.
        /// </summary>
        public double EmfEvaluationDelayMinimum { get; set; }

        public double EmfEvaluationDelayMaximum { get; set; }

        public double EmfEvaluationDelayDefault { get; set; }
        private double _emfEvaluationDelay;
        /// <summary>
        /// The limit is taken from MaxOxygenMeasurementTime when proportional time is off and from
        /// ProportionalTempMaxTime when it is on. Only EmfQualityOneLength is subtracted in the
        /// first-quality case, and all four lengths are listed otherwise. Example for the single
        /// case: a limit of 10 and a first length of 2 require a delay below 8.
        /// </summary>
        [IsInRange("EmfEvaluationDelayMinimum", "EmfEvaluationDelayMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxOxygenMeasurementTime", IsValidRelation.FieldCalculation.Minus, new string[] { "EmfQualityOneLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusQualityOneLength", "NoPropTimeBasedAndOnlyFirstQuality", true)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxOxygenMeasurementTime", IsValidRelation.FieldCalculation.Minus, new string[] { "EmfQualityOneLength", "EmfQualityTwoLength", "EmfQualityThreeLength", "EmfQualityFourLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusLength", "NoPropTimeBasedAndNotOnlyFirstQuality", true)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "ProportionalTempMaxTime", IsValidRelation.FieldCalculation.Minus, new string[] { "EmfQualityOneLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusQualityOneLength", "PropTimeBasedAndOnlyFirstQuality", true)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "ProportionalTempMaxTime", IsValidRelation.FieldCalculation.Minus, new string[] { "EmfQualityOneLength", "EmfQualityTwoLength", "EmfQualityThreeLength", "EmfQualityFourLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusLength", "PropTimeBasedAndNotOnlyFirstQuality", true)]
        public double EmfEvaluationDelay
        {
            get
            {
                return _emfEvaluationDelay;
            }
            set
            {
                if (_emfEvaluationDelay != value)
                {
                    _emfEvaluationDelay = value;
                    OnPropertyChanged("EmfEvaluationDelay");
                }
            }
        }

        /// <summary>
        /// The EMF windows use parameters 20 and 18 for quality one, 56 and 55 for two, 58 and 57
        /// for three, and 60 and 59 for four. The preset constructor reads them only for presets
        /// other than 1.
        /// </summary>
        public double EmfQualityOneHeigthMinimum { get; set; }

        public double EmfQualityOneHeigthMaximum { get; set; }

        public double EmfQualityOneHeigthDefault { get; set; }
        private double _emfQualityOneHeigth;
        /// <summary>
        /// As with the temperature heights, only a range check applies to the EMF heights. No
        /// relation attribute names them.
        /// </summary>
        [IsInRange("EmfQualityOneHeigthMinimum", "EmfQualityOneHeigthMaximum")]
        public double EmfQualityOneHeigth
        {
            get
            {
                return _emfQualityOneHeigth;
            }
            set
            {
                if (_emfQualityOneHeigth != value)
                {
                    _emfQualityOneHeigth = value;
                    OnPropertyChanged("EmfQualityOneHeigth");
                }
            }
        }

        public double EmfQualityTwoHeigthMinimum { get; set; }

        public double EmfQualityTwoHeigthMaximum { get; set; }

        public double EmfQualityTwoHeigthDefault { get; set; }
        private double _emfQualityTwoHeigth;
        [IsInRange("EmfQualityTwoHeigthMinimum", "EmfQualityTwoHeigthMaximum")]
        public double EmfQualityTwoHeigth
        {
            get
            {
                return _emfQualityTwoHeigth;
            }
            set
            {
                if (_emfQualityTwoHeigth != value)
                {
                    _emfQualityTwoHeigth = value;
                    OnPropertyChanged("EmfQualityTwoHeigth");
                }
            }
        }

        public double EmfQualityThreeHeigthMinimum { get; set; }

        public double EmfQualityThreeHeigthMaximum { get; set; }

        public double EmfQualityThreeHeigthDefault { get; set; }
        private double _emfQualityThreeHeigth;
        [IsInRange("EmfQualityThreeHeigthMinimum", "EmfQualityThreeHeigthMaximum")]
        public double EmfQualityThreeHeigth
        {
            get
            {
                return _emfQualityThreeHeigth;
            }
            set
            {
                if (_emfQualityThreeHeigth != value)
                {
                    _emfQualityThreeHeigth = value;
                    OnPropertyChanged("EmfQualityThreeHeigth");
                }
            }
        }

        public double EmfQualityFourHeigthMinimum { get; set; }

        public double EmfQualityFourHeigthMaximum { get; set; }

        public double EmfQualityFourHeigthDefault { get; set; }
        private double _emfQualityFourHeigth;
        [IsInRange("EmfQualityFourHeigthMinimum", "EmfQualityFourHeigthMaximum")]
        public double EmfQualityFourHeigth
        {
            get
            {
                return _emfQualityFourHeigth;
            }
            set
            {
                if (_emfQualityFourHeigth != value)
                {
                    _emfQualityFourHeigth = value;
                    OnPropertyChanged("EmfQualityFourHeigth");
                }
            }
        }

        /// <summary>
        /// This length appears in all four EmfEvaluationDelay relations, so it moves the delay
        /// limit whichever of the four combined flags is true.
        /// </summary>
        public double EmfQualityOneLengthMinimum { get; set; }

        public double EmfQualityOneLengthMaximum { get; set; }

        public double EmfQualityOneLengthDefault { get; set; }
        private double _emfQualityOneLength;
        [IsInRange("EmfQualityOneLengthMinimum", "EmfQualityOneLengthMaximum")]
        public double EmfQualityOneLength
        {
            get
            {
                return _emfQualityOneLength;
            }
            set
            {
                if (_emfQualityOneLength != value)
                {
                    _emfQualityOneLength = value;
                    OnPropertyChanged("EmfQualityOneLength");
                }
            }
        }

        /// <summary>
        /// Lengths two to four affect EmfEvaluationDelay only in the two cases where
        /// EmfEvaluationDelayUseOnlyFirstQuality is false.
        /// </summary>
        public double EmfQualityTwoLengthMinimum { get; set; }

        public double EmfQualityTwoLengthMaximum { get; set; }

        public double EmfQualityTwoLengthDefault { get; set; }
        private double _emfQualityTwoLength;
        [IsInRange("EmfQualityTwoLengthMinimum", "EmfQualityTwoLengthMaximum")]
        public double EmfQualityTwoLength
        {
            get
            {
                return _emfQualityTwoLength;
            }
            set
            {
                if (_emfQualityTwoLength != value)
                {
                    _emfQualityTwoLength = value;
                    OnPropertyChanged("EmfQualityTwoLength");
                }
            }
        }

        public double EmfQualityThreeLengthMinimum { get; set; }

        public double EmfQualityThreeLengthMaximum { get; set; }

        public double EmfQualityThreeLengthDefault { get; set; }
        private double _emfQualityThreeLength;
        [IsInRange("EmfQualityThreeLengthMinimum", "EmfQualityThreeLengthMaximum")]
        public double EmfQualityThreeLength
        {
            get
            {
                return _emfQualityThreeLength;
            }
            set
            {
                if (_emfQualityThreeLength != value)
                {
                    _emfQualityThreeLength = value;
                    OnPropertyChanged("EmfQualityThreeLength");
                }
            }
        }

        public double EmfQualityFourLengthMinimum { get; set; }

        public double EmfQualityFourLengthMaximum { get; set; }

        public double EmfQualityFourLengthDefault { get; set; }
        private double _emfQualityFourLength;
        [IsInRange("EmfQualityFourLengthMinimum", "EmfQualityFourLengthMaximum")]
        public double EmfQualityFourLength
        {
            get
            {
                return _emfQualityFourLength;
            }
            set
            {
                if (_emfQualityFourLength != value)
                {
                    _emfQualityFourLength = value;
                    OnPropertyChanged("EmfQualityFourLength");
                }
            }
        }

        /// <summary>
        /// Maximum temperature measurement time from parameter 24. Besides its own relation, it is
        /// the base of the TempEvaluationDelay limit, and it is named in the relations on
        /// EmfStartDelay and ProportionalTempMaxTime.
        /// </summary>
        public double MaxTempMeasurementTimeMinimum { get; set; }

        public double MaxTempMeasurementTimeMaximum { get; set; }

        public double MaxTempMeasurementTimeDefault { get; set; }
        private double _maxTempMeasurementTime;
        /// <summary>
        /// This relation pairs with the one on MaxOxygenMeasurementTime, so the temperature time
        /// stays below the oxygen time.
        /// </summary>
        [IsInRange("MaxTempMeasurementTimeMinimum", "MaxTempMeasurementTimeMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxOxygenMeasurementTime", "MaxOxygenMeasurementTime")]
        public double MaxTempMeasurementTime
        {
            get
            {
                return _maxTempMeasurementTime;
            }
            set
            {
                if (_maxTempMeasurementTime != value)
                {
                    _maxTempMeasurementTime = value;
                    OnPropertyChanged("MaxTempMeasurementTime");
                }
            }
        }

        /// <summary>
        /// Parameter 23. It is the base of the EmfEvaluationDelay limit in the two cases where
        /// proportional time is off.
        /// </summary>
        public double MaxOxygenMeasurementTimeMinimum { get; set; }

        public double MaxOxygenMeasurementTimeMaximum { get; set; }

        public double MaxOxygenMeasurementTimeDefault { get; set; }
        private double _maxOxygenMeasurementTime;
        /// <summary>
        /// This is the counterpart of the relation on MaxTempMeasurementTime. Both values are
        /// checked against each other.
        /// </summary>
        [IsInRange("MaxOxygenMeasurementTimeMinimum", "MaxOxygenMeasurementTimeMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MaxTempMeasurementTime", "MaxTempMeasurementTime")]
        public double MaxOxygenMeasurementTime
        {
            get
            {
                return _maxOxygenMeasurementTime;
            }
            set
            {
                if (_maxOxygenMeasurementTime != value)
                {
                    _maxOxygenMeasurementTime = value;
                    OnPropertyChanged("MaxOxygenMeasurementTime");
                }
            }
        }

        /// <summary>
        /// Parameter 245. Besides its pairing with the maximum time, it is named in the second
        /// relation on EmfStartDelay.
        /// </summary>
        public double ProportionalTempMinTimeMinimum { get; set; }

        public double ProportionalTempMinTimeMaximum { get; set; }

        public double ProportionalTempMinTimeDefault { get; set; }
        private double _proportionalTempMinTime;
        /// <summary>
        /// The relation to ProportionalTempMaxTime uses ProportionalTimeEnabled as its condition
        /// property.
        /// </summary>
        [IsInRange("ProportionalTempMinTimeMinimum", "ProportionalTempMinTimeMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThenOrEqualTo, "ProportionalTempMaxTime", "ProportionalTimeEnabled", true)]
        public double ProportionalTempMinTime
        {
            get
            {
                return _proportionalTempMinTime;
            }
            set
            {
                if (_proportionalTempMinTime != value)
                {
                    _proportionalTempMinTime = value;
                    OnPropertyChanged("ProportionalTempMinTime");
                }
            }
        }

        /// <summary>
        /// Parameter 244. Its two relations mirror those on ProportionalTempMinTime and
        /// MaxTempMeasurementTime, so a bad pair is flagged on both sides.
        /// </summary>
        public double ProportionalTempMaxTimeMinimum { get; set; }

        public double ProportionalTempMaxTimeMaximum { get; set; }

        public double ProportionalTempMaxTimeDefault { get; set; }
        private double _proportionalTempMaxTime;
        /// <summary>
        /// Both relations here use ProportionalTimeEnabled as their condition property, in the same
        /// way as the min time and min/max value pairs.
        /// </summary>
        [IsInRange("ProportionalTempMaxTimeMinimum", "ProportionalTempMaxTimeMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThenOrEqualTo, "ProportionalTempMinTime", "ProportionalTimeEnabled", true)]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThenOrEqualTo, "MaxTempMeasurementTime", "ProportionalTimeEnabled", true)]
        public double ProportionalTempMaxTime
        {
            get
            {
                return _proportionalTempMaxTime;
            }
            set
            {
                if (_proportionalTempMaxTime != value)
                {
                    _proportionalTempMaxTime = value;
                    OnPropertyChanged("ProportionalTempMaxTime");
                }
            }
        }

        /// <summary>
        /// Parameter 253. The minimum and maximum values form a pair that is checked from both
        /// sides, in the same way as the minimum and maximum times.
        /// </summary>
        public double ProportionalTempMinValueMinimum { get; set; }

        public double ProportionalTempMinValueMaximum { get; set; }

        public double ProportionalTempMinValueDefault { get; set; }
        private double _proportionalTempMinValue;
        [IsInRange("ProportionalTempMinValueMinimum", "ProportionalTempMinValueMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThenOrEqualTo, "ProportionalTempMaxValue", "ProportionalTimeEnabled", true)]
        public double ProportionalTempMinValue
        {
            get
            {
                return _proportionalTempMinValue;
            }
            set
            {
                if (_proportionalTempMinValue != value)
                {
                    _proportionalTempMinValue = value;
                    OnPropertyChanged("ProportionalTempMinValue");
                }
            }
        }

        /// <summary>
        /// Parameter 252, the upper value of the proportional pair.
        /// </summary>
        public double ProportionalTempMaxValueMinimum { get; set; }

        public double ProportionalTempMaxValueMaximum { get; set; }

        public double ProportionalTempMaxValueDefault { get; set; }
        private double _proportionalTempMaxValue;
        [IsInRange("ProportionalTempMaxValueMinimum", "ProportionalTempMaxValueMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThenOrEqualTo, "ProportionalTempMinValue", "ProportionalTimeEnabled", true)]
        public double ProportionalTempMaxValue
        {
            get
            {
                return _proportionalTempMaxValue;
            }
            set
            {
                if (_proportionalTempMaxValue != value)
                {
                    _proportionalTempMaxValue = value;
                    OnPropertyChanged("ProportionalTempMaxValue");
                }
            }
        }

        /// <summary>
        /// Parameter 254 as a bit. Several relation attributes name it as their condition property,
        /// and the four combined flags read it, yet this setter announces only its own name.
        /// </summary>
        private bool _proportionalTimeEnabled;
        public bool ProportionalTimeEnabled
        {
            get
            {
                return _proportionalTimeEnabled;
            }
            set
            {
                if (_proportionalTimeEnabled != value)
                {
                    _proportionalTimeEnabled = value;
                    OnPropertyChanged("ProportionalTimeEnabled");
                }
            }
        }

        /// <summary>
        /// In BeginEdit, parameter 25 supplies the EMF start delay together with its range and
        /// default.
        /// </summary>
        public double EmfStartDelayMinimum { get; set; }

        public double EmfStartDelayMaximum { get; set; }

        public double EmfStartDelayDefault { get; set; }
        private double _emfStartDelay;
        /// <summary>
        /// The two relations name ProportionalTimeEnabled as their condition, one without and one
        /// with the trailing flag, so each covers one state of proportional time.
        /// </summary>
        [IsInRange("EmfStartDelayMinimum", "EmfStartDelayMaximum")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThenOrEqualTo, "MaxTempMeasurementTime", "MaxTempMeasurementTime", "ProportionalTimeEnabled")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThenOrEqualTo, "ProportionalTempMinTime", "MaxTempMeasurementTime", "ProportionalTimeEnabled", true)]
        public double EmfStartDelay
        {
            get
            {
                return _emfStartDelay;
            }
            set
            {
                if (_emfStartDelay != value)
                {
                    _emfStartDelay = value;
                    OnPropertyChanged("EmfStartDelay");
                }
            }
        }

        /// <summary>
        /// Parameter 221. Together with CurveGradingAllowed and EmfEvalMethod, it decides
        /// EmfEvaluationDelayUseOnlyFirstQuality and so which EmfEvaluationDelay relation applies.
        /// </summary>
        private bool _enableCurveGrading;
        public bool EnableCurveGrading
        {
            get
            {
                return _enableCurveGrading;
            }
            set
            {
                if (_enableCurveGrading != value)
                {
                    _enableCurveGrading = value;
                    OnPropertyChanged("EnableCurveGrading");
                }
            }
        }

        /// <summary>
        /// Parameter 74. The backing field name is shorter than the property name, and the
        /// notification uses the property name.
        /// </summary>
        private bool _enableBathlevel;
        public bool EnableBathlevelDetection
        {
            get
            {
                return _enableBathlevel;
            }
            set
            {
                if (_enableBathlevel != value)
                {
                    _enableBathlevel = value;
                    OnPropertyChanged("EnableBathlevelDetection");
                }
            }
        }

        /// <summary>
        /// Parameter 272 as a bit. BeginEdit reads it, EndEdit writes it back, and the preset
        /// constructor copies it from originalConfig.
        /// </summary>
        private bool _enableBathLevelEmfDetection;
        public bool EnableBathLevelEmfDetection
        {
            get
            {
                return _enableBathLevelEmfDetection;
            }
            set
            {
                if (_enableBathLevelEmfDetection != value)
                {
                    _enableBathLevelEmfDetection = value;
                    OnPropertyChanged("EnableBathLevelEmfDetection");
                }
            }
        }

        /// <summary>
        /// Parameter 235 as a bit. When this is false, EmfEvaluationDelayUseOnlyFirstQuality is
        /// true regardless of EnableCurveGrading and the method.
        /// </summary>
        private bool _curveGradingAllowed;
        public bool CurveGradingAllowed
        {
            get
            {
                return _curveGradingAllowed;
            }
            set
            {
                if (_curveGradingAllowed != value)
                {
                    _curveGradingAllowed = value;
                    OnPropertyChanged("CurveGradingAllowed");
                }
            }
        }

        private double _firstChannelMin;
        /// <summary>
        /// Left Y axis minimum of the chart. Parameter 39 reaches it through the display
        /// configuration, and EndEdit writes it back from there.
        /// </summary>
        public double FirstChannelMin
        {
            get
            {
                // The value lives in ApplicationDisplayConfiguration, which must be set before
                // this getter or the setter is used. The constructor, Clone and BeginEdit all make
                // sure of this first.
                return ApplicationDisplayConfiguration.LeftYMinValue;
            }
            set
            {
                // The comparison is made against the display configuration. If a value was written
                // there directly, assigning the same value here raises nothing.
                if (ApplicationDisplayConfiguration.LeftYMinValue != value)
                {
                    ApplicationDisplayConfiguration.LeftYMinValue = value;
                    OnPropertyChanged("FirstChannelMin");
                }
            }
        }

        private double _firstChannelMax;
        /// <summary>
        /// Left Y axis maximum from parameter 40, passed through to the display configuration in
        /// the same way.
        /// </summary>
        public double FirstChannelMax
        {
            get
            {
                return ApplicationDisplayConfiguration.LeftYMaxValue;
            }
            set
            {
                if (ApplicationDisplayConfiguration.LeftYMaxValue != value)
                {
                    ApplicationDisplayConfiguration.LeftYMaxValue = value;
                    OnPropertyChanged("FirstChannelMax");
                }
            }
        }

        /// <summary>
        /// Right Y axis minimum from parameter 44. There is no backing field, so the display
        /// configuration is the only store.
        /// </summary>
        public double SecondChannelMin
        {
            get
            {
                // This is stored in ApplicationDisplayConfiguration, so it follows any change made
                // there directly.
                return ApplicationDisplayConfiguration.RightYMinValue;
            }
            set
            {
                if (ApplicationDisplayConfiguration.RightYMinValue != value)
                {
                    ApplicationDisplayConfiguration.RightYMinValue = value;
                    OnPropertyChanged("SecondChannelMin");
                }
            }
        }

        /// <summary>
        /// Right Y axis maximum from parameter 45, stored only in the display configuration.
        /// </summary>
        public double SecondChannelMax
        {
            get
            {
                return ApplicationDisplayConfiguration.RightYMaxValue;
            }
            set
            {
                if (ApplicationDisplayConfiguration.RightYMaxValue != value)
                {
                    ApplicationDisplayConfiguration.RightYMaxValue = value;
                    OnPropertyChanged("SecondChannelMax");
                }
            }
        }

        /// <summary>
        /// Parameter 48 as a bit, taken from the preset in the constructor and from the table in
        /// BeginEdit.
        /// </summary>
        private bool _useFixedMeasurement;
        public bool UseFixedMeasurement
        {
            get
            {
                return _useFixedMeasurement;
            }
            set
            {
                if (_useFixedMeasurement != value)
                {
                    _useFixedMeasurement = value;
                    OnPropertyChanged("UseFixedMeasurement");
                }
            }
        }

        private string _applicationDisplayName;
        /// <summary>
        /// IsRequired carries the message text for a missing value. The value itself is the
        /// alphanumeric entry of parameter 35, assigned without any conversion.
        /// </summary>
        [IsRequired("The application display name is mandatory.")]
        public string ApplicationDisplayName
        {
            get
            {
                return _applicationDisplayName;
            }
            set
            {
                if (_applicationDisplayName != value)
                {
                    _applicationDisplayName = value;
                    OnPropertyChanged("ApplicationDisplayName");
                }
            }
        }

        /// <summary>
        /// Parameter 238 as an integer, with no range or relation check.
        /// </summary>
        private int _usedApplicationFormula;
        public int UsedApplicationFormula
        {
            get
            {
                return _usedApplicationFormula;
            }
            set
            {
                if (_usedApplicationFormula != value)
                {
                    _usedApplicationFormula = value;
                    OnPropertyChanged("UsedApplicationFormula");
                }
            }
        }

        /// <summary>
        /// The constructor and BeginEdit set this to PresetId != 1, so preset 1 turns it off. Clone
        /// copies it directly.
        /// </summary>
        private bool _showMultipleTempChannelQualities;
        public bool ShowMultipleTempChannelQualities
        {
            get
            {
                return _showMultipleTempChannelQualities;
            }
            set
            {
                if (_showMultipleTempChannelQualities != value)
                {
                    _showMultipleTempChannelQualities = value;
                    OnPropertyChanged("ShowMultipleTempChannelQualities");
                }
            }
        }

        /// <summary>
        /// Written by UpdateEMFChannelQualities and by Clone's initializer. No parameter entry
        /// holds it, so EndEdit does not write it back.
        /// </summary>
        private bool _showMultipleEMFChannelQualities;
        public bool ShowMultipleEMFChannelQualities
        {
            get
            {
                return _showMultipleEMFChannelQualities;
            }
            set
            {
                if (_showMultipleEMFChannelQualities != value)
                {
                    _showMultipleEMFChannelQualities = value;
                    OnPropertyChanged("ShowMultipleEMFChannelQualities");
                }
            }
        }

        /// <summary>
        /// Parameter 260 as a bit, loaded in both construction paths and written back in EndEdit.
        /// </summary>
        private bool _emfSignalFixedInPositiveBurnout;
        public bool EmfSignalFixedInPositiveBurnout
        {
            get { return _emfSignalFixedInPositiveBurnout; }
            set
            {
                // This setter notifies on every set, even when the value is unchanged.
                _emfSignalFixedInPositiveBurnout = value;
                OnPropertyChanged("EmfSignalFixedInPositiveBurnout");
            }
        }

        /// <summary>
        /// Auto-property with no notification. The constructor and Clone copy it, and EndEdit does
        /// not write it back to the table.
        /// </summary>
        public double BathLevelEndTemperature { get; set; }

        #endregion Properties and Fields

        #region Construction

        /// <summary>
        /// Leaves every value at its default. Clone fills the new object through its initializer,
        /// and a caller can load it with BeginEdit.
        /// </summary>
        public CeloxOxygenConfiguration()
        {
        }

        /// <summary>
        /// Values come partly from the preset's parameter table and partly from originalConfig. The
        /// ranges and defaults always come from originalConfig. Every .Value read throws
        /// InvalidOperationException when the preset holds no value for that entry, and a missing
        /// key throws KeyNotFoundException.
        /// </summary>
        public CeloxOxygenConfiguration(ParameterPreset preset, CeloxOxygenConfiguration originalConfig)
        {
            // PresetId is set early because its setter derives the allowed flags, and
            // UpdateEMFChannelQualities reads it.
            PresetName = preset.Name;
            // Example: preset 5 leaves ProportionalTimeBasedAllowed false and both bath level
            // flags true, while preset 8 turns all three off.
            PresetId = preset.ParameterPresetSetId;

            // The display configuration is cloned before FirstChannelMin and the other channel
            // setters run, since they write straight into it. Cloning keeps originalConfig's
            // display settings unchanged.
            ApplicationDisplayConfiguration = (ApplicationDisplayConfiguration)originalConfig.ApplicationDisplayConfiguration.Clone();

            // Parameters 64 and 65 give the same two identifiers that BeginEdit reads from the
            // shared table.
            TCtypeId = (preset.Parameters[64].ParamIntegerValue).Value;
            TempScaleId = (preset.Parameters[65].ParamIntegerValue).Value;
            // BurnoutId, the evaluation delays and the bath level switches are kept from
            // originalConfig rather than taken from the preset.
            BurnoutId = originalConfig.BurnoutId;

            TempEvaluationDelay = originalConfig.TempEvaluationDelay;
            // The temperature windows come from the preset for every preset id, with no exception
            // for preset 1.
            TempQualityFourHeigth = (preset.Parameters[54].ParamDecimalValue).Value;
            TempQualityFourLength = (preset.Parameters[53].ParamDecimalValue).Value;
            TempQualityThreeHeigth = (preset.Parameters[52].ParamDecimalValue).Value;
            TempQualityThreeLength = (preset.Parameters[51].ParamDecimalValue).Value;
            TempQualityTwoHeigth = (preset.Parameters[50].ParamDecimalValue).Value;
            TempQualityTwoLength = (preset.Parameters[49].ParamDecimalValue).Value;
            TempQualityOneHeigth = (preset.Parameters[19].ParamDecimalValue).Value;
            TempQualityOneLength = (preset.Parameters[17].ParamDecimalValue).Value;

            EmfEvaluationDelay = originalConfig.EmfEvaluationDelay;
            // Parameter 24 of the preset, the same entry BeginEdit uses for this time.
            MaxTempMeasurementTime = (preset.Parameters[24].ParamDecimalValue).Value;
            // EmfStartDelay is assigned again from parameter 25 further down, and the later value
            // wins.
            EmfStartDelay = originalConfig.EmfStartDelay;

            // Parameter 48 as a bit, read with .Value like the numeric entries.
            UseFixedMeasurement = (preset.Parameters[48].ParamBitValue).Value;

            EnableBathlevelDetection = originalConfig.EnableBathlevelDetection;

            EnableBathLevelEmfDetection = originalConfig.EnableBathLevelEmfDetection;

            // EmfStartThreshold is overwritten from parameter 263 below, and the later value wins.
            EmfStartThreshold = originalConfig.EmfStartThreshold;
            // All eight EMF window values are copied first, so the conditional block below only
            // has to overwrite them.
            EmfQualityFourHeigth = originalConfig.EmfQualityFourHeigth;
            EmfQualityFourLength = originalConfig.EmfQualityFourLength;
            EmfQualityThreeHeigth = originalConfig.EmfQualityThreeHeigth;
            EmfQualityThreeLength = originalConfig.EmfQualityThreeLength;
            EmfQualityTwoHeigth = originalConfig.EmfQualityTwoHeigth;
            EmfQualityTwoLength = originalConfig.EmfQualityTwoLength;
            EmfQualityOneHeigth = originalConfig.EmfQualityOneHeigth;
            EmfQualityOneLength = originalConfig.EmfQualityOneLength;
            // The preset is not consulted for BathLevelEndTemperature.
            BathLevelEndTemperature = originalConfig.BathLevelEndTemperature;
            // Preset 1 keeps the EMF quality windows of originalConfig. Every other preset takes
            // them from its own parameters.
            if (PresetId != 1)
            {
                // Example: with PresetId 5 this block runs and EmfQualityOneLength becomes the
                // preset's parameter 18, while with PresetId 1 it stays at originalConfig's value.
                EmfQualityFourHeigth = (preset.Parameters[60].ParamDecimalValue).Value;
                EmfQualityFourLength = (preset.Parameters[59].ParamDecimalValue).Value;
                EmfQualityThreeHeigth = (preset.Parameters[58].ParamDecimalValue).Value;
                EmfQualityThreeLength = (preset.Parameters[57].ParamDecimalValue).Value;
                EmfQualityTwoHeigth = (preset.Parameters[56].ParamDecimalValue).Value;
                EmfQualityTwoLength = (preset.Parameters[55].ParamDecimalValue).Value;
                EmfQualityOneHeigth = (preset.Parameters[20].ParamDecimalValue).Value;
                EmfQualityOneLength = (preset.Parameters[18].ParamDecimalValue).Value;
            }

            EmfStartThreshold = (preset.Parameters[263].ParamDecimalValue).Value;
            // The temperature method comes from the preset's parameter 69, while BurnoutId above
            // does not come from the preset.
            TempEvalMethod = (preset.Parameters[69].ParamIntegerValue).Value;
            // The evaluation method is set after PresetId, so the EMF quality flag computed in its
            // setter already sees the new preset.
            EmfEvalMethod = (preset.Parameters[224].ParamIntegerValue).Value;

            // Parameter 23. The setters run no checks, so any relation between this and
            // MaxTempMeasurementTime is left to the validation attributes.
            MaxOxygenMeasurementTime = (preset.Parameters[23].ParamDecimalValue).Value;

            // Through the four combined flags and the conditional relations, this bit selects
            // which timing limits apply to the delays.
            ProportionalTimeEnabled = (preset.Parameters[254].ParamBitValue).Value;

            // The proportional minimum and maximum times and values come from the preset's
            // parameters 245, 244, 253 and 252.
            ProportionalTempMinTime = (preset.Parameters[245].ParamDecimalValue).Value;

            ProportionalTempMaxTime = (preset.Parameters[244].ParamDecimalValue).Value;

            ProportionalTempMinValue = (preset.Parameters[253].ParamDecimalValue).Value;

            ProportionalTempMaxValue = (preset.Parameters[252].ParamDecimalValue).Value;

            // Only the four axis values come from the preset. Colours, labels, the lance values
            // and the X axis settings stay as they were in the cloned display configuration.
            FirstChannelMin = (preset.Parameters[39].ParamDecimalValue).Value;
            FirstChannelMax = (preset.Parameters[40].ParamDecimalValue).Value;
            SecondChannelMin = (preset.Parameters[44].ParamDecimalValue).Value;
            SecondChannelMax = (preset.Parameters[45].ParamDecimalValue).Value;
            // This is a reference copy with no .Value, so a missing text stays null. The
            // IsRequired rule on ApplicationDisplayName then flags it.
            ApplicationDisplayName = (preset.Parameters[35].ParamAlphanumericValue);
            // Parameters 238 and 260 supply the formula number and the burnout flag.
            UsedApplicationFormula = (preset.Parameters[238].ParamIntegerValue).Value;
            EmfSignalFixedInPositiveBurnout = (preset.Parameters[260].ParamBitValue).Value;

            // Parameters 10 and 11 are read only as values here, because the thresholds have no
            // ranges to copy below.
            CeloxEmfMinimumTreshold = (preset.Parameters[10].ParamDecimalValue).Value;
            CeloxEmfMaximumTreshold = (preset.Parameters[11].ParamDecimalValue).Value;

            EmfStartDelay = (preset.Parameters[25].ParamDecimalValue).Value;

            // TempStartThreshold comes from the preset's parameter 7, while
            // BathLevelEndTemperature, which its relation compares against, came from
            // originalConfig above.
            TempStartThreshold = (preset.Parameters[7].ParamDecimalValue).Value;

            //Minimum Maximum Values

            TempStartThresholdMinimum = originalConfig.TempStartThresholdMinimum;
            // Assigning the ranges after the values has no effect on the stored values, because no
            // setter in this class checks a range.
            TempStartThresholdMaximum = originalConfig.TempStartThresholdMaximum;
            TempEvaluationDelayMinimum = originalConfig.TempEvaluationDelayMinimum;
            TempEvaluationDelayMaximum = originalConfig.TempEvaluationDelayMaximum;
            TempQualityFourHeigthMinimum = originalConfig.TempQualityFourHeigthMinimum;
            TempQualityFourHeigthMaximum = originalConfig.TempQualityFourHeigthMaximum;
            TempQualityFourLengthMinimum = originalConfig.TempQualityFourLengthMinimum;
            TempQualityFourLengthMaximum = originalConfig.TempQualityFourLengthMaximum;
            TempQualityThreeHeigthMinimum = originalConfig.TempQualityThreeHeigthMinimum;
            TempQualityThreeHeigthMaximum = originalConfig.TempQualityThreeHeigthMaximum;
            TempQualityThreeLengthMinimum = originalConfig.TempQualityThreeLengthMinimum;
            TempQualityThreeLengthMaximum = originalConfig.TempQualityThreeLengthMaximum;
            TempQualityTwoHeigthMinimum = originalConfig.TempQualityTwoHeigthMinimum;
            TempQualityTwoHeigthMaximum = originalConfig.TempQualityTwoHeigthMaximum;
            TempQualityTwoLengthMinimum = originalConfig.TempQualityTwoLengthMinimum;
            TempQualityTwoLengthMaximum = originalConfig.TempQualityTwoLengthMaximum;
            TempQualityOneHeigthMinimum = originalConfig.TempQualityOneHeigthMinimum;
            TempQualityOneHeigthMaximum = originalConfig.TempQualityOneHeigthMaximum;
            TempQualityOneLengthMinimum = originalConfig.TempQualityOneLengthMinimum;
            TempQualityOneLengthMaximum = originalConfig.TempQualityOneLengthMaximum;
            EmfStartThresholdMinimum = originalConfig.EmfStartThresholdMinimum;
            EmfStartThresholdMaximum = originalConfig.EmfStartThresholdMaximum;
            EmfEvaluationDelayMinimum = originalConfig.EmfEvaluationDelayMinimum;
            EmfEvaluationDelayMaximum = originalConfig.EmfEvaluationDelayMaximum;
            EmfQualityFourHeigthMinimum = originalConfig.EmfQualityFourHeigthMinimum;
            EmfQualityFourHeigthMaximum = originalConfig.EmfQualityFourHeigthMaximum;
            EmfQualityFourLengthMinimum = originalConfig.EmfQualityFourLengthMinimum;
            EmfQualityFourLengthMaximum = originalConfig.EmfQualityFourLengthMaximum;
            EmfQualityThreeHeigthMinimum = originalConfig.EmfQualityThreeHeigthMinimum;
            EmfQualityThreeHeigthMaximum = originalConfig.EmfQualityThreeHeigthMaximum;
            EmfQualityThreeLengthMinimum = originalConfig.EmfQualityThreeLengthMinimum;
            EmfQualityThreeLengthMaximum = originalConfig.EmfQualityThreeLengthMaximum;
            EmfQualityTwoHeigthMinimum = originalConfig.EmfQualityTwoHeigthMinimum;
            EmfQualityTwoHeigthMaximum = originalConfig.EmfQualityTwoHeigthMaximum;
            EmfQualityTwoLengthMinimum = originalConfig.EmfQualityTwoLengthMinimum;
            EmfQualityTwoLengthMaximum = originalConfig.EmfQualityTwoLengthMaximum;
            EmfQualityOneHeigthMinimum = originalConfig.EmfQualityOneHeigthMinimum;
            EmfQualityOneHeigthMaximum = originalConfig.EmfQualityOneHeigthMaximum;
            EmfQualityOneLengthMinimum = originalConfig.EmfQualityOneLengthMinimum;
            EmfQualityOneLengthMaximum = originalConfig.EmfQualityOneLengthMaximum;
            MaxTempMeasurementTimeMinimum = originalConfig.MaxTempMeasurementTimeMinimum;
            MaxTempMeasurementTimeMaximum = originalConfig.MaxTempMeasurementTimeMaximum;
            MaxOxygenMeasurementTimeMinimum = originalConfig.MaxOxygenMeasurementTimeMinimum;
            MaxOxygenMeasurementTimeMaximum = originalConfig.MaxOxygenMeasurementTimeMaximum;
            ProportionalTempMinTimeMinimum = originalConfig.ProportionalTempMinTimeMinimum;
            ProportionalTempMinTimeMaximum = originalConfig.ProportionalTempMinTimeMaximum;
            ProportionalTempMaxTimeMinimum = originalConfig.ProportionalTempMaxTimeMinimum;
            ProportionalTempMaxTimeMaximum = originalConfig.ProportionalTempMaxTimeMaximum;
            ProportionalTempMinValueMinimum = originalConfig.ProportionalTempMinValueMinimum;
            ProportionalTempMinValueMaximum = originalConfig.ProportionalTempMinValueMaximum;
            ProportionalTempMaxValueMinimum = originalConfig.ProportionalTempMaxValueMinimum;
            ProportionalTempMaxValueMaximum = originalConfig.ProportionalTempMaxValueMaximum;
            EmfStartDelayMinimum = originalConfig.EmfStartDelayMinimum;
            EmfStartDelayMaximum = originalConfig.EmfStartDelayMaximum;

            //Default Values

            TempStartThresholdDefault = originalConfig.TempStartThresholdDefault;
            // Each default is an independent copy from originalConfig, and none of them feeds a
            // setter or a derived flag.
            TempEvaluationDelayDefault = originalConfig.TempEvaluationDelayDefault;
            TempQualityFourHeigthDefault = originalConfig.TempQualityFourHeigthDefault;
            TempQualityFourLengthDefault = originalConfig.TempQualityFourLengthDefault;
            TempQualityThreeHeigthDefault = originalConfig.TempQualityThreeHeigthDefault;
            TempQualityThreeLengthDefault = originalConfig.TempQualityThreeLengthDefault;
            TempQualityTwoHeigthDefault = originalConfig.TempQualityTwoHeigthDefault;
            TempQualityTwoLengthDefault = originalConfig.TempQualityTwoLengthDefault;
            TempQualityOneHeigthDefault = originalConfig.TempQualityOneHeigthDefault;
            TempQualityOneLengthDefault = originalConfig.TempQualityOneLengthDefault;
            EmfStartThresholdDefault = originalConfig.EmfStartThresholdDefault;
            EmfEvaluationDelayDefault = originalConfig.EmfEvaluationDelayDefault;
            EmfQualityFourHeigthDefault = originalConfig.EmfQualityFourHeigthDefault;
            EmfQualityFourLengthDefault = originalConfig.EmfQualityFourLengthDefault;
            EmfQualityThreeHeigthDefault = originalConfig.EmfQualityThreeHeigthDefault;
            EmfQualityThreeLengthDefault = originalConfig.EmfQualityThreeLengthDefault;
            EmfQualityTwoHeigthDefault = originalConfig.EmfQualityTwoHeigthDefault;
            EmfQualityTwoLengthDefault = originalConfig.EmfQualityTwoLengthDefault;
            EmfQualityOneHeigthDefault = originalConfig.EmfQualityOneHeigthDefault;
            EmfQualityOneLengthDefault = originalConfig.EmfQualityOneLengthDefault;
            MaxTempMeasurementTimeDefault = originalConfig.MaxTempMeasurementTimeDefault;
            MaxOxygenMeasurementTimeDefault = originalConfig.MaxOxygenMeasurementTimeDefault;
            ProportionalTempMaxTimeDefault = originalConfig.ProportionalTempMaxTimeDefault;
            ProportionalTempMinTimeDefault = originalConfig.ProportionalTempMinTimeDefault;
            ProportionalTempMaxValueDefault = originalConfig.ProportionalTempMaxValueDefault;
            ProportionalTempMinValueDefault = originalConfig.ProportionalTempMinValueDefault;
            EmfStartDelayDefault = originalConfig.EmfStartDelayDefault;

            //Curve Grading allowed if preset is not 1
            CurveGradingAllowed = !(PresetId == 1);

            // Grading starts enabled for every preset except 1, matching CurveGradingAllowed.
            EnableCurveGrading = (PresetId != 1);

            // Example: preset 1 gives false here, and any other id, including 0, gives true.
            ShowMultipleTempChannelQualities = !(PresetId == 1);

            // This runs again because the EmfEvalMethod setter skips the refresh when the preset's
            // method equals the current field value.
            UpdateEMFChannelQualities();
        }

        #endregion Construction

        #region Service Functions

        /// <summary>
        /// This loads all values, ranges and defaults from the shared parameter table and opens an
        /// edit on each parameter used. presetId defaults to 0, which leaves all preset-dependent
        /// flags in their enabled state. Every listed key must exist in the table.
        /// </summary>
        public void BeginEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary, int presetId = 0)
        {
            // Setting PresetId first means every later setter that depends on it, EmfEvalMethod
            // included, already sees the new id. A call with presetId 8 turns off the three
            // allowed flags before any value is read.
            PresetId = presetId;
            // The display configuration is created when absent, since the following lines and the
            // channel properties write into it.
            if (ApplicationDisplayConfiguration == null)
            {
                // Only a missing configuration is replaced. An existing one is reused and
                // overwritten field by field below, so settings not assigned here survive.
                ApplicationDisplayConfiguration = new ApplicationDisplayConfiguration();
            }

            // Parameter 77 is read here, but this method opens no edit on it and EndEdit does not
            // write it back.
            this.BathLevelEndTemperature = paramDictionary[77].ParamDecimalValue.Value;

            // ColorTranslator.FromHtml accepts the colour text stored in the parameter, such as a
            // hex or named colour.
            ApplicationDisplayConfiguration.LeftYColor = ColorTranslator.FromHtml(paramDictionary[42].ParamAlphanumericValue);
            // Parameter 47 holds the right axis colour text, next to parameter 42 for the left
            // axis.
            ApplicationDisplayConfiguration.RightYColor = ColorTranslator.FromHtml(paramDictionary[47].ParamAlphanumericValue);
            // The X axis colour is fixed and not read from the table.
            ApplicationDisplayConfiguration.XColor = Color.FromArgb(238, 113, 0);

            // These writes go straight into the display configuration, bypassing FirstChannelMin
            // and the other channel setters, so no channel notification is raised here.
            ApplicationDisplayConfiguration.LeftYMinValue = paramDictionary[39].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.LeftYMaxValue = paramDictionary[40].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMinValue = paramDictionary[44].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMaxValue = paramDictionary[45].ParamDecimalValue.Value;

            // The lance axis is switched on for every load through this method.
            ApplicationDisplayConfiguration.LanceAxisSupport = true;

            // The lance values come from parameters 274 and 273. This class has no properties of
            // its own for them and writes them back from the display configuration in EndEdit.
            ApplicationDisplayConfiguration.RightYMaxValueLance = paramDictionary[274].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMinValueLance = paramDictionary[273].ParamDecimalValue.Value;

            // The X axis range comes from parameters 36 and 37, which EndEdit also writes back.
            ApplicationDisplayConfiguration.XMinValue = paramDictionary[36].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.XMaxValue = paramDictionary[37].ParamDecimalValue.Value;

            // All three axes are marked as used on every load, whatever the table holds.
            ApplicationDisplayConfiguration.LeftYUsed = true;
            ApplicationDisplayConfiguration.RightYUsed = true;
            ApplicationDisplayConfiguration.XUsed = true;

            ApplicationDisplayConfiguration.LeftYMinLabel = paramDictionary[38].ParamAlphanumericValue;
            // Min and max labels share one parameter per axis.
            ApplicationDisplayConfiguration.LeftYMaxLabel = paramDictionary[38].ParamAlphanumericValue;
            // Parameter 43 serves both labels of the right axis, as 38 does for the left.
            ApplicationDisplayConfiguration.RightYMinLabel = paramDictionary[43].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.RightYMaxLabel = paramDictionary[43].ParamAlphanumericValue;

            // The axis ranges and defaults come from the parameter metadata, not from the current
            // values.
            ApplicationDisplayConfiguration.LeftYMinValueMaximum = paramDictionary[39].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMinValueMinimum = paramDictionary[39].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMinValueDefault = paramDictionary[39].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMaximum = paramDictionary[40].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMinimum = paramDictionary[40].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueDefault = paramDictionary[40].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.RightYMinValueMaximum = paramDictionary[44].MaximumValue;
            ApplicationDisplayConfiguration.RightYMinValueMinimum = paramDictionary[44].MinimumValue;
            ApplicationDisplayConfiguration.RightYMinValueDefault = paramDictionary[44].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.RightYMaxValueMaximum = paramDictionary[45].MaximumValue;
            ApplicationDisplayConfiguration.RightYMaxValueMinimum = paramDictionary[45].MinimumValue;
            ApplicationDisplayConfiguration.RightYMaxValueDefault = paramDictionary[45].DefaultParamDecimalValue;

            // The lance ranges and defaults come from parameters 273 and 274, in the same way as
            // the main axes.
            ApplicationDisplayConfiguration.RightYMinValueLanceMaximum = paramDictionary[273].MaximumValue;
            ApplicationDisplayConfiguration.RightYMinValueLanceMinimum = paramDictionary[273].MinimumValue;
            ApplicationDisplayConfiguration.RightYMinValueLanceDefault = paramDictionary[273].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.RightYMaxValueLanceMaximum = paramDictionary[274].MaximumValue;
            ApplicationDisplayConfiguration.RightYMaxValueLanceMinimum = paramDictionary[274].MinimumValue;
            ApplicationDisplayConfiguration.RightYMaxValueLanceDefault = paramDictionary[274].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.XMinValueMaximum = paramDictionary[36].MaximumValue;
            ApplicationDisplayConfiguration.XMinValueMinimum = paramDictionary[36].MinimumValue;
            // DefaultParamDecimalValue is passed on without .Value here, unlike the other defaults
            // in this method.
            ApplicationDisplayConfiguration.XMinValueDefault = paramDictionary[36].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.XMaxValueMaximum = paramDictionary[37].MaximumValue;
            ApplicationDisplayConfiguration.XMaxValueMinimum = paramDictionary[37].MinimumValue;
            ApplicationDisplayConfiguration.XMaxValueDefault = paramDictionary[37].DefaultParamDecimalValue;

            // LeftYMinValue
            paramDictionary[39].BeginEdit();
            // LeftYMaxValue
            paramDictionary[40].BeginEdit();
            // RightYMinValue
            paramDictionary[44].BeginEdit();
            // RightYMaxValue
            paramDictionary[45].BeginEdit();
            // XMinValue
            paramDictionary[36].BeginEdit();
            // XMaxValue
            paramDictionary[37].BeginEdit();

            //Minimum Maximum Values

            TCtypeId = (paramDictionary[64].ParamIntegerValue).Value;
            // From here on, each value is loaded together with its range and default from the same
            // parameter entry. For example, parameter 7 supplies TempStartThreshold and its
            // minimum, maximum and default.
            TempScaleId = (paramDictionary[65].ParamIntegerValue).Value;
            // Unlike the preset constructor, this method takes BurnoutId from the table.
            BurnoutId = (paramDictionary[66].ParamIntegerValue).Value;
            TempEvalMethod = (paramDictionary[69].ParamIntegerValue).Value;
            TempStartThreshold = (paramDictionary[7].ParamDecimalValue).Value;
            // Ranges come from MinimumValue and MaximumValue without .Value, while the default
            // goes through .Value and so needs a stored default in parameter 7.
            TempStartThresholdMinimum = (paramDictionary[7].MinimumValue);
            TempStartThresholdMaximum = (paramDictionary[7].MaximumValue);
            TempStartThresholdDefault = (paramDictionary[7].DefaultParamDecimalValue).Value;
            // TempEvaluationDelay uses parameter 27, which the preset constructor never reads.
            TempEvaluationDelay = (paramDictionary[27].ParamDecimalValue).Value;
            TempEvaluationDelayMinimum = (paramDictionary[27].MinimumValue);
            TempEvaluationDelayMaximum = (paramDictionary[27].MaximumValue);
            TempEvaluationDelayDefault = (paramDictionary[27].DefaultParamDecimalValue).Value;
            TempQualityFourHeigth = (paramDictionary[54].ParamDecimalValue).Value;
            TempQualityFourHeigthMinimum = (paramDictionary[54].MinimumValue);
            TempQualityFourHeigthMaximum = (paramDictionary[54].MaximumValue);
            TempQualityFourHeigthDefault = (paramDictionary[54].DefaultParamDecimalValue).Value;
            TempQualityFourLength = (paramDictionary[53].ParamDecimalValue).Value;
            TempQualityFourLengthMinimum = (paramDictionary[53].MinimumValue);
            TempQualityFourLengthMaximum = (paramDictionary[53].MaximumValue);
            TempQualityFourLengthDefault = (paramDictionary[53].DefaultParamDecimalValue).Value;
            TempQualityThreeHeigth = (paramDictionary[52].ParamDecimalValue).Value;
            TempQualityThreeHeigthMinimum = (paramDictionary[52].MinimumValue);
            TempQualityThreeHeigthMaximum = (paramDictionary[52].MaximumValue);
            TempQualityThreeHeigthDefault = (paramDictionary[52].DefaultParamDecimalValue).Value;
            TempQualityThreeLength = (paramDictionary[51].ParamDecimalValue).Value;
            TempQualityThreeLengthMinimum = (paramDictionary[51].MinimumValue);
            TempQualityThreeLengthMaximum = (paramDictionary[51].MaximumValue);
            TempQualityThreeLengthDefault = (paramDictionary[51].DefaultParamDecimalValue).Value;
            TempQualityTwoHeigth = (paramDictionary[50].ParamDecimalValue).Value;
            TempQualityTwoHeigthMinimum = (paramDictionary[50].MinimumValue);
            TempQualityTwoHeigthMaximum = (paramDictionary[50].MaximumValue);
            TempQualityTwoHeigthDefault = (paramDictionary[50].DefaultParamDecimalValue).Value;
            TempQualityTwoLength = (paramDictionary[49].ParamDecimalValue).Value;
            TempQualityTwoLengthMinimum = (paramDictionary[49].MinimumValue);
            TempQualityTwoLengthMaximum = (paramDictionary[49].MaximumValue);
            TempQualityTwoLengthDefault = (paramDictionary[49].DefaultParamDecimalValue).Value;
            TempQualityOneHeigth = (paramDictionary[19].ParamDecimalValue).Value;
            TempQualityOneHeigthMinimum = (paramDictionary[19].MinimumValue);
            TempQualityOneHeigthMaximum = (paramDictionary[19].MaximumValue);
            TempQualityOneHeigthDefault = (paramDictionary[19].DefaultParamDecimalValue).Value;
            TempQualityOneLength = (paramDictionary[17].ParamDecimalValue).Value;
            TempQualityOneLengthMinimum = (paramDictionary[17].MinimumValue);
            TempQualityOneLengthMaximum = (paramDictionary[17].MaximumValue);
            TempQualityOneLengthDefault = (paramDictionary[17].DefaultParamDecimalValue).Value;
            // PresetId was set at the top of this method, so the refresh inside this setter uses
            // the new preset.
            EmfEvalMethod = (paramDictionary[224].ParamIntegerValue).Value;
            // Parameter 263 supplies the EMF start threshold together with its range and default.
            EmfStartThreshold = (paramDictionary[263].ParamDecimalValue).Value;
            EmfStartThresholdMinimum = (paramDictionary[263].MinimumValue);
            EmfStartThresholdMaximum = (paramDictionary[263].MaximumValue);
            EmfStartThresholdDefault = (paramDictionary[263].DefaultParamDecimalValue).Value;
            // The thresholds from parameters 10 and 11 are loaded without ranges or defaults.
            CeloxEmfMinimumTreshold = (paramDictionary[10].ParamDecimalValue).Value;
            CeloxEmfMaximumTreshold = (paramDictionary[11].ParamDecimalValue).Value;
            // Parameter 28 supplies the EMF evaluation delay together with its range and default.
            EmfEvaluationDelay = (paramDictionary[28].ParamDecimalValue).Value;
            EmfEvaluationDelayMinimum = (paramDictionary[28].MinimumValue);
            EmfEvaluationDelayMaximum = (paramDictionary[28].MaximumValue);
            EmfEvaluationDelayDefault = (paramDictionary[28].DefaultParamDecimalValue).Value;
            EmfQualityFourHeigth = (paramDictionary[60].ParamDecimalValue).Value;
            EmfQualityFourHeigthMinimum = (paramDictionary[60].MinimumValue);
            EmfQualityFourHeigthMaximum = (paramDictionary[60].MaximumValue);
            EmfQualityFourHeigthDefault = (paramDictionary[60].DefaultParamDecimalValue).Value;
            EmfQualityFourLength = (paramDictionary[59].ParamDecimalValue).Value;
            EmfQualityFourLengthMinimum = (paramDictionary[59].MinimumValue);
            EmfQualityFourLengthMaximum = (paramDictionary[59].MaximumValue);
            EmfQualityFourLengthDefault = (paramDictionary[59].DefaultParamDecimalValue).Value;
            EmfQualityThreeHeigth = (paramDictionary[58].ParamDecimalValue).Value;
            EmfQualityThreeHeigthMinimum = (paramDictionary[58].MinimumValue);
            EmfQualityThreeHeigthMaximum = (paramDictionary[58].MaximumValue);
            EmfQualityThreeHeigthDefault = (paramDictionary[58].DefaultParamDecimalValue).Value;
            EmfQualityThreeLength = (paramDictionary[57].ParamDecimalValue).Value;
            EmfQualityThreeLengthMinimum = (paramDictionary[57].MinimumValue);
            EmfQualityThreeLengthMaximum = (paramDictionary[57].MaximumValue);
            EmfQualityThreeLengthDefault = (paramDictionary[57].DefaultParamDecimalValue).Value;
            EmfQualityTwoHeigth = (paramDictionary[56].ParamDecimalValue).Value;
            EmfQualityTwoHeigthMinimum = (paramDictionary[56].MinimumValue);
            EmfQualityTwoHeigthMaximum = (paramDictionary[56].MaximumValue);
            EmfQualityTwoHeigthDefault = (paramDictionary[56].DefaultParamDecimalValue).Value;
            EmfQualityTwoLength = (paramDictionary[55].ParamDecimalValue).Value;
            EmfQualityTwoLengthMinimum = (paramDictionary[55].MinimumValue);
            EmfQualityTwoLengthMaximum = (paramDictionary[55].MaximumValue);
            EmfQualityTwoLengthDefault = (paramDictionary[55].DefaultParamDecimalValue).Value;
            EmfQualityOneHeigth = (paramDictionary[20].ParamDecimalValue).Value;
            EmfQualityOneHeigthMinimum = (paramDictionary[20].MinimumValue);
            EmfQualityOneHeigthMaximum = (paramDictionary[20].MaximumValue);
            EmfQualityOneHeigthDefault = (paramDictionary[20].DefaultParamDecimalValue).Value;
            EmfQualityOneLength = (paramDictionary[18].ParamDecimalValue).Value;
            EmfQualityOneLengthMinimum = (paramDictionary[18].MinimumValue);
            EmfQualityOneLengthMaximum = (paramDictionary[18].MaximumValue);
            EmfQualityOneLengthDefault = (paramDictionary[18].DefaultParamDecimalValue).Value;
            // Parameter 24, followed by parameter 23 for the oxygen time, each with its range and
            // default.
            MaxTempMeasurementTime = (paramDictionary[24].ParamDecimalValue).Value;
            MaxTempMeasurementTimeMinimum = (paramDictionary[24].MinimumValue);
            MaxTempMeasurementTimeMaximum = (paramDictionary[24].MaximumValue);
            MaxTempMeasurementTimeDefault = (paramDictionary[24].DefaultParamDecimalValue).Value;
            MaxOxygenMeasurementTime = (paramDictionary[23].ParamDecimalValue).Value;
            MaxOxygenMeasurementTimeMinimum = (paramDictionary[23].MinimumValue);
            MaxOxygenMeasurementTimeMaximum = (paramDictionary[23].MaximumValue);
            MaxOxygenMeasurementTimeDefault = (paramDictionary[23].DefaultParamDecimalValue).Value;
            // The proportional limits come from parameters 245, 244, 253 and 252, each with its
            // own range and default.
            ProportionalTempMinTime = (paramDictionary[245].ParamDecimalValue).Value;
            ProportionalTempMinTimeMinimum = (paramDictionary[245].MinimumValue);
            ProportionalTempMinTimeMaximum = (paramDictionary[245].MaximumValue);
            ProportionalTempMinTimeDefault = (paramDictionary[245].DefaultParamDecimalValue).Value;
            ProportionalTempMaxTime = (paramDictionary[244].ParamDecimalValue).Value;
            ProportionalTempMaxTimeMinimum = (paramDictionary[244].MinimumValue);
            ProportionalTempMaxTimeMaximum = (paramDictionary[244].MaximumValue);
            ProportionalTempMaxTimeDefault = (paramDictionary[244].DefaultParamDecimalValue).Value;
            ProportionalTempMinValue = (paramDictionary[253].ParamDecimalValue).Value;
            ProportionalTempMinValueMinimum = (paramDictionary[253].MinimumValue);
            ProportionalTempMinValueMaximum = (paramDictionary[253].MaximumValue);
            ProportionalTempMinValueDefault = (paramDictionary[253].DefaultParamDecimalValue).Value;
            ProportionalTempMaxValue = (paramDictionary[252].ParamDecimalValue).Value;
            ProportionalTempMaxValueMinimum = (paramDictionary[252].MinimumValue);
            ProportionalTempMaxValueMaximum = (paramDictionary[252].MaximumValue);
            ProportionalTempMaxValueDefault = (paramDictionary[252].DefaultParamDecimalValue).Value;
            // The proportional time switch is loaded after the four proportional limits. No setter
            // here depends on that order.
            ProportionalTimeEnabled = (paramDictionary[254].ParamBitValue).Value;
            EmfStartDelay = (paramDictionary[25].ParamDecimalValue).Value;
            EmfStartDelayMinimum = (paramDictionary[25].MinimumValue);
            EmfStartDelayMaximum = (paramDictionary[25].MaximumValue);
            EmfStartDelayDefault = (paramDictionary[25].DefaultParamDecimalValue).Value;
            // Parameters 221 and 74 hold the curve grading switch and the bath level switch.
            EnableCurveGrading = (paramDictionary[221].ParamBitValue).Value;
            EnableBathlevelDetection = (paramDictionary[74].ParamBitValue).Value;

            EnableBathLevelEmfDetection = (paramDictionary[272].ParamBitValue).Value;
            // CurveGradingAllowed comes from the table here, while the constructor derives it from
            // the preset id.
            CurveGradingAllowed = paramDictionary[235].ParamBitValue.Value;

            // These values were already written into the display configuration above. The setters
            // compare before writing, so these lines change nothing unless that configuration is
            // replaced in between.
            FirstChannelMin = ApplicationDisplayConfiguration.LeftYMinValue;

            FirstChannelMax = ApplicationDisplayConfiguration.LeftYMaxValue;

            SecondChannelMin = ApplicationDisplayConfiguration.RightYMinValue;

            SecondChannelMax = ApplicationDisplayConfiguration.RightYMaxValue;

            // Parameter 35 is copied by reference, as in the constructor, so a null text stays
            // null.
            ApplicationDisplayName = (paramDictionary[35].ParamAlphanumericValue);
            UsedApplicationFormula = (paramDictionary[238].ParamIntegerValue).Value;
            UseFixedMeasurement = (paramDictionary[48].ParamBitValue).Value;
            EmfSignalFixedInPositiveBurnout = (paramDictionary[260].ParamBitValue).Value;

            //This parameters match the parameter object

            paramDictionary[64].BeginEdit();
            // The edits on these entries are opened only after the values are read. EndEdit later
            // writes into these same keys before closing them.
            paramDictionary[65].BeginEdit();
            paramDictionary[66].BeginEdit();
            paramDictionary[69].BeginEdit();
            paramDictionary[7].BeginEdit();
            paramDictionary[27].BeginEdit();
            paramDictionary[54].BeginEdit();
            paramDictionary[53].BeginEdit();
            paramDictionary[52].BeginEdit();
            paramDictionary[51].BeginEdit();
            paramDictionary[50].BeginEdit();
            paramDictionary[49].BeginEdit();
            paramDictionary[19].BeginEdit();
            paramDictionary[17].BeginEdit();
            // Parameter 224, the EMF method, is opened for edit together with the other EMF
            // entries.
            paramDictionary[224].BeginEdit();
            paramDictionary[10].BeginEdit();
            paramDictionary[28].BeginEdit();
            paramDictionary[60].BeginEdit();
            paramDictionary[59].BeginEdit();
            paramDictionary[58].BeginEdit();
            paramDictionary[57].BeginEdit();
            paramDictionary[56].BeginEdit();
            paramDictionary[55].BeginEdit();
            paramDictionary[20].BeginEdit();
            paramDictionary[18].BeginEdit();
            paramDictionary[24].BeginEdit();
            paramDictionary[23].BeginEdit();
            paramDictionary[25].BeginEdit();
            paramDictionary[221].BeginEdit();
            paramDictionary[74].BeginEdit();
            paramDictionary[235].BeginEdit();

            paramDictionary[35].BeginEdit(); //Display String --> Display-Name Text

            // The formula number and the fixed measurement switch are opened last, together with
            // the two thresholds.
            paramDictionary[238].BeginEdit(); //UsedApplicationFormula
            paramDictionary[48].BeginEdit(); //UseFixedMeasurement
            paramDictionary[10].BeginEdit(); //Used celox min threshold
            paramDictionary[11].BeginEdit(); //Used celox max threshold

            // This is derived from PresetId as in the constructor and is not read from the table.
            ShowMultipleTempChannelQualities = !(PresetId == 1);

            // This runs once more in case EmfEvalMethod was unchanged and its setter skipped the
            // refresh.
            UpdateEMFChannelQualities();

            // The object's own edit starts only after all values are loaded.
            BeginEdit();
        }

        /// <summary>
        /// This writes every edited value back into the table, then closes the edit of each
        /// parameter. The values must be assigned before the parameter EndEdit calls so that they
        /// are part of the committed state.
        /// </summary>
        public void EndEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // The axis values are read from the display configuration, which FirstChannelMin and
            // the other channel properties write to.
            paramDictionary[39].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMinValue;
            paramDictionary[40].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMaxValue;
            paramDictionary[44].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMinValue;
            paramDictionary[45].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMaxValue;
            // The lance and X axis values are written back from the display configuration, because
            // this class has no properties of its own for them.
            paramDictionary[273].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMinValueLance;
            paramDictionary[274].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMaxValueLance;
            paramDictionary[36].ParamDecimalValue = ApplicationDisplayConfiguration.XMinValue;
            paramDictionary[37].ParamDecimalValue = ApplicationDisplayConfiguration.XMaxValue;

            // Identifiers go to ParamIntegerValue, decimals to ParamDecimalValue and switches to
            // ParamBitValue, matching the types BeginEdit read.
            paramDictionary[64].ParamIntegerValue = TCtypeId;
            paramDictionary[65].ParamIntegerValue = TempScaleId;
            paramDictionary[66].ParamIntegerValue = BurnoutId;
            paramDictionary[69].ParamIntegerValue = TempEvalMethod;
            paramDictionary[7].ParamDecimalValue = TempStartThreshold;
            paramDictionary[27].ParamDecimalValue = TempEvaluationDelay;
            paramDictionary[54].ParamDecimalValue = TempQualityFourHeigth;
            paramDictionary[53].ParamDecimalValue = TempQualityFourLength;
            paramDictionary[52].ParamDecimalValue = TempQualityThreeHeigth;
            paramDictionary[51].ParamDecimalValue = TempQualityThreeLength;
            paramDictionary[50].ParamDecimalValue = TempQualityTwoHeigth;
            paramDictionary[49].ParamDecimalValue = TempQualityTwoLength;
            paramDictionary[19].ParamDecimalValue = TempQualityOneHeigth;
            paramDictionary[17].ParamDecimalValue = TempQualityOneLength;
            // The EMF method returns to parameter 224, followed by the EMF start threshold and the
            // two thresholds.
            paramDictionary[224].ParamIntegerValue = EmfEvalMethod;
            paramDictionary[263].ParamDecimalValue = EmfStartThreshold;
            paramDictionary[10].ParamDecimalValue = CeloxEmfMinimumTreshold;
            paramDictionary[11].ParamDecimalValue = CeloxEmfMaximumTreshold;
            paramDictionary[28].ParamDecimalValue = EmfEvaluationDelay;
            paramDictionary[60].ParamDecimalValue = EmfQualityFourHeigth;
            paramDictionary[59].ParamDecimalValue = EmfQualityFourLength;
            paramDictionary[58].ParamDecimalValue = EmfQualityThreeHeigth;
            paramDictionary[57].ParamDecimalValue = EmfQualityThreeLength;
            paramDictionary[56].ParamDecimalValue = EmfQualityTwoHeigth;
            paramDictionary[55].ParamDecimalValue = EmfQualityTwoLength;
            paramDictionary[20].ParamDecimalValue = EmfQualityOneHeigth;
            paramDictionary[18].ParamDecimalValue = EmfQualityOneLength;
            paramDictionary[24].ParamDecimalValue = MaxTempMeasurementTime;
            paramDictionary[23].ParamDecimalValue = MaxOxygenMeasurementTime;
            paramDictionary[245].ParamDecimalValue = ProportionalTempMinTime;
            paramDictionary[244].ParamDecimalValue = ProportionalTempMaxTime;
            paramDictionary[253].ParamDecimalValue = ProportionalTempMinValue;
            paramDictionary[252].ParamDecimalValue = ProportionalTempMaxValue;
            // The proportional time switch is written back to parameter 254.
            paramDictionary[254].ParamBitValue = ProportionalTimeEnabled;
            paramDictionary[25].ParamDecimalValue = EmfStartDelay;
            paramDictionary[221].ParamBitValue = EnableCurveGrading;
            paramDictionary[74].ParamBitValue = EnableBathlevelDetection;
            paramDictionary[272].ParamBitValue = EnableBathLevelEmfDetection;
            // CurveGradingAllowed is written back to parameter 235, so a value derived by the
            // preset constructor reaches the table here.
            paramDictionary[235].ParamBitValue = CurveGradingAllowed;
            paramDictionary[48].ParamBitValue = UseFixedMeasurement;
            paramDictionary[260].ParamBitValue = EmfSignalFixedInPositiveBurnout;
            // The display name is stored as text in parameter 35, and a null name is assigned
            // unchanged.
            paramDictionary[35].ParamAlphanumericValue = ApplicationDisplayName;
            paramDictionary[238].ParamIntegerValue = UsedApplicationFormula;

            // The edits are closed only after all values above are written back.
            paramDictionary[64].EndEdit();
            paramDictionary[65].EndEdit();
            paramDictionary[66].EndEdit();
            paramDictionary[69].EndEdit();
            paramDictionary[7].EndEdit();
            paramDictionary[27].EndEdit();
            paramDictionary[54].EndEdit();
            paramDictionary[53].EndEdit();
            paramDictionary[52].EndEdit();
            paramDictionary[51].EndEdit();
            paramDictionary[50].EndEdit();
            paramDictionary[49].EndEdit();
            paramDictionary[19].EndEdit();
            paramDictionary[17].EndEdit();
            paramDictionary[224].EndEdit();
            paramDictionary[10].EndEdit();
            paramDictionary[28].EndEdit();
            paramDictionary[60].EndEdit();
            paramDictionary[59].EndEdit();
            paramDictionary[58].EndEdit();
            paramDictionary[57].EndEdit();
            paramDictionary[56].EndEdit();
            paramDictionary[55].EndEdit();
            paramDictionary[20].EndEdit();
            paramDictionary[18].EndEdit();
            paramDictionary[24].EndEdit();
            paramDictionary[23].EndEdit();
            paramDictionary[25].EndEdit();
            paramDictionary[221].EndEdit();
            paramDictionary[74].EndEdit();
            paramDictionary[235].EndEdit();
            // The chart axis entries are closed after the settings entries. Every entry was
            // written above before any of them is closed.
            paramDictionary[39].EndEdit();
            paramDictionary[40].EndEdit();
            paramDictionary[44].EndEdit();
            paramDictionary[45].EndEdit();
            paramDictionary[273].EndEdit();
            paramDictionary[274].EndEdit();
            paramDictionary[36].EndEdit();
            paramDictionary[37].EndEdit();
            paramDictionary[35].EndEdit(); //Display String --> Display-Name Text
            paramDictionary[238].EndEdit();
            paramDictionary[48].EndEdit();
            paramDictionary[10].EndEdit(); //Used celox min threshold
            paramDictionary[11].EndEdit(); //Used celox max threshold

            // The object's own edit is closed last, after the table is updated.
            EndEdit();
        }

        /// <summary>
        /// This reverts the parameters in the table first and then this object's own edit.
        /// </summary>
        public void CancelEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // The chart axis entries, including the lance ones, are cancelled first, and the
            // settings entries follow.
            paramDictionary[39].CancelEdit();
            paramDictionary[40].CancelEdit();
            paramDictionary[44].CancelEdit();
            paramDictionary[45].CancelEdit();
            paramDictionary[273].CancelEdit();
            paramDictionary[274].CancelEdit();
            paramDictionary[36].CancelEdit();
            paramDictionary[37].CancelEdit();

            paramDictionary[64].CancelEdit();
            paramDictionary[65].CancelEdit();
            paramDictionary[66].CancelEdit();
            paramDictionary[69].CancelEdit();
            paramDictionary[7].CancelEdit();
            paramDictionary[27].CancelEdit();
            paramDictionary[54].CancelEdit();
            paramDictionary[53].CancelEdit();
            paramDictionary[52].CancelEdit();
            paramDictionary[51].CancelEdit();
            paramDictionary[50].CancelEdit();
            paramDictionary[49].CancelEdit();
            paramDictionary[19].CancelEdit();
            paramDictionary[17].CancelEdit();
            paramDictionary[224].CancelEdit();
            paramDictionary[10].CancelEdit();
            paramDictionary[28].CancelEdit();
            paramDictionary[60].CancelEdit();
            paramDictionary[59].CancelEdit();
            paramDictionary[58].CancelEdit();
            paramDictionary[57].CancelEdit();
            paramDictionary[56].CancelEdit();
            paramDictionary[55].CancelEdit();
            paramDictionary[20].CancelEdit();
            paramDictionary[18].CancelEdit();
            paramDictionary[24].CancelEdit();
            paramDictionary[23].CancelEdit();
            paramDictionary[254].CancelEdit();
            paramDictionary[25].CancelEdit();
            paramDictionary[221].CancelEdit();
            paramDictionary[74].CancelEdit();
            paramDictionary[235].CancelEdit();
            paramDictionary[35].CancelEdit(); //Display String --> Display-Name Text
            paramDictionary[238].CancelEdit();
            paramDictionary[48].CancelEdit();
            paramDictionary[10].CancelEdit(); //Used celox min threshold
            paramDictionary[11].CancelEdit(); //Used celox max threshold

            // This method reloads no property of this object from the table. Reverting the
            // object's own values is left to the inherited CancelEdit.
            CancelEdit();
        }

        /// <summary>
        /// The copy is built through the property setters. Order inside the initializer matters:
        /// ApplicationDisplayConfiguration is set before the channel properties that write into it,
        /// and PresetId before EmfEvalMethod. ShowMultipleEMFChannelQualities is copied after
        /// EmfEvalMethod, so the copied value replaces the one the setter derived.
        /// </summary>
        public object Clone()
        {
            // The parameterless constructor builds the copy, and every assignment below goes
            // through the setters, so notifications and the EmfEvalMethod refresh run on the new
            // object. ProportionalTimeBasedAllowed and the two bath level flags are not listed,
            // because the copy gets them from its own PresetId setter. The copy receives the
            // result of ApplicationDisplayConfiguration.Clone() rather than the same reference.
            CeloxOxygenConfiguration clone = new CeloxOxygenConfiguration
            {
                BathLevelEndTemperature = this.BathLevelEndTemperature,

                PresetName = this.PresetName,
                PresetId = this.PresetId,
                ApplicationDisplayConfiguration = (ApplicationDisplayConfiguration)ApplicationDisplayConfiguration.Clone(),
                TCtypeId = this.TCtypeId,
                TempScaleId = this.TempScaleId,
                BurnoutId = this.BurnoutId,
                TempStartThreshold = this.TempStartThreshold,
                TempEvaluationDelay = this.TempEvaluationDelay,
                TempQualityFourHeigth = this.TempQualityFourHeigth,
                TempQualityFourLength = this.TempQualityFourLength,
                TempQualityThreeHeigth = this.TempQualityThreeHeigth,
                TempQualityThreeLength = this.TempQualityThreeLength,
                TempQualityTwoHeigth = this.TempQualityTwoHeigth,
                TempQualityTwoLength = this.TempQualityTwoLength,
                TempQualityOneHeigth = this.TempQualityOneHeigth,
                TempQualityOneLength = this.TempQualityOneLength,
                EmfStartThreshold = this.EmfStartThreshold,
                UseFixedMeasurement = this.UseFixedMeasurement,
                CeloxEmfMinimumTreshold = this.CeloxEmfMinimumTreshold,
                CeloxEmfMaximumTreshold = this.CeloxEmfMaximumTreshold,
                EmfEvaluationDelay = this.EmfEvaluationDelay,
                EmfQualityFourHeigth = this.EmfQualityFourHeigth,
                EmfQualityFourLength = this.EmfQualityFourLength,
                EmfQualityThreeHeigth = this.EmfQualityThreeHeigth,
                EmfQualityThreeLength = this.EmfQualityThreeLength,
                EmfQualityTwoHeigth = this.EmfQualityTwoHeigth,
                EmfQualityTwoLength = this.EmfQualityTwoLength,
                EmfQualityOneHeigth = this.EmfQualityOneHeigth,
                EmfQualityOneLength = this.EmfQualityOneLength,
                MaxTempMeasurementTime = this.MaxTempMeasurementTime,
                EmfStartDelay = this.EmfStartDelay,
                EnableBathlevelDetection = this.EnableBathlevelDetection,
                EnableBathLevelEmfDetection = this.EnableBathLevelEmfDetection,
                TempEvalMethod = this.TempEvalMethod,
                EmfEvalMethod = this.EmfEvalMethod,
                MaxOxygenMeasurementTime = this.MaxOxygenMeasurementTime,
                ProportionalTempMinTime = this.ProportionalTempMinTime,
                ProportionalTempMaxTime = this.ProportionalTempMaxTime,
                ProportionalTempMinValue = this.ProportionalTempMinValue,
                ProportionalTempMaxValue = this.ProportionalTempMaxValue,
                ProportionalTimeEnabled = this.ProportionalTimeEnabled,
                FirstChannelMin = this.FirstChannelMin,
                FirstChannelMax = this.FirstChannelMax,
                SecondChannelMin = this.SecondChannelMin,
                SecondChannelMax = this.SecondChannelMax,
                ApplicationDisplayName = this.ApplicationDisplayName,
                UsedApplicationFormula = this.UsedApplicationFormula,

                TempStartThresholdMinimum = this.TempStartThresholdMinimum,
                TempStartThresholdMaximum = this.TempStartThresholdMaximum,
                TempEvaluationDelayMinimum = this.TempEvaluationDelayMinimum,
                TempEvaluationDelayMaximum = this.TempEvaluationDelayMaximum,
                TempQualityFourHeigthMinimum = this.TempQualityFourHeigthMinimum,
                TempQualityFourHeigthMaximum = this.TempQualityFourHeigthMaximum,
                TempQualityFourLengthMinimum = this.TempQualityFourLengthMinimum,
                TempQualityFourLengthMaximum = this.TempQualityFourLengthMaximum,
                TempQualityThreeHeigthMinimum = this.TempQualityThreeHeigthMinimum,
                TempQualityThreeHeigthMaximum = this.TempQualityThreeHeigthMaximum,
                TempQualityThreeLengthMinimum = this.TempQualityThreeLengthMinimum,
                TempQualityThreeLengthMaximum = this.TempQualityThreeLengthMaximum,
                TempQualityTwoHeigthMinimum = this.TempQualityTwoHeigthMinimum,
                TempQualityTwoHeigthMaximum = this.TempQualityTwoHeigthMaximum,
                TempQualityTwoLengthMinimum = this.TempQualityTwoLengthMinimum,
                TempQualityTwoLengthMaximum = this.TempQualityTwoLengthMaximum,
                TempQualityOneHeigthMinimum = this.TempQualityOneHeigthMinimum,
                TempQualityOneHeigthMaximum = this.TempQualityOneHeigthMaximum,
                TempQualityOneLengthMinimum = this.TempQualityOneLengthMinimum,
                TempQualityOneLengthMaximum = this.TempQualityOneLengthMaximum,
                EmfStartThresholdMinimum = this.EmfStartThresholdMinimum,
                EmfStartThresholdMaximum = this.EmfStartThresholdMaximum,
                EmfEvaluationDelayMinimum = this.EmfEvaluationDelayMinimum,
                EmfEvaluationDelayMaximum = this.EmfEvaluationDelayMaximum,
                EmfQualityFourHeigthMinimum = this.EmfQualityFourHeigthMinimum,
                EmfQualityFourHeigthMaximum = this.EmfQualityFourHeigthMaximum,
                EmfQualityFourLengthMinimum = this.EmfQualityFourLengthMinimum,
                EmfQualityFourLengthMaximum = this.EmfQualityFourLengthMaximum,
                EmfQualityThreeHeigthMinimum = this.EmfQualityThreeHeigthMinimum,
                EmfQualityThreeHeigthMaximum = this.EmfQualityThreeHeigthMaximum,
                EmfQualityThreeLengthMinimum = this.EmfQualityThreeLengthMinimum,
                EmfQualityThreeLengthMaximum = this.EmfQualityThreeLengthMaximum,
                EmfQualityTwoHeigthMinimum = this.EmfQualityTwoHeigthMinimum,
                EmfQualityTwoHeigthMaximum = this.EmfQualityTwoHeigthMaximum,
                EmfQualityTwoLengthMinimum = this.EmfQualityTwoLengthMinimum,
                EmfQualityTwoLengthMaximum = this.EmfQualityTwoLengthMaximum,
                EmfQualityOneHeigthMinimum = this.EmfQualityOneHeigthMinimum,
                EmfQualityOneHeigthMaximum = this.EmfQualityOneHeigthMaximum,
                EmfQualityOneLengthMinimum = this.EmfQualityOneLengthMinimum,
                EmfQualityOneLengthMaximum = this.EmfQualityOneLengthMaximum,
                MaxTempMeasurementTimeMinimum = this.MaxTempMeasurementTimeMinimum,
                MaxTempMeasurementTimeMaximum = this.MaxTempMeasurementTimeMaximum,
                MaxOxygenMeasurementTimeMinimum = this.MaxOxygenMeasurementTimeMinimum,
                MaxOxygenMeasurementTimeMaximum = this.MaxOxygenMeasurementTimeMaximum,
                ProportionalTempMinTimeMinimum = this.ProportionalTempMinTimeMinimum,
                ProportionalTempMaxTimeMinimum = this.ProportionalTempMaxTimeMinimum,
                ProportionalTempMinValueMinimum = this.ProportionalTempMinValueMinimum,
                ProportionalTempMaxValueMinimum = this.ProportionalTempMaxValueMinimum,
                ProportionalTempMinTimeMaximum = this.ProportionalTempMinTimeMaximum,
                ProportionalTempMaxTimeMaximum = this.ProportionalTempMaxTimeMaximum,
                ProportionalTempMinValueMaximum = this.ProportionalTempMinValueMaximum,
                ProportionalTempMaxValueMaximum = this.ProportionalTempMaxValueMaximum,
                EmfStartDelayMinimum = this.EmfStartDelayMinimum,
                EmfStartDelayMaximum = this.EmfStartDelayMaximum,

                TempStartThresholdDefault = this.TempStartThresholdDefault,
                TempEvaluationDelayDefault = this.TempEvaluationDelayDefault,
                TempQualityFourHeigthDefault = this.TempQualityFourHeigthDefault,
                TempQualityFourLengthDefault = this.TempQualityFourLengthDefault,
                TempQualityThreeHeigthDefault = this.TempQualityThreeHeigthDefault,
                TempQualityThreeLengthDefault = this.TempQualityThreeLengthDefault,
                TempQualityTwoHeigthDefault = this.TempQualityTwoHeigthDefault,
                TempQualityTwoLengthDefault = this.TempQualityTwoLengthDefault,
                TempQualityOneHeigthDefault = this.TempQualityOneHeigthDefault,
                TempQualityOneLengthDefault = this.TempQualityOneLengthDefault,
                EmfStartThresholdDefault = this.EmfStartThresholdDefault,
                EmfEvaluationDelayDefault = this.EmfEvaluationDelayDefault,
                EmfQualityFourHeigthDefault = this.EmfQualityFourHeigthDefault,
                EmfQualityFourLengthDefault = this.EmfQualityFourLengthDefault,
                EmfQualityThreeHeigthDefault = this.EmfQualityThreeHeigthDefault,
                EmfQualityThreeLengthDefault = this.EmfQualityThreeLengthDefault,
                EmfQualityTwoHeigthDefault = this.EmfQualityTwoHeigthDefault,
                EmfQualityTwoLengthDefault = this.EmfQualityTwoLengthDefault,
                EmfQualityOneHeigthDefault = this.EmfQualityOneHeigthDefault,
                EmfQualityOneLengthDefault = this.EmfQualityOneLengthDefault,
                MaxTempMeasurementTimeDefault = this.MaxTempMeasurementTimeDefault,
                MaxOxygenMeasurementTimeDefault = this.MaxOxygenMeasurementTimeDefault,
                ProportionalTempMinTimeDefault = this.ProportionalTempMinTimeDefault,
                ProportionalTempMaxTimeDefault = this.ProportionalTempMaxTimeDefault,
                ProportionalTempMinValueDefault = this.ProportionalTempMinValueDefault,
                ProportionalTempMaxValueDefault = this.ProportionalTempMaxValueDefault,
                EmfStartDelayDefault = this.EmfStartDelayDefault,

                ShowMultipleTempChannelQualities = this.ShowMultipleTempChannelQualities,
                ShowMultipleEMFChannelQualities = this.ShowMultipleEMFChannelQualities,
                CurveGradingAllowed = this.CurveGradingAllowed,
                EnableCurveGrading = this.EnableCurveGrading,

                EmfSignalFixedInPositiveBurnout = this.EmfSignalFixedInPositiveBurnout
            };
            // The copy is handed out already inside an edit, so callers can commit or cancel
            // changes to it.
            clone.BeginEdit();
            // The copy is returned as object, so callers cast it back to CeloxOxygenConfiguration.
            return clone;
        }

        #endregion Service Functions
    }
}
