/*
 * Holds the editable settings of a carbon measurement method and the display ranges of its
 * diagram, and moves them between this object and a dictionary of UsedParameter entries keyed by
 * MethodParameterIds. BeginEdit must run first: it creates ApplicationDisplayConfiguration if
 * needed, copies the values and their bounds out of the dictionary, and opens an edit on each
 * entry it read. EndEdit then writes the edited values back and closes those same entries.
 * CancelEdit closes them without writing anything. Each edited value goes through a setter that
 * raises a change notification only when the value actually differs. Attributes tie values to
 * their bound properties and to each other.
 */
#region Using Directives

using System.Drawing;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.TypesAndConstants;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Class that contains a overview of all possible Layout configuration parameters.
    /// </summary>
    public class CarbonConfiguration : ApplicationConfigurationBase
    {
        #region private data

        /// <summary>
        /// Backing fields for the notifying properties below. They hold 0 or false until BeginEdit
        /// loads them. Because each setter skips equal values, a parameter whose stored value is 0
        /// raises no notification on the first load.
        /// </summary>
        private int _tcTypeId;
        private int _tempScaleId;
        private int _burnoutId;
        /// <summary>
        /// Holds the integer read from the TempLiqEvalMethod entry's ParamIntegerValue. EndEdit
        /// writes it back to the same entry unchanged in kind.
        /// </summary>
        private int _tempLiqEvalMethod;
        private double _tempLiqStartThreshold;
        private double _tempLiqEvaluationDelay;
        /// <summary>
        /// There are eight fields for four quality criteria, one height and one length each. Each
        /// is loaded from its own dictionary entry, so one criterion's height never affects
        /// another's.
        /// </summary>
        private double _tempLiqQualityOneHeigth;
        private double _tempLiqQualityTwoHeigth;
        private double _tempLiqQualityThreeHeigth;
        private double _tempLiqQualityFourHeigth;
        private double _tempLiqQualityOneLength;
        private double _tempLiqQualityTwoLength;
        private double _tempLiqQualityThreeLength;
        private double _tempLiqQualityFourLength;
        /// <summary>
        /// _fixedDip and _evaluationTime are the two values named against each other by the
        /// mirrored relation attributes on FixedDip and EvaluationTime.
        /// </summary>
        private double _fixedDip;
        private double _evaluationTime;
        /// <summary>
        /// Loaded from the UseFixedMeasTime entry's ParamBitValue through a bool cast, and written
        /// back to that same field in EndEdit.
        /// </summary>
        private bool _useFixedMeasTime;
        #endregion

        #region public properties

        /// <summary>
        /// The setting of the TMP/TML type.
        /// </summary>
        public int TCtypeId
        {
            // Returns the loaded or edited value. Before BeginEdit runs, this is 0.
            get { return _tcTypeId; }
            set
            {
                // Every setter in this class follows one pattern: compare, assign, then notify
                // with the property name as a literal string. Renaming a property without editing
                // that string makes its notification carry the old name.
                if (_tcTypeId != value)
                {
                    _tcTypeId = value;

                    OnPropertyChanged("TCtypeId");
                }
            }
        }

        /// <summary>
        /// The setting of the Temperatur Scale.
        /// </summary>
        public int TempScaleId
        {
            // Loaded from the TempScale entry's ParamIntegerValue by an int cast in BeginEdit.
            get { return _tempScaleId; }
            set
            {
                // A repeated assignment of the same scale id raises no notification, because the
                // setter returns before OnPropertyChanged.
                if (_tempScaleId != value)
                {
                    _tempScaleId = value;

                    OnPropertyChanged("TempScaleId");
                }
            }
        }

        /// <summary>
        /// Condition for ending a burnout with specifying a fixed time or a TML value.
        /// </summary>
        public int BurnoutId
        {
            // Loaded from the Burnout entry and written back to its ParamIntegerValue in EndEdit.
            get { return _burnoutId; }
            set
            {
                // The change check is exact integer equality, so every distinct id, including
                // negative ones, is stored and reported.
                if (_burnoutId != value)
                {
                    _burnoutId = value;

                    OnPropertyChanged("BurnoutId");
                }
            }
        }

        /// <summary>
        /// Type of evaluation method for drop point detektion.
        /// </summary>
        public int TempLiqEvalMethod
        {
            // Holds the method selector read from the TempLiqEvalMethod entry. No range attribute
            // is attached, so any integer the dictionary holds is accepted here.
            get { return _tempLiqEvalMethod; }
            set
            {
                // This setter notifies only on an actual change, as the others do.
                if (_tempLiqEvalMethod != value)
                {
                    _tempLiqEvalMethod = value;

                    OnPropertyChanged("TempLiqEvalMethod");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqStartThreshold.
        /// </summary>
        public double TempLiqStartThresholdMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqStartThreshold.
        /// </summary>
        public double TempLiqStartThresholdMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqStartThreshold.
        /// </summary>
        public double TempLiqStartThresholdDefault { get; set; }

        /// <summary>
        /// Threshold for evaluating drop point detection.
        /// </summary>
        [IsInRange("TempLiqStartThresholdMinimum", "TempLiqStartThresholdMaximum", "", false)]
        public double TempLiqStartThreshold
        {
            // The IsInRange attribute names TempLiqStartThresholdMinimum and
            // TempLiqStartThresholdMaximum by string. Those two properties must therefore keep
            // their names, and BeginEdit fills them from the entry's MinimumValue and
            // MaximumValue. The Default property is not named by the attribute.
            get
            {
                return _tempLiqStartThreshold;
            }
            set
            {
                // Doubles are compared with exact inequality. A value that differs only in the
                // last bit, such as 0.1 + 0.2 against 0.3, still counts as a change. NaN compares
                // unequal to itself, so assigning NaN raises the notification every time.
                if (_tempLiqStartThreshold != value)
                {
                    _tempLiqStartThreshold = value;

                    OnPropertyChanged("TempLiqStartThreshold");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqEvaluationDelay.
        /// </summary>
        public double TempLiqEvaluationDelayMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqEvaluationDelay.
        /// </summary>
        public double TempLiqEvaluationDelayMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqEvaluationDelay.
        /// </summary>
        public double TempLiqEvaluationDelayDefault { get; set; }

        /// <summary>
        /// Starting delay for evaluating drop point detection.
        /// </summary>
        [IsInRange("TempLiqEvaluationDelayMinimum", "TempLiqEvaluationDelayMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "EvaluationTime", IsValidRelation.FieldCalculation.Minus, new[] { "TempLiqQualityOneLength", "TempLiqQualityTwoLength", "TempLiqQualityThreeLength", "TempLiqQualityFourLength" }, IsValidRelation.CollectionValue.Max, "MaxMeasMinusLength")]
        public double TempLiqEvaluationDelay
        {
            // The relation attribute passes EvaluationTime, the Minus calculation, the four
            // quality lengths and the Max collection value. For example, with EvaluationTime 60
            // and lengths 5, 10, 8 and 3, the largest length it gathers is 10. Renaming any of the
            // five named properties breaks these strings.
            get
            {
                return _tempLiqEvaluationDelay;
            }
            set
            {
                // The setter only stores and notifies. It checks neither the range nor the
                // relation itself.
                if (_tempLiqEvaluationDelay != value)
                {
                    _tempLiqEvaluationDelay = value;

                    OnPropertyChanged("TempLiqEvaluationDelay");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityOneHeigth.
        /// </summary>
        public double TempLiqQualityOneHeigthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityOneHeigth.
        /// </summary>
        public double TempLiqQualityOneHeigthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityOneHeigth.
        /// </summary>
        public double TempLiqQualityOneHeigthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 1 height.
        /// </summary>
        [IsInRange("TempLiqQualityOneHeigthMinimum", "TempLiqQualityOneHeigthMaximum", "", false)]
        public double TempLiqQualityOneHeigth
        {
            // Each quality height and length has its own Minimum, Maximum and Default properties,
            // filled together with the value in BeginEdit from the same dictionary entry.
            get
            {
                return _tempLiqQualityOneHeigth;
            }
            set
            {
                // This setter has the same exact-compare, assign, notify pattern as the other
                // double properties.
                if (_tempLiqQualityOneHeigth != value)
                {
                    _tempLiqQualityOneHeigth = value;

                    OnPropertyChanged("TempLiqQualityOneHeigth");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityTwoHeigth.
        /// </summary>
        public double TempLiqQualityTwoHeigthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityTwoHeigth.
        /// </summary>
        public double TempLiqQualityTwoHeigthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityTwoHeigth.
        /// </summary>
        public double TempLiqQualityTwoHeigthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 2 height.
        /// </summary>
        [IsInRange("TempLiqQualityTwoHeigthMinimum", "TempLiqQualityTwoHeigthMaximum", "", false)]
        public double TempLiqQualityTwoHeigth
        {
            // Quality criterion 2 height is loaded in BeginEdit after the criterion 3 and
            // criterion 4 values, so its notification fires later in the load.
            get
            {
                return _tempLiqQualityTwoHeigth;
            }
            set
            {
                if (_tempLiqQualityTwoHeigth != value)
                {
                    _tempLiqQualityTwoHeigth = value;

                    OnPropertyChanged("TempLiqQualityTwoHeigth");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityThreeHeigth.
        /// </summary>
        public double TempLiqQualityThreeHeigthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityThreeHeigth.
        /// </summary>
        public double TempLiqQualityThreeHeigthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityThreeHeigth.
        /// </summary>
        public double TempLiqQualityThreeHeigthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 3 height.
        /// </summary>
        [IsInRange("TempLiqQualityThreeHeigthMinimum", "TempLiqQualityThreeHeigthMaximum", "", false)]
        public double TempLiqQualityThreeHeigth
        {
            // Quality criterion 3 height has its own range properties, named in its IsInRange
            // attribute.
            get
            {
                return _tempLiqQualityThreeHeigth;
            }
            set
            {
                if (_tempLiqQualityThreeHeigth != value)
                {
                    _tempLiqQualityThreeHeigth = value;

                    OnPropertyChanged("TempLiqQualityThreeHeigth");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityFourHeigth.
        /// </summary>
        public double TempLiqQualityFourHeigthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityFourHeigth.
        /// </summary>
        public double TempLiqQualityFourHeigthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityFourHeigth.
        /// </summary>
        public double TempLiqQualityFourHeigthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 4 height.
        /// </summary>
        [IsInRange("TempLiqQualityFourHeigthMinimum", "TempLiqQualityFourHeigthMaximum", "", false)]
        public double TempLiqQualityFourHeigth
        {
            // Quality criterion 4 height is the first quality value BeginEdit assigns, so its
            // change notification precedes those of the other criteria.
            get
            {
                return _tempLiqQualityFourHeigth;
            }
            set
            {
                if (_tempLiqQualityFourHeigth != value)
                {
                    _tempLiqQualityFourHeigth = value;

                    OnPropertyChanged("TempLiqQualityFourHeigth");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityOneLength.
        /// </summary>
        public double TempLiqQualityOneLengthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityOneLength.
        /// </summary>
        public double TempLiqQualityOneLengthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityOneLength.
        /// </summary>
        public double TempLiqQualityOneLengthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 1 length.
        /// </summary>
        [IsInRange("TempLiqQualityOneLengthMinimum", "TempLiqQualityOneLengthMaximum", "", false)]
        public double TempLiqQualityOneLength
        {
            // The length properties carry no relation attribute of their own. Their tie to the
            // evaluation delay is declared only on TempLiqEvaluationDelay, through the array of
            // four names.
            get
            {
                return _tempLiqQualityOneLength;
            }
            set
            {
                // Changing a length through this setter raises only its own notification, not one
                // for TempLiqEvaluationDelay.
                if (_tempLiqQualityOneLength != value)
                {
                    _tempLiqQualityOneLength = value;

                    OnPropertyChanged("TempLiqQualityOneLength");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityTwoLength.
        /// </summary>
        public double TempLiqQualityTwoLengthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityTwoLength.
        /// </summary>
        public double TempLiqQualityTwoLengthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityTwoLength.
        /// </summary>
        public double TempLiqQualityTwoLengthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 2 length.
        /// </summary>
        [IsInRange("TempLiqQualityTwoLengthMinimum", "TempLiqQualityTwoLengthMaximum", "", false)]
        public double TempLiqQualityTwoLength
        {
            // Quality criterion 2 length is one of the four lengths named in the relation on
            // TempLiqEvaluationDelay.
            get
            {
                return _tempLiqQualityTwoLength;
            }
            set
            {
                if (_tempLiqQualityTwoLength != value)
                {
                    _tempLiqQualityTwoLength = value;

                    OnPropertyChanged("TempLiqQualityTwoLength");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityThreeLength.
        /// </summary>
        public double TempLiqQualityThreeLengthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityThreeLength.
        /// </summary>
        public double TempLiqQualityThreeLengthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityThreeLength.
        /// </summary>
        public double TempLiqQualityThreeLengthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 3 length.
        /// </summary>
        [IsInRange("TempLiqQualityThreeLengthMinimum", "TempLiqQualityThreeLengthMaximum", "", false)]
        public double TempLiqQualityThreeLength
        {
            // Quality criterion 3 length is also in that array, so renaming this property must be
            // reflected there as well.
            get
            {
                return _tempLiqQualityThreeLength;
            }
            set
            {
                if (_tempLiqQualityThreeLength != value)
                {
                    _tempLiqQualityThreeLength = value;

                    OnPropertyChanged("TempLiqQualityThreeLength");
                }
            }
        }

        /// <summary>
        /// Minimum value for TempLiqQualityFourLength.
        /// </summary>
        public double TempLiqQualityFourLengthMinimum { get; set; }

        /// <summary>
        /// Maximum value for TempLiqQualityFourLength.
        /// </summary>
        public double TempLiqQualityFourLengthMaximum { get; set; }

        /// <summary>
        /// Default value for TempLiqQualityFourLength.
        /// </summary>
        public double TempLiqQualityFourLengthDefault { get; set; }

        /// <summary>
        /// TempLiq evaluation quality criterion 4 length.
        /// </summary>
        [IsInRange("TempLiqQualityFourLengthMinimum", "TempLiqQualityFourLengthMaximum", "", false)]
        public double TempLiqQualityFourLength
        {
            // Quality criterion 4 length is the first entry in the array passed to the relation on
            // TempLiqEvaluationDelay.
            get
            {
                return _tempLiqQualityFourLength;
            }
            set
            {
                if (_tempLiqQualityFourLength != value)
                {
                    _tempLiqQualityFourLength = value;

                    OnPropertyChanged("TempLiqQualityFourLength");
                }
            }
        }

        /// <summary>
        /// Minimum value for FixedDip.
        /// </summary>
        public double FixedDipMinimum { get; set; }

        /// <summary>
        /// Maximum value for FixedDip.
        /// </summary>
        public double FixedDipMaximum { get; set; }

        /// <summary>
        /// Default value for FixedDip.
        /// </summary>
        public double FixedDipDefault { get; set; }

        /// <summary>
        /// Fixed drop point value (TempLiqEvalMethod = 1) - used in Carbon 1800 after Inertisation.
        /// </summary>
        [IsInRange("FixedDipMinimum", "FixedDipMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "EvaluationTime", "Evaluation")]
        public double FixedDip
        {
            // FixedDip declares a SmallerThen relation to EvaluationTime, and EvaluationTime
            // declares the mirrored LargerThen relation to FixedDip. The pair is therefore stated
            // from both sides, whichever of the two is edited.
            get
            {
                return _fixedDip;
            }
            set
            {
                // Assigning FixedDip does not touch EvaluationTime. Keeping the pair consistent is
                // left to the attributes.
                if (_fixedDip != value)
                {
                    _fixedDip = value;

                    OnPropertyChanged("FixedDip");
                }
            }
        }

        /// <summary>
        /// Minimum value for EvaluationTime.
        /// </summary>
        public double EvaluationTimeMinimum { get; set; }

        /// <summary>
        /// Maximum value for EvaluationTime.
        /// </summary>
        public double EvaluationTimeMaximum { get; set; }

        /// <summary>
        /// Default value for EvaluationTime.
        /// </summary>
        public double EvaluationTimeDefault { get; set; }

        /// <summary>
        /// Fixed time for evaluating drop point - (TempLiqEvalMethod = 1).
        /// </summary>
        [IsInRange("EvaluationTimeMinimum", "EvaluationTimeMaximum", "", false)]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "FixedDip", "Fixeddip")]
        public double EvaluationTime
        {
            // EvaluationTime appears in two relations: its own against FixedDip, and the one
            // declared on TempLiqEvaluationDelay, where it is the value the largest length is
            // subtracted from.
            get
            {
                return _evaluationTime;
            }
            set
            {
                // Because the setter skips equal values, reloading an unchanged evaluation time
                // raises no notification.
                if (_evaluationTime != value)
                {
                    _evaluationTime = value;

                    OnPropertyChanged("EvaluationTime");
                }
            }
        }

        /// <summary>
        /// TRUE = uses mixing time to measure TempLiq
        /// </summary>
        public bool UseFixedMeasTime
        {
            // UseFixedMeasTime has no range attribute and no Minimum, Maximum or Default
            // properties. It moves as a plain bool between this property and the entry's
            // ParamBitValue.
            get
            {
                return _useFixedMeasTime;
            }
            set
            {
                // A toggle notifies once per actual change of the flag.
                if (_useFixedMeasTime != value)
                {
                    _useFixedMeasTime = value;

                    OnPropertyChanged("UseFixedMeasTime");
                }
            }
        }

        #endregion

        /// <summary>
        /// Method in which you set the display configuration.
        /// </summary>
        /// <param name="paramDictionary"></param>
        public void BeginEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // The display configuration is created only when absent. A later BeginEdit reuses the
            // existing instance and overwrites just the members assigned below, leaving any others
            // as they were.
            if (ApplicationDisplayConfiguration == null)
            {
                ApplicationDisplayConfiguration = new ApplicationDisplayConfiguration();
            }

            // Y1 properties
            ApplicationDisplayConfiguration.LeftYColor = ColorTranslator.FromHtml(paramDictionary[MethodParameterIds.TmlCurveYAxisColorL].ParamAlphanumericValue);
            // The left axis color above is parsed with ColorTranslator.FromHtml from the entry's
            // alphanumeric text, such as "#FF0000" or a color name. The axis limits are cast from
            // the entries' decimal values to double.
            ApplicationDisplayConfiguration.LeftYMinValue = (double)paramDictionary[MethodParameterIds.TmlDiagramTempMinL].ParamDecimalValue;
            ApplicationDisplayConfiguration.LeftYMaxValue = (double)paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].ParamDecimalValue;
            ApplicationDisplayConfiguration.LeftYUsed = true;
            // Both the min and max labels read the same TmlDiagramTempScaleL entry, so both ends
            // of the left axis show the same text. For example, an alphanumeric value of "°C"
            // appears as both labels.
            ApplicationDisplayConfiguration.LeftYMinLabel = paramDictionary[MethodParameterIds.TmlDiagramTempScaleL].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.LeftYMaxLabel = paramDictionary[MethodParameterIds.TmlDiagramTempScaleL].ParamAlphanumericValue;
            // The bounds and defaults of the left axis limits are copied here for editing. EndEdit
            // does not write them back; it writes only the four limit values.
            ApplicationDisplayConfiguration.LeftYMinValueMaximum = paramDictionary[MethodParameterIds.TmlDiagramTempMinL].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMinValueMinimum = paramDictionary[MethodParameterIds.TmlDiagramTempMinL].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMinValueDefault = paramDictionary[MethodParameterIds.TmlDiagramTempMinL].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMaximum = paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMinimum = paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueDefault = paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].DefaultParamDecimalValue;
            // not used secondary Y2 properties
            ApplicationDisplayConfiguration.RightYColor = Color.Black;
            // The right axis is not read from the dictionary at all. It is always set to a zero
            // range with empty labels and RightYUsed false, together with the fixed black color
            // above.
            ApplicationDisplayConfiguration.RightYMinValue = 0;
            ApplicationDisplayConfiguration.RightYMaxValue = 0;
            ApplicationDisplayConfiguration.RightYUsed = false;
            ApplicationDisplayConfiguration.RightYMinLabel = string.Empty;
            ApplicationDisplayConfiguration.RightYMaxLabel = string.Empty;
            // X properties
            ApplicationDisplayConfiguration.XColor = Color.FromArgb(238, 113, 0);
            // The X axis limits come from the TmlDiagramXMin and TmlDiagramXMax entries, while its
            // color above is a fixed value rather than a parameter.
            ApplicationDisplayConfiguration.XMinValue = (double)paramDictionary[MethodParameterIds.TmlDiagramXMin].ParamDecimalValue;
            ApplicationDisplayConfiguration.XMaxValue = (double)paramDictionary[MethodParameterIds.TmlDiagramXMax].ParamDecimalValue;
            ApplicationDisplayConfiguration.XUsed = true;
            // As for the left axis, the X bounds and defaults are copied in but never written
            // back.
            ApplicationDisplayConfiguration.XMinValueMaximum = paramDictionary[MethodParameterIds.TmlDiagramXMin].MaximumValue;
            ApplicationDisplayConfiguration.XMinValueMinimum = paramDictionary[MethodParameterIds.TmlDiagramXMin].MinimumValue;
            ApplicationDisplayConfiguration.XMinValueDefault = paramDictionary[MethodParameterIds.TmlDiagramXMin].DefaultParamDecimalValue;
            ApplicationDisplayConfiguration.XMaxValueMaximum = paramDictionary[MethodParameterIds.TmlDiagramXMax].MaximumValue;
            ApplicationDisplayConfiguration.XMaxValueMinimum = paramDictionary[MethodParameterIds.TmlDiagramXMax].MinimumValue;
            ApplicationDisplayConfiguration.XMaxValueDefault = paramDictionary[MethodParameterIds.TmlDiagramXMax].DefaultParamDecimalValue;

            // The four diagram entries are opened after their values are copied. They are the same
            // four that EndEdit writes and closes and that CancelEdit cancels.
            paramDictionary[MethodParameterIds.TmlDiagramTempMinL].BeginEdit();
            paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].BeginEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMin].BeginEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMax].BeginEdit();

            // Carbon-Specific
            TCtypeId = (int)paramDictionary[MethodParameterIds.TcType].ParamIntegerValue;
            // These assignments go through the setters, so each one that differs from the current
            // field value raises a change notification during the load.
            TempScaleId = (int)paramDictionary[MethodParameterIds.TempScale].ParamIntegerValue;
            BurnoutId = (int)paramDictionary[MethodParameterIds.Burnout].ParamIntegerValue;
            TempLiqEvalMethod = (int)paramDictionary[MethodParameterIds.TempLiqEvalMethod].ParamIntegerValue;
            // Each value is assigned before its Minimum and Maximum, so any handler of the value's
            // notification still sees the bounds from the previous load. For example, if the old
            // maximum was 50 and the new value is 80 with a new maximum of 100, the maximum still
            // reads 50 when the value's notification fires.
            TempLiqStartThreshold = (double)paramDictionary[MethodParameterIds.TempLiqStartThreshold].ParamDecimalValue;
            TempLiqStartThresholdMinimum = paramDictionary[MethodParameterIds.TempLiqStartThreshold].MinimumValue;
            TempLiqStartThresholdMaximum = paramDictionary[MethodParameterIds.TempLiqStartThreshold].MaximumValue;
            // The Default properties are stored for callers. No attribute or write-back in this
            // class reads them.
            TempLiqStartThresholdDefault = (double)paramDictionary[MethodParameterIds.TempLiqStartThreshold].DefaultParamDecimalValue;
            TempLiqEvaluationDelay = (double)paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].ParamDecimalValue;
            TempLiqEvaluationDelayMinimum = paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].MinimumValue;
            TempLiqEvaluationDelayMaximum = paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].MaximumValue;
            TempLiqEvaluationDelayDefault = (double)paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].DefaultParamDecimalValue;
            // The quality criteria are loaded from four down to one. Each reads its own key, so
            // the order changes only the sequence of notifications, not the values.
            TempLiqQualityFourHeigth = (double)paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].ParamDecimalValue;
            TempLiqQualityFourHeigthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].MinimumValue;
            TempLiqQualityFourHeigthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].MaximumValue;
            TempLiqQualityFourHeigthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].DefaultParamDecimalValue;
            TempLiqQualityFourLength = (double)paramDictionary[MethodParameterIds.TempLiqQualityFourLength].ParamDecimalValue;
            TempLiqQualityFourLengthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityFourLength].MinimumValue;
            TempLiqQualityFourLengthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityFourLength].MaximumValue;
            TempLiqQualityFourLengthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityFourLength].DefaultParamDecimalValue;
            TempLiqQualityThreeHeigth = (double)paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].ParamDecimalValue;
            TempLiqQualityThreeHeigthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].MinimumValue;
            TempLiqQualityThreeHeigthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].MaximumValue;
            TempLiqQualityThreeHeigthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].DefaultParamDecimalValue;
            TempLiqQualityThreeLength = (double)paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].ParamDecimalValue;
            TempLiqQualityThreeLengthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].MinimumValue;
            TempLiqQualityThreeLengthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].MaximumValue;
            TempLiqQualityThreeLengthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].DefaultParamDecimalValue;
            TempLiqQualityTwoHeigth = (double)paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].ParamDecimalValue;
            TempLiqQualityTwoHeigthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].MinimumValue;
            TempLiqQualityTwoHeigthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].MaximumValue;
            TempLiqQualityTwoHeigthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].DefaultParamDecimalValue;
            TempLiqQualityTwoLength = (double)paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].ParamDecimalValue;
            TempLiqQualityTwoLengthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].MinimumValue;
            TempLiqQualityTwoLengthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].MaximumValue;
            TempLiqQualityTwoLengthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].DefaultParamDecimalValue;
            TempLiqQualityOneHeigth = (double)paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].ParamDecimalValue;
            TempLiqQualityOneHeigthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].MinimumValue;
            TempLiqQualityOneHeigthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].MaximumValue;
            TempLiqQualityOneHeigthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].DefaultParamDecimalValue;
            TempLiqQualityOneLength = (double)paramDictionary[MethodParameterIds.TempLiqQualityOneLength].ParamDecimalValue;
            TempLiqQualityOneLengthMinimum = paramDictionary[MethodParameterIds.TempLiqQualityOneLength].MinimumValue;
            TempLiqQualityOneLengthMaximum = paramDictionary[MethodParameterIds.TempLiqQualityOneLength].MaximumValue;
            TempLiqQualityOneLengthDefault = (double)paramDictionary[MethodParameterIds.TempLiqQualityOneLength].DefaultParamDecimalValue;
            // FixedDip is assigned before EvaluationTime. During FixedDip's notification,
            // EvaluationTime still holds its previous value, for example 0 on a first load.
            FixedDip = (double)paramDictionary[MethodParameterIds.FixedDip].ParamDecimalValue;
            FixedDipMinimum = paramDictionary[MethodParameterIds.FixedDip].MinimumValue;
            FixedDipMaximum = paramDictionary[MethodParameterIds.FixedDip].MaximumValue;
            FixedDipDefault = (double)paramDictionary[MethodParameterIds.FixedDip].DefaultParamDecimalValue;
            // EvaluationTime is loaded last among the doubles, so once its assignment returns,
            // both sides of the FixedDip relation and the delay relation hold values from this
            // dictionary.
            EvaluationTime = (double)paramDictionary[MethodParameterIds.EvaluationTime].ParamDecimalValue;
            EvaluationTimeMinimum = paramDictionary[MethodParameterIds.EvaluationTime].MinimumValue;
            EvaluationTimeMaximum = paramDictionary[MethodParameterIds.EvaluationTime].MaximumValue;
            EvaluationTimeDefault = (double)paramDictionary[MethodParameterIds.EvaluationTime].DefaultParamDecimalValue;
            // The bool cast reads ParamBitValue, the only bit-valued parameter this class handles.
            UseFixedMeasTime = (bool)paramDictionary[MethodParameterIds.UseFixedMeasTime].ParamBitValue;

            // All seventeen entries read above are opened here, after all the values are copied. A
            // new parameter must be added to this list, to the write-back and commit lists in
            // EndEdit, and to CancelEdit, or its edit state will not match the others.
            paramDictionary[MethodParameterIds.TcType].BeginEdit();
            paramDictionary[MethodParameterIds.TempScale].BeginEdit();
            paramDictionary[MethodParameterIds.Burnout].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqEvalMethod].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqStartThreshold].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourLength].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].BeginEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneLength].BeginEdit();
            paramDictionary[MethodParameterIds.FixedDip].BeginEdit();
            paramDictionary[MethodParameterIds.EvaluationTime].BeginEdit();
            paramDictionary[MethodParameterIds.UseFixedMeasTime].BeginEdit();
            // The parameterless BeginEdit of the base class runs last, after every dictionary
            // entry is open.
            BeginEdit();
        }

        /// <summary>
        /// Method for ending the dislay configuration.
        /// </summary>
        /// <param name="paramDictionary"></param>
        public void EndEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // EndEdit reads ApplicationDisplayConfiguration without a null check, so it relies on
            // BeginEdit having created it. Only the four axis limit values are written back;
            // colors, labels and bounds are not.
            paramDictionary[MethodParameterIds.TmlDiagramTempMinL].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMinValue;
            paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMaxValue;
            paramDictionary[MethodParameterIds.TmlDiagramXMin].ParamDecimalValue = ApplicationDisplayConfiguration.XMinValue;
            paramDictionary[MethodParameterIds.TmlDiagramXMax].ParamDecimalValue = ApplicationDisplayConfiguration.XMaxValue;
            // The diagram entries are closed only after their new values are written, so each
            // EndEdit call follows its entry's update.
            paramDictionary[MethodParameterIds.TmlDiagramTempMinL].EndEdit();
            paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].EndEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMin].EndEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMax].EndEdit();

            // The integer settings go back to ParamIntegerValue on the same entries they were read
            // from in BeginEdit.
            paramDictionary[MethodParameterIds.TcType].ParamIntegerValue = TCtypeId;
            paramDictionary[MethodParameterIds.TempScale].ParamIntegerValue = TempScaleId;
            paramDictionary[MethodParameterIds.Burnout].ParamIntegerValue = BurnoutId;
            paramDictionary[MethodParameterIds.TempLiqEvalMethod].ParamIntegerValue = TempLiqEvalMethod;
            // Only the edited values are written back. The Minimum, Maximum and Default properties
            // loaded alongside them stay in this object.
            paramDictionary[MethodParameterIds.TempLiqStartThreshold].ParamDecimalValue = TempLiqStartThreshold;
            paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].ParamDecimalValue = TempLiqEvaluationDelay;
            paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].ParamDecimalValue = TempLiqQualityFourHeigth;
            paramDictionary[MethodParameterIds.TempLiqQualityFourLength].ParamDecimalValue = TempLiqQualityFourLength;
            paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].ParamDecimalValue = TempLiqQualityThreeHeigth;
            paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].ParamDecimalValue = TempLiqQualityThreeLength;
            paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].ParamDecimalValue = TempLiqQualityTwoHeigth;
            paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].ParamDecimalValue = TempLiqQualityTwoLength;
            paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].ParamDecimalValue = TempLiqQualityOneHeigth;
            paramDictionary[MethodParameterIds.TempLiqQualityOneLength].ParamDecimalValue = TempLiqQualityOneLength;
            paramDictionary[MethodParameterIds.FixedDip].ParamDecimalValue = FixedDip;
            paramDictionary[MethodParameterIds.EvaluationTime].ParamDecimalValue = EvaluationTime;
            // The flag returns to ParamBitValue, the field it was read from.
            paramDictionary[MethodParameterIds.UseFixedMeasTime].ParamBitValue = UseFixedMeasTime;

            // The commit covers the seventeen Carbon parameters. The four diagram entries are
            // written and committed above.
            paramDictionary[MethodParameterIds.TcType].EndEdit();
            paramDictionary[MethodParameterIds.TempScale].EndEdit();
            paramDictionary[MethodParameterIds.Burnout].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqEvalMethod].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqStartThreshold].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourLength].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].EndEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneLength].EndEdit();
            paramDictionary[MethodParameterIds.FixedDip].EndEdit();
            paramDictionary[MethodParameterIds.EvaluationTime].EndEdit();
            paramDictionary[MethodParameterIds.UseFixedMeasTime].EndEdit();

            // The base EndEdit runs after every dictionary entry is closed, mirroring BeginEdit,
            // where the base call also comes last.
            EndEdit();
        }

        /// <summary>
        /// Method for canceling back to the parameter overview.
        /// </summary>
        /// <param name="paramDictionary"></param>
        public void CancelEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // CancelEdit cancels the same twenty-one entries that BeginEdit opened: four diagram
            // entries and seventeen carbon entries. It writes no values to the dictionary or to
            // this object's properties itself.
            paramDictionary[MethodParameterIds.TmlDiagramTempMinL].CancelEdit();
            paramDictionary[MethodParameterIds.TmlDiagramTempMaxL].CancelEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMin].CancelEdit();
            paramDictionary[MethodParameterIds.TmlDiagramXMax].CancelEdit();

            // The carbon entries are cancelled in the same order in which BeginEdit opened them.
            paramDictionary[MethodParameterIds.TcType].CancelEdit();
            paramDictionary[MethodParameterIds.TempScale].CancelEdit();
            paramDictionary[MethodParameterIds.Burnout].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqEvalMethod].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqStartThreshold].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqEvaluationDelay].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourHeigth].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityFourLength].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeHeigth].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityThreeLength].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoHeigth].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityTwoLength].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneHeigth].CancelEdit();
            paramDictionary[MethodParameterIds.TempLiqQualityOneLength].CancelEdit();
            paramDictionary[MethodParameterIds.FixedDip].CancelEdit();
            paramDictionary[MethodParameterIds.EvaluationTime].CancelEdit();
            paramDictionary[MethodParameterIds.UseFixedMeasTime].CancelEdit();

            // The base CancelEdit runs last, after every dictionary entry has been cancelled.
            CancelEdit();
        }
    }
}
