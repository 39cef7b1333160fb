/*
 * Keeps a set of editable numeric, integer, flag and text settings as change-notifying properties,
 * and pairs most numeric values with Minimum, Maximum and Default bound properties that the
 * validation attributes refer to by name. BeginEdit copies values and bounds out of an
 * integer-keyed parameter dictionary and opens an edit on each entry it will write back. EndEdit
 * writes the values into the same keys and closes those edits, and CancelEdit rolls the entries
 * back instead. The preset constructor builds a variant whose values mostly come from a preset's
 * parameters while its bounds come from an existing configuration, and Clone copies every property
 * into a new instance. The fixed dictionary keys are the contract shared by all these methods, so
 * a key changed in one place must be changed in every other method that uses it.
 */
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Base;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using System.Drawing;
using System.Linq.Expressions;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// The class relies on OnPropertyChanged, ApplicationDisplayConfiguration and the parameterless
    /// BeginEdit, EndEdit and CancelEdit, none of which are declared here, so they come from the
    /// base type. The ref-dictionary overloads below wrap those calls. Each edited value is held
    /// twice, once in a backing field here and once in a dictionary entry, and only the explicit
    /// copies in BeginEdit and EndEdit move it between the two.
    /// </summary>
    public class TempCarbonConfiguration : ApplicationConfigurationBase, IApplicationConfigurationWithPreset
    {
        #region Fields

        /// <summary>
        /// Backs PresetName. The preset constructor fills it from the preset's Name and Clone
        /// copies it, but neither BeginEdit nor EndEdit touches it, so it never reaches the
        /// parameter dictionary.
        /// </summary>
        private string _presetName;

        /// <summary>
        /// Backs TCtypeId. BeginEdit reads it from dictionary key 148 as an integer, EndEdit writes
        /// it back to the same key, and the preset constructor takes it from the preset's parameter
        /// 148.
        /// </summary>
        private int _tcTypeId;

        /// <summary>
        /// Backs TempScaleId, held at integer key 65 in the dictionary and read from the same key
        /// of the preset.
        /// </summary>
        private int _tempScaleId;

        /// <summary>
        /// Backs BurnoutId at integer key 66. The preset constructor keeps originalConfig's value
        /// here and does not read the preset.
        /// </summary>
        private int _burnoutId;

        /// <summary>
        /// Backs TempBathEvalMethod at integer key 143. Like BurnoutId, the preset constructor
        /// keeps it from originalConfig.
        /// </summary>
        private int _tempBathEvalMethod;

        /// <summary>
        /// Backs TempBathStartThreshold at decimal key 145. BeginEdit also reads its three bounds
        /// from the MinimumValue, MaximumValue and DefaultParamDecimalValue of that same entry.
        /// </summary>
        private double _tempBathStartThreshold;

        /// <summary>
        /// Backs TempBathEvaluationDelay at decimal key 150. The preset constructor takes this
        /// value from originalConfig, not from the preset.
        /// </summary>
        private double _tempBathEvaluationDelay;

        /// <summary>
        /// The four bath heights One to Four map to keys 156, 157, 158 and 159 in that order, both
        /// in the dictionary and in the preset.
        /// </summary>
        private double _tempBathQualityOneHeigth;

        /// <summary>
        /// Bath height Two, key 157.
        /// </summary>
        private double _tempBathQualityTwoHeigth;

        /// <summary>
        /// Bath height Three, key 158.
        /// </summary>
        private double _tempBathQualityThreeHeigth;

        /// <summary>
        /// Bath height Four, key 159.
        /// </summary>
        private double _tempBathQualityFourHeigth;

        /// <summary>
        /// The four bath lengths One to Four map to keys 152, 153, 154 and 155. Their largest value
        /// is what the TempBathEvaluationDelay relation subtracts from FixedDip.
        /// </summary>
        private double _tempBathQualityOneLength;

        private double _tempBathQualityTwoLength;

        private double _tempBathQualityThreeLength;

        private double _tempBathQualityFourLength;

        /// <summary>
        /// Backs TempLiqEvalMethod at integer key 144. The preset constructor keeps
        /// originalConfig's value.
        /// </summary>
        private int _tempLiqEvalMethod;

        /// <summary>
        /// Backs TempLiqStartThreshold at decimal key 147, which is also read from the preset.
        /// </summary>
        private double _tempLiqStartThreshold;

        /// <summary>
        /// Backs TempLiqEvaluationDelay at decimal key 151. The preset constructor keeps
        /// originalConfig's value.
        /// </summary>
        private double _tempLiqEvaluationDelay;

        /// <summary>
        /// The four liquid heights One to Four map to keys 164, 165, 166 and 167.
        /// </summary>
        private double _tempLiqQualityOneHeigth;

        private double _tempLiqQualityTwoHeigth;

        private double _tempLiqQualityThreeHeigth;

        private double _tempLiqQualityFourHeigth;

        /// <summary>
        /// The four liquid lengths One to Four map to keys 160, 161, 162 and 163. Their largest
        /// value feeds the relations of both TempLiqEvaluationDelay and FixedDip against
        /// EvaluationTime.
        /// </summary>
        private double _tempLiqQualityOneLength;

        private double _tempLiqQualityTwoLength;

        private double _tempLiqQualityThreeLength;

        private double _tempLiqQualityFourLength;

        /// <summary>
        /// Backs FixedDip at decimal key 141. It is both validated against EvaluationTime and used
        /// as the reference for the bath delay relation.
        /// </summary>
        private double _fixedDip;

        /// <summary>
        /// Backs BathLevelEnabled, stored as the bit value of key 74. As a flag it has no Minimum,
        /// Maximum or Default companions.
        /// </summary>
        private bool _bathLevelEnabled;

        /// <summary>
        /// Backs EvaluationTime at decimal key 142. It is the reference value for the liquid delay
        /// and FixedDip relations.
        /// </summary>
        private double _evaluationTime;

        /// <summary>
        /// Backs UseFixedMeasurementTime, the bit value of key 149. The preset constructor keeps
        /// originalConfig's value.
        /// </summary>
        private bool _useFixedMeasurementTime;

        /// <summary>
        /// Backs ApplicationDisplayName, the alphanumeric value of key 168. The property carries an
        /// IsRequired attribute.
        /// </summary>
        private string _applicationDisplayName;

        /// <summary>
        /// Backs UsedApplicationFormula at integer key 241.
        /// </summary>
        private int _usedApplicationFormula;

        /// <summary>
        /// Backs PresetId. It is set from BeginEdit's presetId argument or from the preset's
        /// ParameterPresetSetId, and it is never written to the dictionary. FixedDipAllowed and
        /// BathLevelAllowed are computed from it.
        /// </summary>
        private int _presetId;

        #endregion

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public TempCarbonConfiguration()
        {

        }

        /// <summary>
        /// .ctor
        /// </summary>
        public TempCarbonConfiguration(ParameterPreset preset, TempCarbonConfiguration originalConfig)
        {
            // The values come from preset.Parameters, using the same keys BeginEdit uses. Every
            // Minimum, Maximum and Default bound, BathLevelEndTemperature and several values
            // (BurnoutId, both eval methods, both evaluation delays and UseFixedMeasurementTime)
            // come from originalConfig. Both arguments must be non-null, and the .Value reads
            // expect each indexed preset parameter to hold a value.
            PresetName = preset.Name;
            // PresetId goes through its setter, so FixedDipAllowed and BathLevelAllowed
            // notifications are raised from here as well.
            PresetId = preset.ParameterPresetSetId;
            // Assigns a clone instead of originalConfig's own display configuration reference. If
            // originalConfig has no display configuration, the Clone call on null throws a
            // NullReferenceException.
            ApplicationDisplayConfiguration = (ApplicationDisplayConfiguration)originalConfig.ApplicationDisplayConfiguration.Clone();
            // TCtypeId and TempScaleId are first copied from originalConfig and then reassigned
            // from preset parameters 148 and 65 a few statements below, so the preset values are
            // what remain. Each setter notifies only when the value actually changes.
            TCtypeId = originalConfig.TCtypeId;
            TempScaleId = originalConfig.TempScaleId;
            BurnoutId = originalConfig.BurnoutId;
            // BathLevelEndTemperature has no preset source here, so the original configuration's
            // reference temperature carries over until a BeginEdit reloads it from key 77.
            BathLevelEndTemperature = originalConfig.BathLevelEndTemperature;
            TCtypeId = preset.Parameters[148].ParamIntegerValue.Value;
            TempScaleId = preset.Parameters[65].ParamIntegerValue.Value;
            BurnoutId = originalConfig.BurnoutId;
            // The bath eval method stays that of originalConfig even though the dictionary holds
            // it at key 143.
            TempBathEvalMethod = originalConfig.TempBathEvalMethod;
            // The display name is read as plain alphanumeric text from preset parameter 168 and
            // needs no .Value.
            ApplicationDisplayName = preset.Parameters[168].ParamAlphanumericValue;
            UsedApplicationFormula = preset.Parameters[241].ParamIntegerValue.Value;

            // In each block the value comes from the preset and the bounds come from
            // originalConfig. The setters do no range check, so a preset value of 50 with original
            // bounds 0 and 40 is stored unchanged; only the IsInRange attribute names those
            // bounds.
            TempBathStartThreshold = preset.Parameters[145].ParamDecimalValue.Value;
            TempBathStartThresholdMinimum = originalConfig.TempBathStartThresholdMinimum;
            TempBathStartThresholdMaximum = originalConfig.TempBathStartThresholdMaximum;
            TempBathStartThresholdDefault = originalConfig.TempBathStartThresholdDefault;

            // The bath evaluation delay and its bounds all come from originalConfig, so this
            // preset's own entry 150 is not consulted.
            TempBathEvaluationDelay = originalConfig.TempBathEvaluationDelay;
            TempBathEvaluationDelayMinimum = originalConfig.TempBathEvaluationDelayMinimum;
            TempBathEvaluationDelayMaximum = originalConfig.TempBathEvaluationDelayMaximum;
            TempBathEvaluationDelayDefault = originalConfig.TempBathEvaluationDelayDefault;

            // The eight bath height and length values follow, each read from its preset key with
            // bounds from originalConfig.
            TempBathQualityFourHeigth = preset.Parameters[159].ParamDecimalValue.Value;
            TempBathQualityFourHeigthMinimum = originalConfig.TempBathQualityFourHeigthMinimum;
            TempBathQualityFourHeigthMaximum = originalConfig.TempBathQualityFourHeigthMaximum;
            TempBathQualityFourHeigthDefault = originalConfig.TempBathQualityFourHeigthDefault;

            TempBathQualityFourLength = preset.Parameters[155].ParamDecimalValue.Value;
            TempBathQualityFourLengthMinimum = originalConfig.TempBathQualityFourLengthMinimum;
            TempBathQualityFourLengthMaximum = originalConfig.TempBathQualityFourLengthMaximum;
            TempBathQualityFourLengthDefault = originalConfig.TempBathQualityFourLengthDefault;

            TempBathQualityThreeHeigth = preset.Parameters[158].ParamDecimalValue.Value;
            TempBathQualityThreeHeigthMinimum = originalConfig.TempBathQualityThreeHeigthMinimum;
            TempBathQualityThreeHeigthMaximum = originalConfig.TempBathQualityThreeHeigthMaximum;
            TempBathQualityThreeHeigthDefault = originalConfig.TempBathQualityThreeHeigthDefault;

            TempBathQualityThreeLength = preset.Parameters[154].ParamDecimalValue.Value;
            TempBathQualityThreeLengthMinimum = originalConfig.TempBathQualityThreeLengthMinimum;
            TempBathQualityThreeLengthMaximum = originalConfig.TempBathQualityThreeLengthMaximum;
            TempBathQualityThreeLengthDefault = originalConfig.TempBathQualityThreeLengthDefault;

            TempBathQualityTwoHeigth = preset.Parameters[157].ParamDecimalValue.Value;
            TempBathQualityTwoHeigthMinimum = originalConfig.TempBathQualityTwoHeigthMinimum;
            TempBathQualityTwoHeigthMaximum = originalConfig.TempBathQualityTwoHeigthMaximum;
            TempBathQualityTwoHeigthDefault = originalConfig.TempBathQualityTwoHeigthDefault;

            TempBathQualityTwoLength = preset.Parameters[153].ParamDecimalValue.Value;
            TempBathQualityTwoLengthMinimum = originalConfig.TempBathQualityTwoLengthMinimum;
            TempBathQualityTwoLengthMaximum = originalConfig.TempBathQualityTwoLengthMaximum;
            TempBathQualityTwoLengthDefault = originalConfig.TempBathQualityTwoLengthDefault;

            TempBathQualityOneHeigth = preset.Parameters[156].ParamDecimalValue.Value;
            TempBathQualityOneHeigthMinimum = originalConfig.TempBathQualityOneHeigthMinimum;
            TempBathQualityOneHeigthMaximum = originalConfig.TempBathQualityOneHeigthMaximum;
            TempBathQualityOneHeigthDefault = originalConfig.TempBathQualityOneHeigthDefault;

            TempBathQualityOneLength = preset.Parameters[152].ParamDecimalValue.Value;
            TempBathQualityOneLengthMinimum = originalConfig.TempBathQualityOneLengthMinimum;
            TempBathQualityOneLengthMaximum = originalConfig.TempBathQualityOneLengthMaximum;
            TempBathQualityOneLengthDefault = originalConfig.TempBathQualityOneLengthDefault;

            // The liquid eval method is kept from originalConfig, while the liquid start threshold
            // just below comes from preset parameter 147.
            TempLiqEvalMethod = originalConfig.TempLiqEvalMethod;
            TempLiqStartThreshold = preset.Parameters[147].ParamDecimalValue.Value;
            TempLiqStartThresholdMinimum = originalConfig.TempLiqStartThresholdMinimum;
            TempLiqStartThresholdMaximum = originalConfig.TempLiqStartThresholdMaximum;
            TempLiqStartThresholdDefault = originalConfig.TempLiqStartThresholdDefault;

            // Like the bath delay, the liquid evaluation delay is taken entirely from
            // originalConfig.
            TempLiqEvaluationDelay = originalConfig.TempLiqEvaluationDelay;
            TempLiqEvaluationDelayMinimum = originalConfig.TempLiqEvaluationDelayMinimum;
            TempLiqEvaluationDelayMaximum = originalConfig.TempLiqEvaluationDelayMaximum;
            TempLiqEvaluationDelayDefault = originalConfig.TempLiqEvaluationDelayDefault;

            // The eight liquid height and length values follow, preset values with original
            // bounds, using keys 160 to 167.
            TempLiqQualityFourHeigth = preset.Parameters[167].ParamDecimalValue.Value;
            TempLiqQualityFourHeigthMinimum = originalConfig.TempLiqQualityFourHeigthMinimum;
            TempLiqQualityFourHeigthMaximum = originalConfig.TempLiqQualityFourHeigthMaximum;
            TempLiqQualityFourHeigthDefault = originalConfig.TempLiqQualityFourHeigthDefault;

            TempLiqQualityFourLength = preset.Parameters[163].ParamDecimalValue.Value;
            TempLiqQualityFourLengthMinimum = originalConfig.TempLiqQualityFourLengthMinimum;
            TempLiqQualityFourLengthMaximum = originalConfig.TempLiqQualityFourLengthMaximum;
            TempLiqQualityFourLengthDefault = originalConfig.TempLiqQualityFourLengthDefault;

            TempLiqQualityThreeHeigth = preset.Parameters[166].ParamDecimalValue.Value;
            TempLiqQualityThreeHeigthMinimum = originalConfig.TempLiqQualityThreeHeigthMinimum;
            TempLiqQualityThreeHeigthMaximum = originalConfig.TempLiqQualityThreeHeigthMaximum;
            TempLiqQualityThreeHeigthDefault = originalConfig.TempLiqQualityThreeHeigthDefault;

            TempLiqQualityThreeLength = preset.Parameters[162].ParamDecimalValue.Value;
            TempLiqQualityThreeLengthMinimum = originalConfig.TempLiqQualityThreeLengthMinimum;
            TempLiqQualityThreeLengthMaximum = originalConfig.TempLiqQualityThreeLengthMaximum;
            TempLiqQualityThreeLengthDefault = originalConfig.TempLiqQualityThreeLengthDefault;

            TempLiqQualityTwoHeigth = preset.Parameters[165].ParamDecimalValue.Value;
            TempLiqQualityTwoHeigthMinimum = originalConfig.TempLiqQualityTwoHeigthMinimum;
            TempLiqQualityTwoHeigthMaximum = originalConfig.TempLiqQualityTwoHeigthMaximum;
            TempLiqQualityTwoHeigthDefault = originalConfig.TempLiqQualityTwoHeigthDefault;

            TempLiqQualityTwoLength = preset.Parameters[161].ParamDecimalValue.Value;
            TempLiqQualityTwoLengthMinimum = originalConfig.TempLiqQualityTwoLengthMinimum;
            TempLiqQualityTwoLengthMaximum = originalConfig.TempLiqQualityTwoLengthMaximum;
            TempLiqQualityTwoLengthDefault = originalConfig.TempLiqQualityTwoLengthDefault;

            TempLiqQualityOneHeigth = preset.Parameters[164].ParamDecimalValue.Value;
            TempLiqQualityOneHeigthMinimum = originalConfig.TempLiqQualityOneHeigthMinimum;
            TempLiqQualityOneHeigthMaximum = originalConfig.TempLiqQualityOneHeigthMaximum;
            TempLiqQualityOneHeigthDefault = originalConfig.TempLiqQualityOneHeigthDefault;

            TempLiqQualityOneLength = preset.Parameters[160].ParamDecimalValue.Value;
            TempLiqQualityOneLengthMinimum = originalConfig.TempLiqQualityOneLengthMinimum;
            TempLiqQualityOneLengthMaximum = originalConfig.TempLiqQualityOneLengthMaximum;
            TempLiqQualityOneLengthDefault = originalConfig.TempLiqQualityOneLengthDefault;

            // FixedDip comes from preset parameter 141, paired with the bounds of the original
            // configuration.
            FixedDip = preset.Parameters[141].ParamDecimalValue.Value;
            FixedDipMinimum = originalConfig.FixedDipMinimum;
            FixedDipMaximum = originalConfig.FixedDipMaximum;
            FixedDipDefault = originalConfig.FixedDipDefault;

            // The bath level flag is read as a bit from preset parameter 74 and has no bounds to
            // copy.
            BathLevelEnabled = preset.Parameters[74].ParamBitValue.Value;

            // EvaluationTime comes from preset parameter 142 with the original bounds. The liquid
            // relations measure against it.
            EvaluationTime = preset.Parameters[142].ParamDecimalValue.Value;
            EvaluationTimeMinimum = originalConfig.EvaluationTimeMinimum;
            EvaluationTimeMaximum = originalConfig.EvaluationTimeMaximum;
            EvaluationTimeDefault = originalConfig.EvaluationTimeDefault;

            // UseFixedMeasurementTime is kept from originalConfig, not read from the preset.
            UseFixedMeasurementTime = originalConfig.UseFixedMeasurementTime;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Preset name shown for this configuration. It is not part of the parameter dictionary.
        /// </summary>
        public string PresetName
        {
            get => _presetName;
            set
            {
                // The string != operator compares contents, so assigning an equal string held in a
                // different instance raises no notification.
                if (_presetName != value)
                {
                    _presetName = value;
                    // This setter passes its property name explicitly, while the other setters
                    // call OnPropertyChanged with no argument.
                    OnPropertyChanged(nameof(PresetName));
                }
            }
        }

        /// <summary>
        /// Integer identifier stored as given. No validation attribute applies, so any int is
        /// accepted.
        /// </summary>
        public int TCtypeId
        {
            get => _tcTypeId;
            set
            {
                // The equality guard keeps an unchanged assignment, such as BeginEdit reloading
                // the same value, from raising a change notification.
                if (_tcTypeId != value)
                {
                    _tcTypeId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Temperature type
        /// </summary>
        public int TempScaleId
        {
            get => _tempScaleId;
            set
            {
                // Same guarded pattern. The integer is stored exactly as it came from key 65 or
                // from the preset.
                if (_tempScaleId != value)
                {
                    _tempScaleId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Burnoutinfo
        /// </summary>
        public int BurnoutId
        {
            get => _burnoutId;
            set
            {
                // Guarded assignment. BurnoutId changes only through BeginEdit, Clone or a direct
                // set, never from the preset.
                if (_burnoutId != value)
                {
                    _burnoutId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathEvalMethod
        /// </summary>
        public int TempBathEvalMethod
        {
            get => _tempBathEvalMethod;
            set
            {
                // Guarded assignment for the bath eval method, stored without validation.
                if (_tempBathEvalMethod != value)
                {
                    _tempBathEvalMethod = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathStartThreshold
        /// </summary>
        public double TempBathStartThresholdMinimum { get; set; }

        /// <summary>
        /// TempBathStartThreshold
        /// </summary>
        public double TempBathStartThresholdMaximum { get; set; }

        /// <summary>
        /// TempBathStartThreshold
        /// </summary>
        public double TempBathStartThresholdDefault { get; set; }

        /// <summary>
        /// TempBathStartThreshold
        /// </summary>
        [IsInRange(nameof(TempBathStartThresholdMinimum),
                 nameof(TempBathStartThresholdMaximum))]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen,
            nameof(BathLevelEndTemperature), "StartHigherThenBathLevel")]
        public double TempBathStartThreshold
        {
            // The attributes name the bound properties through nameof, so renaming a bound keeps
            // them in step. They also name a larger-than relation to BathLevelEndTemperature,
            // which BeginEdit loads from key 77 and the preset constructor copies from
            // originalConfig.
            get => _tempBathStartThreshold;
            set
            {
                // The guard compares doubles with !=. Because NaN never equals itself, assigning
                // NaN over NaN still counts as a change and notifies every time.
                if (_tempBathStartThreshold != value)
                {
                    _tempBathStartThreshold = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Property for theminimum value of the TempBathEvaluationDelay parameter
        /// </summary>
        public double TempBathEvaluationDelayMinimum { get; set; }

        /// <summary>
        /// Property for the maximum value of the TempBathEvaluationDelay parameter
        /// </summary>
        public double TempBathEvaluationDelayMaximum { get; set; }

        /// <summary>
        /// Property for the default value of the TempBathEvaluationDelay parameter
        /// </summary>
        public double TempBathEvaluationDelayDefault { get; set; }

        /// <summary>
        /// Property for the edited or actual value of the TempBathEvaluationDelay parameter
        /// </summary>
        [IsInRange(nameof(TempBathEvaluationDelayMinimum),
            nameof(TempBathEvaluationDelayMaximum))]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen,
            nameof(FixedDip),
            IsValidRelation.FieldCalculation.Minus,
            new[] { "TempBathQualityOneLength", "TempBathQualityTwoLength","TempBathQualityThreeLength","TempBathQualityFourLength" },
           IsValidRelation.CollectionValue.Max,
            "MaxMeasMinusLength")]
        public double TempBathEvaluationDelay
        {
            // The relation attribute names FixedDip, a Minus calculation and the Max of the four
            // bath lengths. With FixedDip 10 and lengths 1, 4, 2 and 3, the largest length is 4,
            // so the reference is 10 minus 4 = 6, and a smaller-than test against 6 is named. The
            // lengths are listed as strings, so renaming a length property does not update them.
            get => _tempBathEvaluationDelay;
            set
            {
                if (_tempBathEvaluationDelay != value)
                {
                    // The setter validates nothing itself. A change in FixedDip or a bath length
                    // can alter this relation's outcome without any notification for this
                    // property.
                    _tempBathEvaluationDelay = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityOneHeigth
        /// </summary>
        public double TempBathQualityOneHeigthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityOneHeigth
        /// </summary>
        public double TempBathQualityOneHeigthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityOneHeigth
        /// </summary>
        public double TempBathQualityOneHeigthDefault { get; set; }

        /// <summary>
        /// TempBathQualityOneHeigth
        /// </summary>
        [IsInRange(nameof(TempBathQualityOneHeigthMinimum),
                 nameof(TempBathQualityOneHeigthMaximum))]
        public double TempBathQualityOneHeigth
        {
            // Bath height One carries only a range attribute, with no relation to other
            // properties.
            get => _tempBathQualityOneHeigth;
            set
            {
                if (_tempBathQualityOneHeigth != value)
                {
                    _tempBathQualityOneHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityTwoHeigth
        /// </summary>
        public double TempBathQualityTwoHeigthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityTwoHeigth
        /// </summary>
        public double TempBathQualityTwoHeigthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityTwoHeigth
        /// </summary>
        public double TempBathQualityTwoHeigthDefault { get; set; }

        /// <summary>
        /// TempBathQualityTwoHeigth
        /// </summary>
        [IsInRange(nameof(TempBathQualityTwoHeigthMinimum),
                 nameof(TempBathQualityTwoHeigthMaximum))]
        public double TempBathQualityTwoHeigth
        {
            // Bath height Two, range-checked against its own Minimum and Maximum only.
            get => _tempBathQualityTwoHeigth;
            set
            {
                if (_tempBathQualityTwoHeigth != value)
                {
                    _tempBathQualityTwoHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityThreeHeigth
        /// </summary>
        public double TempBathQualityThreeHeigthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityThreeHeigth
        /// </summary>
        public double TempBathQualityThreeHeigthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityThreeHeigth
        /// </summary>
        public double TempBathQualityThreeHeigthDefault { get; set; }

        /// <summary>
        /// TempBathQualityThreeHeigth
        /// </summary>
        [IsInRange(nameof(TempBathQualityThreeHeigthMinimum),
                 nameof(TempBathQualityThreeHeigthMaximum))]

        public double TempBathQualityThreeHeigth
        {
            // Bath height Three, range-checked against its own Minimum and Maximum only.
            get => _tempBathQualityThreeHeigth;
            set
            {
                if (_tempBathQualityThreeHeigth != value)
                {
                    _tempBathQualityThreeHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityFourHeigth
        /// </summary>
        public double TempBathQualityFourHeigthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityFourHeigth
        /// </summary>
        public double TempBathQualityFourHeigthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityFourHeigth
        /// </summary>
        public double TempBathQualityFourHeigthDefault { get; set; }

        /// <summary>
        /// TempBathQualityFourHeigth
        /// </summary>
        [IsInRange(nameof(TempBathQualityFourHeigthMinimum),
                 nameof(TempBathQualityFourHeigthMaximum))]
        public double TempBathQualityFourHeigth
        {
            // Bath height Four, range-checked against its own Minimum and Maximum only.
            get => _tempBathQualityFourHeigth;
            set
            {
                if (_tempBathQualityFourHeigth != value)
                {
                    _tempBathQualityFourHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityOneLength
        /// </summary>
        public double TempBathQualityOneLengthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityOneLength
        /// </summary>
        public double TempBathQualityOneLengthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityOneLength
        /// </summary>
        public double TempBathQualityOneLengthDefault { get; set; }

        /// <summary>
        /// TempBathQualityOneLength
        /// </summary>
        [IsInRange(nameof(TempBathQualityOneLengthMinimum),
                 nameof(TempBathQualityOneLengthMaximum))]
        public double TempBathQualityOneLength
        {
            // Bath length One is range-checked only, yet it is among the lengths whose maximum
            // feeds the TempBathEvaluationDelay relation. Raising it from 4 to 7 moves the
            // reference in the earlier example from 6 to 3.
            get => _tempBathQualityOneLength;
            set
            {
                if (_tempBathQualityOneLength != value)
                {
                    _tempBathQualityOneLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityTwoLength
        /// </summary>
        public double TempBathQualityTwoLengthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityTwoLength
        /// </summary>
        public double TempBathQualityTwoLengthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityTwoLength
        /// </summary>
        public double TempBathQualityTwoLengthDefault { get; set; }

        /// <summary>
        /// TempBathQualityTwoLength
        /// </summary>
        [IsInRange(nameof(TempBathQualityTwoLengthMinimum),
                 nameof(TempBathQualityTwoLengthMaximum))]
        public double TempBathQualityTwoLength
        {
            // Bath length Two, also part of the maximum used by the bath delay relation.
            get => _tempBathQualityTwoLength;
            set
            {
                if (_tempBathQualityTwoLength != value)
                {
                    _tempBathQualityTwoLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityThreeLength
        /// </summary>
        public double TempBathQualityThreeLengthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityThreeLength
        /// </summary>
        public double TempBathQualityThreeLengthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityThreeLength
        /// </summary>
        public double TempBathQualityThreeLengthDefault { get; set; }

        /// <summary>
        /// TempBathQualityThreeLength
        /// </summary>
        [IsInRange(nameof(TempBathQualityThreeLengthMinimum),
                 nameof(TempBathQualityThreeLengthMaximum))]
        public double TempBathQualityThreeLength
        {
            // Bath length Three, also part of the maximum used by the bath delay relation.
            get => _tempBathQualityThreeLength;
            set
            {
                if (_tempBathQualityThreeLength != value)
                {
                    _tempBathQualityThreeLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempBathQualityFourLength
        /// </summary>
        public double TempBathQualityFourLengthMinimum { get; set; }

        /// <summary>
        /// TempBathQualityFourLength
        /// </summary>
        public double TempBathQualityFourLengthMaximum { get; set; }

        /// <summary>
        /// TempBathQualityFourLength
        /// </summary>
        public double TempBathQualityFourLengthDefault { get; set; }

        /// <summary>
        /// TempBathQualityFourLength
        /// </summary>
        [IsInRange(nameof(TempBathQualityFourLengthMinimum),
                 nameof(TempBathQualityFourLengthMaximum))]
        public double TempBathQualityFourLength
        {
            // Bath length Four, also part of the maximum used by the bath delay relation.
            get => _tempBathQualityFourLength;
            set
            {
                if (_tempBathQualityFourLength != value)
                {
                    _tempBathQualityFourLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Integer method selector for the liquid evaluation. It has no validation attribute and is
        /// stored at key 144.
        /// </summary>
        public int TempLiqEvalMethod
        {
            get => _tempLiqEvalMethod;
            set
            {
                if (_tempLiqEvalMethod != value)
                {
                    _tempLiqEvalMethod = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqStartThreshold
        /// </summary>
        public double TempLiqStartThresholdMinimum { get; set; }

        /// <summary>
        /// TempLiqStartThreshold
        /// </summary>
        public double TempLiqStartThresholdMaximum { get; set; }

        /// <summary>
        /// TempLiqStartThreshold
        /// </summary>
        public double TempLiqStartThresholdDefault { get; set; }

        /// <summary>
        /// TempLiqStartThreshold
        /// </summary>
        [IsInRange(nameof(TempLiqStartThresholdMinimum),
                 nameof(TempLiqStartThresholdMaximum))]
        public double TempLiqStartThreshold
        {
            // Unlike the bath start threshold, the liquid start threshold carries only a range
            // attribute and no relation to BathLevelEndTemperature.
            get => _tempLiqStartThreshold;
            set
            {
                if (_tempLiqStartThreshold != value)
                {
                    _tempLiqStartThreshold = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Property for theminimum value of the TempLiqEvaluationDelay parameter
        /// </summary>
        public double TempLiqEvaluationDelayMinimum { get; set; }

        /// <summary>
        /// Property for the maximum value of the TempLiqEvaluationDelay parameter
        /// </summary>
        public double TempLiqEvaluationDelayMaximum { get; set; }

        /// <summary>
        /// Property for the default value of the TempLiqEvaluationDelay parameter
        /// </summary>
        public double TempLiqEvaluationDelayDefault { get; set; }

        /// <summary>
        /// Property for the edited or actual value of the TempLiqEvaluationDelay parameter
        /// </summary>
        [IsInRange(nameof(TempLiqEvaluationDelayMinimum),
            nameof(TempLiqEvaluationDelayMaximum))]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen,
            nameof(EvaluationTime),
            IsValidRelation.FieldCalculation.Minus,
            new[] { "TempLiqQualityOneLength", "TempLiqQualityTwoLength","TempLiqQualityThreeLength","TempLiqQualityFourLength" },
           IsValidRelation.CollectionValue.Max,
            "MaxMeasMinusLength")]
        public double TempLiqEvaluationDelay
        {
            // The relation names EvaluationTime minus the largest liquid length. With
            // EvaluationTime 30 and lengths 5, 8, 2 and 6, the reference is 30 minus 8 = 22, and a
            // smaller-than test against 22 is named.
            get => _tempLiqEvaluationDelay;
            set
            {
                if (_tempLiqEvaluationDelay != value)
                {
                    _tempLiqEvaluationDelay = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityOneHeigth
        /// </summary>
        public double TempLiqQualityOneHeigthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityOneHeigth
        /// </summary>
        public double TempLiqQualityOneHeigthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityOneHeigth
        /// </summary>
        public double TempLiqQualityOneHeigthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityOneHeigth
        /// </summary>
        [IsInRange(nameof(TempLiqQualityOneHeigthMinimum),
                 nameof(TempLiqQualityOneHeigthMaximum))]
        public double TempLiqQualityOneHeigth
        {
            // Liquid height One, range-checked against its own bounds only.
            get => _tempLiqQualityOneHeigth;
            set
            {
                if (_tempLiqQualityOneHeigth != value)
                {
                    _tempLiqQualityOneHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityTwoHeigth
        /// </summary>
        public double TempLiqQualityTwoHeigthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityTwoHeigth
        /// </summary>
        public double TempLiqQualityTwoHeigthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityTwoHeigth
        /// </summary>
        public double TempLiqQualityTwoHeigthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityTwoHeigth
        /// </summary>
        [IsInRange(nameof(TempLiqQualityTwoHeigthMinimum),
                 nameof(TempLiqQualityTwoHeigthMaximum))]
        public double TempLiqQualityTwoHeigth
        {
            // Liquid height Two, range-checked against its own bounds only.
            get => _tempLiqQualityTwoHeigth;
            set
            {
                if (_tempLiqQualityTwoHeigth != value)
                {
                    _tempLiqQualityTwoHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityThreeHeigth
        /// </summary>
        public double TempLiqQualityThreeHeigthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityThreeHeigth
        /// </summary>
        public double TempLiqQualityThreeHeigthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityThreeHeigth
        /// </summary>
        public double TempLiqQualityThreeHeigthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityThreeHeigth
        /// </summary>
        [IsInRange(nameof(TempLiqQualityThreeHeigthMinimum),
                 nameof(TempLiqQualityThreeHeigthMaximum))]
        public double TempLiqQualityThreeHeigth
        {
            // Liquid height Three, range-checked against its own bounds only.
            get => _tempLiqQualityThreeHeigth;
            set
            {
                if (_tempLiqQualityThreeHeigth != value)
                {
                    _tempLiqQualityThreeHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityFourHeigth
        /// </summary>
        public double TempLiqQualityFourHeigthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityFourHeigth
        /// </summary>
        public double TempLiqQualityFourHeigthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityFourHeigth
        /// </summary>
        public double TempLiqQualityFourHeigthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityFourHeigth
        /// </summary>
        [IsInRange(nameof(TempLiqQualityFourHeigthMinimum),
                 nameof(TempLiqQualityFourHeigthMaximum))]
        public double TempLiqQualityFourHeigth
        {
            // Liquid height Four, range-checked against its own bounds only.
            get => _tempLiqQualityFourHeigth;
            set
            {
                if (_tempLiqQualityFourHeigth != value)
                {
                    _tempLiqQualityFourHeigth = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityOneLength
        /// </summary>
        public double TempLiqQualityOneLengthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityOneLength
        /// </summary>
        public double TempLiqQualityOneLengthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityOneLength
        /// </summary>
        public double TempLiqQualityOneLengthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityOneLength
        /// </summary>
        [IsInRange(nameof(TempLiqQualityOneLengthMinimum),
                 nameof(TempLiqQualityOneLengthMaximum))]
        public double TempLiqQualityOneLength
        {
            // Liquid length One, range-checked itself and part of the maximum used by both the
            // liquid delay and FixedDip relations.
            get => _tempLiqQualityOneLength;
            set
            {
                if (_tempLiqQualityOneLength != value)
                {
                    _tempLiqQualityOneLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityTwoLength
        /// </summary>
        public double TempLiqQualityTwoLengthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityTwoLength
        /// </summary>
        public double TempLiqQualityTwoLengthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityTwoLength
        /// </summary>
        public double TempLiqQualityTwoLengthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityTwoLength
        /// </summary>
        [IsInRange(nameof(TempLiqQualityTwoLengthMinimum),
                 nameof(TempLiqQualityTwoLengthMaximum))]
        public double TempLiqQualityTwoLength
        {
            // Liquid length Two, part of the same maximum.
            get => _tempLiqQualityTwoLength;
            set
            {
                if (_tempLiqQualityTwoLength != value)
                {
                    _tempLiqQualityTwoLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityThreeLength
        /// </summary>
        public double TempLiqQualityThreeLengthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityThreeLength
        /// </summary>
        public double TempLiqQualityThreeLengthMaximum { get; set; }

        /// <summary>
        /// TempLiqQualityThreeLength
        /// </summary>
        public double TempLiqQualityThreeLengthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityThreeLength
        /// </summary>
        [IsInRange(nameof(TempLiqQualityThreeLengthMinimum),
                 nameof(TempLiqQualityThreeLengthMaximum))]
        public double TempLiqQualityThreeLength
        {
            // Liquid length Three, part of the same maximum.
            get => _tempLiqQualityThreeLength;
            set
            {
                if (_tempLiqQualityThreeLength != value)
                {
                    _tempLiqQualityThreeLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// TempLiqQualityFourLength
        /// </summary>
        public double TempLiqQualityFourLengthMinimum { get; set; }

        /// <summary>
        /// TempLiqQualityFourLength
        /// </summary>
        public double TempLiqQualityFourLengthMaximum { get; set; }
        /// <summary>
        /// TempLiqQualityFourLength
        /// </summary>
        public double TempLiqQualityFourLengthDefault { get; set; }

        /// <summary>
        /// TempLiqQualityFourLength
        /// </summary>
        [IsInRange(nameof(TempLiqQualityFourLengthMinimum),
                 nameof(TempLiqQualityFourLengthMaximum))]
        public double TempLiqQualityFourLength
        {
            // Liquid length Four, part of the same maximum.
            get => _tempLiqQualityFourLength;
            set
            {
                if (_tempLiqQualityFourLength != value)
                {
                    _tempLiqQualityFourLength = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// FixedDip
        /// </summary>
        public double FixedDipMinimum { get; set; }

        /// <summary>
        /// FixedDip
        /// </summary>
        public double FixedDipMaximum { get; set; }

        /// <summary>
        /// FixedDip
        /// </summary>
        public double FixedDipDefault { get; set; }

        /// <summary>
        /// FixedDip
        /// </summary>
        [IsInRange(nameof(FixedDipMinimum),
                 nameof(FixedDipMaximum))]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen,
            nameof(EvaluationTime),
            IsValidRelation.FieldCalculation.Minus,
            new[] { "TempLiqQualityOneLength", "TempLiqQualityTwoLength","TempLiqQualityThreeLength","TempLiqQualityFourLength" },
           IsValidRelation.CollectionValue.Max,
            "MaxMeasMinusLength")]
        public double FixedDip
        {
            // FixedDip carries the same relation arguments as TempLiqEvaluationDelay, against
            // EvaluationTime minus the largest liquid length. It is also the reference value for
            // the bath delay relation, so changing it affects two checks.
            get => _fixedDip;
            set
            {
                if (_fixedDip != value)
                {
                    _fixedDip = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// FixedDip
        /// </summary>
        public bool FixedDipAllowed => PresetId == 6;

        /// <summary>
        /// BondTestActive
        /// </summary>
        public bool BathLevelAllowed => PresetId != 9;

        /// <summary>
        /// BondTestActive
        /// </summary>
        public bool BathLevelEnabled
        {
            // BathLevelAllowed above is true for every PresetId except 9, and FixedDipAllowed is
            // true only for 6. Neither has a backing field, so the PresetId setter raises their
            // notifications. This flag is stored independently of BathLevelAllowed, and BeginEdit
            // and EndEdit move it regardless of that value.
            get => _bathLevelEnabled;
            set
            {
                // Guarded assignment of the flag that is stored as the bit value of key 74.
                if (_bathLevelEnabled != value)
                {
                    _bathLevelEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// EvaluationTime
        /// </summary>
        public double EvaluationTimeMinimum { get; set; }

        /// <summary>
        /// EvaluationTime
        /// </summary>
        public double EvaluationTimeMaximum { get; set; }

        /// <summary>
        /// TempCarbEvalTime
        /// </summary>
        public double EvaluationTimeDefault { get; set; }

        /// <summary>
        /// EvaluationTime
        /// </summary>
        [IsInRange(nameof(EvaluationTimeMinimum),
                 nameof(EvaluationTimeMaximum))]
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen,
            "FixedDip",
            "Fixeddip"
            )]
        public double EvaluationTime
        {
            // The relation names FixedDip as a string literal with a larger-than test, so
            // EvaluationTime 30 with FixedDip 10 is the ordering it names. EvaluationTime is also
            // the reference for the liquid delay and FixedDip relations.
            get => _evaluationTime;
            set
            {
                if (_evaluationTime != value)
                {
                    _evaluationTime = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 1 => Fixer Messtimer is enabled, reaction sorting
        /// 0 => Fixer Messtimer is suppressed
        /// </summary>
        public bool UseFixedMeasurementTime
        {
            get => _useFixedMeasurementTime;
            set
            {
           
                // Guarded assignment of the flag held as the bit value of key 149.
                if (_useFixedMeasurementTime != value)
                {
                    _useFixedMeasurementTime = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Temperature limit showed in the curve
        /// </summary>
        public double BathLevelEndTemperature { get; set; }

        /// <summary>
        /// ApplicationDisplayName
        /// </summary>
        [IsRequired("The application display name is mandatory.")]
        public string ApplicationDisplayName
        {
            // The IsRequired attribute carries its own message text. The setter stores null or
            // empty text unchanged.
            get => _applicationDisplayName;
            set
            {
                if (_applicationDisplayName != value)
                {
                    _applicationDisplayName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// UsedApplicationFormula
        /// </summary>
        public int UsedApplicationFormula
        {
            // Integer stored at key 241 with no validation attribute.
            get => _usedApplicationFormula;
            set
            {
                if (_usedApplicationFormula != value)
                {
                    _usedApplicationFormula = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// PresetId
        /// </summary>
        public int PresetId
        {
            get => _presetId;
            set
            {
                // Only a real change of PresetId triggers the three notifications below.
                if (_presetId != value)
                {
                    _presetId = value;
                    OnPropertyChanged();
                    // FixedDipAllowed and BathLevelAllowed are computed from PresetId and have no
                    // setters of their own, so their notifications must be raised here or
                    // listeners keep stale values. For example, moving from 6 to 9 turns both from
                    // true to false.
                    OnPropertyChanged(nameof(FixedDipAllowed));
                    OnPropertyChanged(nameof(BathLevelAllowed));
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the editable properties to the corresponding underlying 
        /// .NET model properties and calls BeginEdit on each existing model
        /// </summary>
        /// <param name="paramDictionary">Current parameter list from python</param>
        public void BeginEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary, int presetId)
        {

            // PresetId comes from the argument, not the dictionary, and is set before anything
            // else, so the allowed-flag notifications fire before any value loads.
            PresetId = presetId;
            // The display configuration is created empty when missing, because every assignment
            // below and the writes in EndEdit dereference it.
            if (ApplicationDisplayConfiguration == null)
            {
                ApplicationDisplayConfiguration = new ApplicationDisplayConfiguration();
            }
            // BathLevelEndTemperature is read from key 77, but that entry gets no BeginEdit,
            // EndEdit or CancelEdit and is never written back. Here it serves only as the
            // reference for the start threshold relation.
            BathLevelEndTemperature = paramDictionary[77].ParamDecimalValue.Value;

            // ColorTranslator.FromHtml parses each entry's text into a Color. The left and right
            // axis colours come from keys 171 and 176, and text it cannot parse makes the call
            // throw.
            ApplicationDisplayConfiguration.LeftYColor = ColorTranslator.FromHtml(paramDictionary[171].ParamAlphanumericValue);
            ApplicationDisplayConfiguration.RightYColor = ColorTranslator.FromHtml(paramDictionary[176].ParamAlphanumericValue);
            // The X axis colour is a fixed RGB value, not read from the dictionary and not written
            // back.
            ApplicationDisplayConfiguration.XColor = Color.FromArgb(238, 113, 0);
            // For both Y axes the lower key holds the maximum (left min 174 and max 173, right min
            // 179 and max 178), while the X axis uses 169 for min and 170 for max. Swapping a pair
            // silently inverts an axis.
            ApplicationDisplayConfiguration.LeftYMinValue = paramDictionary[174].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.LeftYMaxValue = paramDictionary[173].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMinValue = paramDictionary[179].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMaxValue = paramDictionary[178].ParamDecimalValue.Value;
            // Lance axis support is switched on unconditionally. Its right-axis limits come from
            // key 274 for the maximum and 273 for the minimum.
            ApplicationDisplayConfiguration.LanceAxisSupport = true;
            ApplicationDisplayConfiguration.RightYMaxValueLance = paramDictionary[274].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.RightYMinValueLance = paramDictionary[273].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.XMinValue = paramDictionary[169].ParamDecimalValue.Value;
            ApplicationDisplayConfiguration.XMaxValue = paramDictionary[170].ParamDecimalValue.Value;

            // All three axes are marked as used regardless of the dictionary contents.
            ApplicationDisplayConfiguration.LeftYUsed = true;
            ApplicationDisplayConfiguration.RightYUsed = true;
            ApplicationDisplayConfiguration.XUsed = true;

            // Both labels of the left axis come from key 172 and both of the right axis from key
            // 177, so the min and max labels of each axis are identical.
            ApplicationDisplayConfiguration.LeftYMinLabel = paramDictionary[172].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.LeftYMaxLabel = paramDictionary[172].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.RightYMinLabel = paramDictionary[177].ParamAlphanumericValue;
            ApplicationDisplayConfiguration.RightYMaxLabel = paramDictionary[177].ParamAlphanumericValue;


            // The display bounds take MaximumValue, MinimumValue and DefaultParamDecimalValue
            // straight from each entry. The defaults are assigned without .Value, unlike the
            // bounds further down.
            ApplicationDisplayConfiguration.LeftYMinValueMaximum = paramDictionary[174].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMinValueMinimum = paramDictionary[174].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMinValueDefault = paramDictionary[174].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.LeftYMaxValueMaximum = paramDictionary[173].MaximumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueMinimum = paramDictionary[173].MinimumValue;
            ApplicationDisplayConfiguration.LeftYMaxValueDefault = paramDictionary[173].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.RightYMinValueMaximum = paramDictionary[179].MaximumValue;
            ApplicationDisplayConfiguration.RightYMinValueMinimum = paramDictionary[179].MinimumValue;
            ApplicationDisplayConfiguration.RightYMinValueDefault = paramDictionary[179].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.RightYMaxValueMaximum = paramDictionary[178].MaximumValue;
            ApplicationDisplayConfiguration.RightYMaxValueMinimum = paramDictionary[178].MinimumValue;
            ApplicationDisplayConfiguration.RightYMaxValueDefault = paramDictionary[178].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.RightYMinValueLanceMaximum = paramDictionary[273].MaximumValue;
            ApplicationDisplayConfiguration.RightYMinValueLanceMinimum = paramDictionary[273].MinimumValue;
            ApplicationDisplayConfiguration.RightYMinValueLanceDefault = paramDictionary[273].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.RightYMaxValueLanceMaximum = paramDictionary[274].MaximumValue;
            ApplicationDisplayConfiguration.RightYMaxValueLanceMinimum = paramDictionary[274].MinimumValue;
            ApplicationDisplayConfiguration.RightYMaxValueLanceDefault = paramDictionary[274].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.XMinValueMaximum = paramDictionary[169].MaximumValue;
            ApplicationDisplayConfiguration.XMinValueMinimum = paramDictionary[169].MinimumValue;
            ApplicationDisplayConfiguration.XMinValueDefault = paramDictionary[169].DefaultParamDecimalValue;

            ApplicationDisplayConfiguration.XMaxValueMaximum = paramDictionary[170].MaximumValue;
            ApplicationDisplayConfiguration.XMaxValueMinimum = paramDictionary[170].MinimumValue;
            ApplicationDisplayConfiguration.XMaxValueDefault = paramDictionary[170].DefaultParamDecimalValue;

            // Opens an edit on each display limit entry that has a value loaded above, before any
            // of them can be changed and written back by EndEdit.
            paramDictionary[174].BeginEdit();
            paramDictionary[173].BeginEdit();
            paramDictionary[179].BeginEdit();
            paramDictionary[178].BeginEdit();
            paramDictionary[169].BeginEdit();
            paramDictionary[170].BeginEdit();

       

            // Values load through their setters, so each one that differs from the current field
            // raises a change notification as it arrives.
            TCtypeId = paramDictionary[148].ParamIntegerValue.Value;
            TempScaleId = paramDictionary[65].ParamIntegerValue.Value;
            // BurnoutId here comes from key 66, while the preset constructor copied it from
            // originalConfig.
            BurnoutId = paramDictionary[66].ParamIntegerValue.Value;
            TempBathEvalMethod = paramDictionary[143].ParamIntegerValue.Value;
            ApplicationDisplayName = paramDictionary[168].ParamAlphanumericValue;
            UsedApplicationFormula = paramDictionary[241].ParamIntegerValue.Value;

            // Each block reads the value first and then the Minimum, Maximum and Default of the
            // same entry. Because the setters do no range check, a value outside its freshly read
            // bounds still loads unchanged.
            TempBathStartThreshold = paramDictionary[145].ParamDecimalValue.Value;
            TempBathStartThresholdMinimum = paramDictionary[145].MinimumValue;
            TempBathStartThresholdMaximum = paramDictionary[145].MaximumValue;
            // The default is read with .Value, which expects entry 145 to hold a default.
            TempBathStartThresholdDefault = paramDictionary[145].DefaultParamDecimalValue.Value;

            // The bath evaluation delay reads key 150 here, a key the preset constructor does not
            // consult.
            TempBathEvaluationDelay = paramDictionary[150].ParamDecimalValue.Value;
            TempBathEvaluationDelayMinimum = paramDictionary[150].MinimumValue;
            TempBathEvaluationDelayMaximum = paramDictionary[150].MaximumValue;
            TempBathEvaluationDelayDefault = paramDictionary[150].DefaultParamDecimalValue.Value;

            TempBathQualityFourHeigth = paramDictionary[159].ParamDecimalValue.Value;
            TempBathQualityFourHeigthMinimum = paramDictionary[159].MinimumValue;
            TempBathQualityFourHeigthMaximum = paramDictionary[159].MaximumValue;
            TempBathQualityFourHeigthDefault = paramDictionary[159].DefaultParamDecimalValue.Value;

            TempBathQualityFourLength = paramDictionary[155].ParamDecimalValue.Value;
            TempBathQualityFourLengthMinimum = paramDictionary[155].MinimumValue;
            TempBathQualityFourLengthMaximum = paramDictionary[155].MaximumValue;
            TempBathQualityFourLengthDefault = paramDictionary[155].DefaultParamDecimalValue.Value;

            TempBathQualityThreeHeigth = paramDictionary[158].ParamDecimalValue.Value;
            TempBathQualityThreeHeigthMinimum = paramDictionary[158].MinimumValue;
            TempBathQualityThreeHeigthMaximum = paramDictionary[158].MaximumValue;
            TempBathQualityThreeHeigthDefault = paramDictionary[158].DefaultParamDecimalValue.Value;

            TempBathQualityThreeLength = paramDictionary[154].ParamDecimalValue.Value;
            TempBathQualityThreeLengthMinimum = paramDictionary[154].MinimumValue;
            TempBathQualityThreeLengthMaximum = paramDictionary[154].MaximumValue;
            TempBathQualityThreeLengthDefault = paramDictionary[154].DefaultParamDecimalValue.Value;

            TempBathQualityTwoHeigth = paramDictionary[157].ParamDecimalValue.Value;
            TempBathQualityTwoHeigthMinimum = paramDictionary[157].MinimumValue;
            TempBathQualityTwoHeigthMaximum = paramDictionary[157].MaximumValue;
            TempBathQualityTwoHeigthDefault = paramDictionary[157].DefaultParamDecimalValue.Value;

            TempBathQualityTwoLength = paramDictionary[153].ParamDecimalValue.Value;
            TempBathQualityTwoLengthMinimum = paramDictionary[153].MinimumValue;
            TempBathQualityTwoLengthMaximum = paramDictionary[153].MaximumValue;
            TempBathQualityTwoLengthDefault = paramDictionary[153].DefaultParamDecimalValue.Value;

            TempBathQualityOneHeigth = paramDictionary[156].ParamDecimalValue.Value;
            TempBathQualityOneHeigthMinimum = paramDictionary[156].MinimumValue;
            TempBathQualityOneHeigthMaximum = paramDictionary[156].MaximumValue;
            TempBathQualityOneHeigthDefault = paramDictionary[156].DefaultParamDecimalValue.Value;

            TempBathQualityOneLength = paramDictionary[152].ParamDecimalValue.Value;
            TempBathQualityOneLengthMinimum = paramDictionary[152].MinimumValue;
            TempBathQualityOneLengthMaximum = paramDictionary[152].MaximumValue;
            TempBathQualityOneLengthDefault = paramDictionary[152].DefaultParamDecimalValue.Value;

            // The liquid blocks below mirror the bath blocks, using keys 144, 147, 151 and 160 to
            // 167.
            TempLiqEvalMethod = paramDictionary[144].ParamIntegerValue.Value;
            TempLiqStartThreshold = paramDictionary[147].ParamDecimalValue.Value;
            TempLiqStartThresholdMinimum = paramDictionary[147].MinimumValue;
            TempLiqStartThresholdMaximum = paramDictionary[147].MaximumValue;
            TempLiqStartThresholdDefault = paramDictionary[147].DefaultParamDecimalValue.Value;

            TempLiqEvaluationDelay = paramDictionary[151].ParamDecimalValue.Value;
            TempLiqEvaluationDelayMinimum = paramDictionary[151].MinimumValue;
            TempLiqEvaluationDelayMaximum = paramDictionary[151].MaximumValue;
            TempLiqEvaluationDelayDefault = paramDictionary[151].DefaultParamDecimalValue.Value;

            TempLiqQualityFourHeigth = paramDictionary[167].ParamDecimalValue.Value;
            TempLiqQualityFourHeigthMinimum = paramDictionary[167].MinimumValue;
            TempLiqQualityFourHeigthMaximum = paramDictionary[167].MaximumValue;
            TempLiqQualityFourHeigthDefault = paramDictionary[167].DefaultParamDecimalValue.Value;

            TempLiqQualityFourLength = paramDictionary[163].ParamDecimalValue.Value;
            TempLiqQualityFourLengthMinimum = paramDictionary[163].MinimumValue;
            TempLiqQualityFourLengthMaximum = paramDictionary[163].MaximumValue;
            TempLiqQualityFourLengthDefault = paramDictionary[163].DefaultParamDecimalValue.Value;

            TempLiqQualityThreeHeigth = paramDictionary[166].ParamDecimalValue.Value;
            TempLiqQualityThreeHeigthMinimum = paramDictionary[166].MinimumValue;
            TempLiqQualityThreeHeigthMaximum = paramDictionary[166].MaximumValue;
            TempLiqQualityThreeHeigthDefault = paramDictionary[166].DefaultParamDecimalValue.Value;

            TempLiqQualityThreeLength = paramDictionary[162].ParamDecimalValue.Value;
            TempLiqQualityThreeLengthMinimum = paramDictionary[162].MinimumValue;
            TempLiqQualityThreeLengthMaximum = paramDictionary[162].MaximumValue;
            TempLiqQualityThreeLengthDefault = paramDictionary[162].DefaultParamDecimalValue.Value;

            TempLiqQualityTwoHeigth = paramDictionary[165].ParamDecimalValue.Value;
            TempLiqQualityTwoHeigthMinimum = paramDictionary[165].MinimumValue;
            TempLiqQualityTwoHeigthMaximum = paramDictionary[165].MaximumValue;
            TempLiqQualityTwoHeigthDefault = paramDictionary[165].DefaultParamDecimalValue.Value;

            TempLiqQualityTwoLength = paramDictionary[161].ParamDecimalValue.Value;
            TempLiqQualityTwoLengthMinimum = paramDictionary[161].MinimumValue;
            TempLiqQualityTwoLengthMaximum = paramDictionary[161].MaximumValue;
            TempLiqQualityTwoLengthDefault = paramDictionary[161].DefaultParamDecimalValue.Value;

            TempLiqQualityOneHeigth = paramDictionary[164].ParamDecimalValue.Value;
            TempLiqQualityOneHeigthMinimum = paramDictionary[164].MinimumValue;
            TempLiqQualityOneHeigthMaximum = paramDictionary[164].MaximumValue;
            TempLiqQualityOneHeigthDefault = paramDictionary[164].DefaultParamDecimalValue.Value;

            TempLiqQualityOneLength = paramDictionary[160].ParamDecimalValue.Value;
            TempLiqQualityOneLengthMinimum = paramDictionary[160].MinimumValue;
            TempLiqQualityOneLengthMaximum = paramDictionary[160].MaximumValue;
            TempLiqQualityOneLengthDefault = paramDictionary[160].DefaultParamDecimalValue.Value;

            // FixedDip and its bounds come from entry 141.
            FixedDip = paramDictionary[141].ParamDecimalValue.Value;
            FixedDipMinimum = paramDictionary[141].MinimumValue;
            FixedDipMaximum = paramDictionary[141].MaximumValue;
            FixedDipDefault = paramDictionary[141].DefaultParamDecimalValue.Value;

            // The flag is read from the bit value of key 74 with .Value, so that entry must hold a
            // bit.
            BathLevelEnabled = paramDictionary[74].ParamBitValue.Value;

            // EvaluationTime and its bounds come from entry 142, loaded here after FixedDip and
            // the liquid lengths it is related to.
            EvaluationTime = paramDictionary[142].ParamDecimalValue.Value;
            EvaluationTimeMinimum = paramDictionary[142].MinimumValue;
            EvaluationTimeMaximum = paramDictionary[142].MaximumValue;
            EvaluationTimeDefault = paramDictionary[142].DefaultParamDecimalValue.Value;

            // UseFixedMeasurementTime is read from the bit value of key 149.
            UseFixedMeasurementTime = paramDictionary[149].ParamBitValue.Value;


            // Edits are opened only after every value has been read. These are the entries EndEdit
            // later writes and closes, and CancelEdit rolls back.
            paramDictionary[148].BeginEdit();
            paramDictionary[65].BeginEdit();
            paramDictionary[66].BeginEdit();
            paramDictionary[143].BeginEdit();

            paramDictionary[145].BeginEdit();

            paramDictionary[150].BeginEdit();

            paramDictionary[159].BeginEdit();

            paramDictionary[155].BeginEdit();

            paramDictionary[158].BeginEdit();

            paramDictionary[154].BeginEdit();

            paramDictionary[157].BeginEdit();

            paramDictionary[153].BeginEdit();

            paramDictionary[156].BeginEdit();

            paramDictionary[152].BeginEdit();

            paramDictionary[144].BeginEdit();
            paramDictionary[147].BeginEdit();

            paramDictionary[151].BeginEdit();

            paramDictionary[167].BeginEdit();

            paramDictionary[163].BeginEdit();

            paramDictionary[166].BeginEdit();

            paramDictionary[162].BeginEdit();

            paramDictionary[165].BeginEdit();

            paramDictionary[161].BeginEdit();

            paramDictionary[164].BeginEdit();

            paramDictionary[160].BeginEdit();

            paramDictionary[141].BeginEdit();

            paramDictionary[74].BeginEdit();

            paramDictionary[142].BeginEdit();

            paramDictionary[149].BeginEdit();


            // The base BeginEdit runs last, after PresetId, the display configuration, all values
            // and all bounds are in place.
            BeginEdit();
        }

        /// <summary>
        /// Copies the updated and validated values into the corresponding
        /// .NET model properties and calls EndEdit on the underlying models.
        /// If the model is dirty after EndEdit, it is committed and updated.
        /// </summary>
        /// <param name="paramDictionary">Current parameter list from python</param>
        public void EndEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // BeginEdit must have run first. ApplicationDisplayConfiguration is dereferenced
            // without a null check, and each limit goes back to the key it was read from.
            paramDictionary[174].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMinValue;

            paramDictionary[173].ParamDecimalValue = ApplicationDisplayConfiguration.LeftYMaxValue;

            paramDictionary[179].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMinValue;

            paramDictionary[178].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMaxValue;

            // The lance limits go back to keys 273 (min) and 274 (max), matching how BeginEdit
            // read them.
            paramDictionary[273].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMinValueLance;

            paramDictionary[274].ParamDecimalValue = ApplicationDisplayConfiguration.RightYMaxValueLance;

            paramDictionary[169].ParamDecimalValue = ApplicationDisplayConfiguration.XMinValue;

            paramDictionary[170].ParamDecimalValue = ApplicationDisplayConfiguration.XMaxValue;

            // Only values are written back. Bounds, defaults, colours, labels, PresetId and
            // BathLevelEndTemperature are left in the dictionary as they were.
            paramDictionary[168].ParamAlphanumericValue = ApplicationDisplayName;
            paramDictionary[241].ParamIntegerValue = UsedApplicationFormula;

            // The integer ids return to their keys. ParamIntegerValue receives the int directly.
            paramDictionary[148].ParamIntegerValue = TCtypeId;
            paramDictionary[65].ParamIntegerValue = TempScaleId;
            paramDictionary[66].ParamIntegerValue = BurnoutId;
            paramDictionary[143].ParamIntegerValue = TempBathEvalMethod;

            // Each decimal value is assigned to ParamDecimalValue of the key it was loaded from.
            paramDictionary[145].ParamDecimalValue = TempBathStartThreshold;

            paramDictionary[150].ParamDecimalValue = TempBathEvaluationDelay;

            paramDictionary[159].ParamDecimalValue = TempBathQualityFourHeigth;

            paramDictionary[155].ParamDecimalValue = TempBathQualityFourLength;

            paramDictionary[158].ParamDecimalValue = TempBathQualityThreeHeigth;

            paramDictionary[154].ParamDecimalValue = TempBathQualityThreeLength;

            paramDictionary[157].ParamDecimalValue = TempBathQualityTwoHeigth;

            paramDictionary[153].ParamDecimalValue = TempBathQualityTwoLength;

            paramDictionary[156].ParamDecimalValue = TempBathQualityOneHeigth;

            paramDictionary[152].ParamDecimalValue = TempBathQualityOneLength;

            paramDictionary[144].ParamIntegerValue = TempLiqEvalMethod;
            paramDictionary[147].ParamDecimalValue = TempLiqStartThreshold;

            paramDictionary[151].ParamDecimalValue = TempLiqEvaluationDelay;

            paramDictionary[167].ParamDecimalValue = TempLiqQualityFourHeigth;

            paramDictionary[163].ParamDecimalValue = TempLiqQualityFourLength;

            paramDictionary[166].ParamDecimalValue = TempLiqQualityThreeHeigth;

            paramDictionary[162].ParamDecimalValue = TempLiqQualityThreeLength;

            paramDictionary[165].ParamDecimalValue = TempLiqQualityTwoHeigth;

            paramDictionary[161].ParamDecimalValue = TempLiqQualityTwoLength;

            paramDictionary[164].ParamDecimalValue = TempLiqQualityOneHeigth;

            paramDictionary[160].ParamDecimalValue = TempLiqQualityOneLength;

            // FixedDip goes back to key 141 and EvaluationTime to key 142 below, the pair its
            // relation ties together.
            paramDictionary[141].ParamDecimalValue = FixedDip;

            // The flags return as bit values to keys 74 and 149.
            paramDictionary[74].ParamBitValue = BathLevelEnabled;

            paramDictionary[142].ParamDecimalValue = EvaluationTime;

            paramDictionary[149].ParamBitValue = UseFixedMeasurementTime;



            // Edits are closed only after every value has been written, so each entry's EndEdit
            // sees its final value.
            paramDictionary[148].EndEdit();
            paramDictionary[65].EndEdit();
            paramDictionary[66].EndEdit();
            paramDictionary[143].EndEdit();

            paramDictionary[145].EndEdit();

            paramDictionary[150].EndEdit();

            paramDictionary[159].EndEdit();

            paramDictionary[155].EndEdit();

            paramDictionary[158].EndEdit();

            paramDictionary[154].EndEdit();

            paramDictionary[157].EndEdit();

            paramDictionary[153].EndEdit();

            paramDictionary[156].EndEdit();

            paramDictionary[152].EndEdit();

            paramDictionary[144].EndEdit();
            paramDictionary[147].EndEdit();

            paramDictionary[151].EndEdit();

            paramDictionary[167].EndEdit();

            paramDictionary[163].EndEdit();

            paramDictionary[166].EndEdit();

            paramDictionary[162].EndEdit();

            paramDictionary[165].EndEdit();

            paramDictionary[161].EndEdit();

            paramDictionary[164].EndEdit();

            paramDictionary[160].EndEdit();

            paramDictionary[273].EndEdit();
            paramDictionary[274].EndEdit();

            // The display limit entries are closed after the lance entries, independently of the
            // parameter entries above.
            paramDictionary[174].EndEdit();
            paramDictionary[173].EndEdit();
            paramDictionary[179].EndEdit();
            paramDictionary[178].EndEdit();
            paramDictionary[169].EndEdit();
            paramDictionary[170].EndEdit();

            // The FixedDip, flag and EvaluationTime entries are closed last.
            paramDictionary[141].EndEdit();
            paramDictionary[74].EndEdit();
            paramDictionary[142].EndEdit();
            paramDictionary[149].EndEdit();



            // The base EndEdit runs after all dictionary entries have been updated and closed.
            EndEdit();
        }

        /// <summary>
        /// Resets the object's state to unmodified by retrieving original values 
        /// from the underlying models through CancelEdit.
        /// </summary>
        public void CancelEdit(ref SerializableDictionary<int, UsedParameter> paramDictionary)
        {
            // The entries are rolled back one by one. This method does not reassign this object's
            // properties from the dictionary, so a later BeginEdit reloads them from the
            // rolled-back entries.
            paramDictionary[174].CancelEdit();
            paramDictionary[173].CancelEdit();
            paramDictionary[179].CancelEdit();
            paramDictionary[178].CancelEdit();
            paramDictionary[169].CancelEdit();
            paramDictionary[170].CancelEdit();

            // The integer id and eval method entries are rolled back next, followed by each bath
            // and liquid value entry.
            paramDictionary[148].CancelEdit();
            paramDictionary[65].CancelEdit();
            paramDictionary[66].CancelEdit();
            paramDictionary[143].CancelEdit();

            paramDictionary[145].CancelEdit();

            paramDictionary[150].CancelEdit();

            paramDictionary[159].CancelEdit();

            paramDictionary[155].CancelEdit();

            paramDictionary[158].CancelEdit();

            paramDictionary[154].CancelEdit();

            paramDictionary[157].CancelEdit();

            paramDictionary[153].CancelEdit();

            paramDictionary[156].CancelEdit();

            paramDictionary[152].CancelEdit();

            paramDictionary[144].CancelEdit();
            paramDictionary[147].CancelEdit();

            paramDictionary[151].CancelEdit();

            paramDictionary[167].CancelEdit();

            paramDictionary[163].CancelEdit();

            paramDictionary[166].CancelEdit();

            paramDictionary[162].CancelEdit();

            paramDictionary[165].CancelEdit();

            paramDictionary[161].CancelEdit();

            paramDictionary[164].CancelEdit();

            paramDictionary[160].CancelEdit();

            // FixedDip, the bath level flag, EvaluationTime and the fixed measurement flag entries
            // are rolled back last.
            paramDictionary[141].CancelEdit();

            paramDictionary[74].CancelEdit();

            paramDictionary[142].CancelEdit();

            paramDictionary[149].CancelEdit();

            // The base CancelEdit runs after the dictionary entries are rolled back.
            CancelEdit();
        }

        /// <summary>
        /// Copies the values of this object to a new object.
        /// </summary>
        /// <returns>New TempCarbonConfiguration object.</returns>
        public object Clone()
        {
            // Starts from the parameterless constructor, so every field begins at its default and
            // the display configuration is unset until assigned below. The setters raise
            // notifications on the clone as values arrive.
            TempCarbonConfiguration clone = new TempCarbonConfiguration();

            clone.BathLevelEndTemperature = this.BathLevelEndTemperature;
            clone.PresetName = this.PresetName;
            // Setting PresetId on the clone also raises its FixedDipAllowed and BathLevelAllowed
            // notifications.
            clone.PresetId = this.PresetId;
            // The display configuration is cloned rather than shared. A null display configuration
            // on this instance makes the Clone call throw a NullReferenceException.
            clone.ApplicationDisplayConfiguration = (ApplicationDisplayConfiguration)this.ApplicationDisplayConfiguration.Clone();

            // TCtypeId, TempScaleId, BurnoutId and BathLevelEndTemperature are each assigned twice
            // with the same value. The setter guard keeps the second assignment from notifying
            // again.
            clone.TCtypeId = this.TCtypeId;
            clone.TempScaleId = this.TempScaleId;
            clone.BurnoutId = this.BurnoutId;
            clone.BathLevelEndTemperature = this.BathLevelEndTemperature;
            clone.TCtypeId = this.TCtypeId;
            clone.TempScaleId = this.TempScaleId;
            clone.BurnoutId = this.BurnoutId;
            clone.TempBathEvalMethod = this.TempBathEvalMethod;
            clone.ApplicationDisplayName = this.ApplicationDisplayName;
            clone.UsedApplicationFormula = this.UsedApplicationFormula;

            // Each value is copied together with its Minimum, Maximum and Default, in the same
            // grouping the preset constructor uses, so the clone validates against the same
            // bounds.
            clone.TempBathStartThreshold = this.TempBathStartThreshold;
            clone.TempBathStartThresholdMinimum = this.TempBathStartThresholdMinimum;
            clone.TempBathStartThresholdMaximum = this.TempBathStartThresholdMaximum;
            clone.TempBathStartThresholdDefault = this.TempBathStartThresholdDefault;

            clone.TempBathEvaluationDelay = this.TempBathEvaluationDelay;
            clone.TempBathEvaluationDelayMinimum = this.TempBathEvaluationDelayMinimum;
            clone.TempBathEvaluationDelayMaximum = this.TempBathEvaluationDelayMaximum;
            clone.TempBathEvaluationDelayDefault = this.TempBathEvaluationDelayDefault;

            clone.TempBathQualityFourHeigth = this.TempBathQualityFourHeigth;
            clone.TempBathQualityFourHeigthMinimum = this.TempBathQualityFourHeigthMinimum;
            clone.TempBathQualityFourHeigthMaximum = this.TempBathQualityFourHeigthMaximum;
            clone.TempBathQualityFourHeigthDefault = this.TempBathQualityFourHeigthDefault;

            clone.TempBathQualityFourLength = this.TempBathQualityFourLength;
            clone.TempBathQualityFourLengthMinimum = this.TempBathQualityFourLengthMinimum;
            clone.TempBathQualityFourLengthMaximum = this.TempBathQualityFourLengthMaximum;
            clone.TempBathQualityFourLengthDefault = this.TempBathQualityFourLengthDefault;

            clone.TempBathQualityThreeHeigth = this.TempBathQualityThreeHeigth;
            clone.TempBathQualityThreeHeigthMinimum = this.TempBathQualityThreeHeigthMinimum;
            clone.TempBathQualityThreeHeigthMaximum = this.TempBathQualityThreeHeigthMaximum;
            clone.TempBathQualityThreeHeigthDefault = this.TempBathQualityThreeHeigthDefault;

            clone.TempBathQualityThreeLength = this.TempBathQualityThreeLength;
            clone.TempBathQualityThreeLengthMinimum = this.TempBathQualityThreeLengthMinimum;
            clone.TempBathQualityThreeLengthMaximum = this.TempBathQualityThreeLengthMaximum;
            clone.TempBathQualityThreeLengthDefault = this.TempBathQualityThreeLengthDefault;

            clone.TempBathQualityTwoHeigth = this.TempBathQualityTwoHeigth;
            clone.TempBathQualityTwoHeigthMinimum = this.TempBathQualityTwoHeigthMinimum;
            clone.TempBathQualityTwoHeigthMaximum = this.TempBathQualityTwoHeigthMaximum;
            clone.TempBathQualityTwoHeigthDefault = this.TempBathQualityTwoHeigthDefault;

            clone.TempBathQualityTwoLength = this.TempBathQualityTwoLength;
            clone.TempBathQualityTwoLengthMinimum = this.TempBathQualityTwoLengthMinimum;
            clone.TempBathQualityTwoLengthMaximum = this.TempBathQualityTwoLengthMaximum;
            clone.TempBathQualityTwoLengthDefault = this.TempBathQualityTwoLengthDefault;

            clone.TempBathQualityOneHeigth = this.TempBathQualityOneHeigth;
            clone.TempBathQualityOneHeigthMinimum = this.TempBathQualityOneHeigthMinimum;
            clone.TempBathQualityOneHeigthMaximum = this.TempBathQualityOneHeigthMaximum;
            clone.TempBathQualityOneHeigthDefault = this.TempBathQualityOneHeigthDefault;

            clone.TempBathQualityOneLength = this.TempBathQualityOneLength;
            clone.TempBathQualityOneLengthMinimum = this.TempBathQualityOneLengthMinimum;
            clone.TempBathQualityOneLengthMaximum = this.TempBathQualityOneLengthMaximum;
            clone.TempBathQualityOneLengthDefault = this.TempBathQualityOneLengthDefault;

            // The liquid group is copied the same way, with values and bounds side by side.
            clone.TempLiqEvalMethod = this.TempLiqEvalMethod;
            clone.TempLiqStartThreshold = this.TempLiqStartThreshold;
            clone.TempLiqStartThresholdMinimum = this.TempLiqStartThresholdMinimum;
            clone.TempLiqStartThresholdMaximum = this.TempLiqStartThresholdMaximum;
            clone.TempLiqStartThresholdDefault = this.TempLiqStartThresholdDefault;

            clone.TempLiqEvaluationDelay = this.TempLiqEvaluationDelay;
            clone.TempLiqEvaluationDelayMinimum = this.TempLiqEvaluationDelayMinimum;
            clone.TempLiqEvaluationDelayMaximum = this.TempLiqEvaluationDelayMaximum;
            clone.TempLiqEvaluationDelayDefault = this.TempLiqEvaluationDelayDefault;

            clone.TempLiqQualityFourHeigth = this.TempLiqQualityFourHeigth;
            clone.TempLiqQualityFourHeigthMinimum = this.TempLiqQualityFourHeigthMinimum;
            clone.TempLiqQualityFourHeigthMaximum = this.TempLiqQualityFourHeigthMaximum;
            clone.TempLiqQualityFourHeigthDefault = this.TempLiqQualityFourHeigthDefault;

            clone.TempLiqQualityFourLength = this.TempLiqQualityFourLength;
            clone.TempLiqQualityFourLengthMinimum = this.TempLiqQualityFourLengthMinimum;
            clone.TempLiqQualityFourLengthMaximum = this.TempLiqQualityFourLengthMaximum;
            clone.TempLiqQualityFourLengthDefault = this.TempLiqQualityFourLengthDefault;

            clone.TempLiqQualityThreeHeigth = this.TempLiqQualityThreeHeigth;
            clone.TempLiqQualityThreeHeigthMinimum = this.TempLiqQualityThreeHeigthMinimum;
            clone.TempLiqQualityThreeHeigthMaximum = this.TempLiqQualityThreeHeigthMaximum;
            clone.TempLiqQualityThreeHeigthDefault = this.TempLiqQualityThreeHeigthDefault;

            clone.TempLiqQualityThreeLength = this.TempLiqQualityThreeLength;
            clone.TempLiqQualityThreeLengthMinimum = this.TempLiqQualityThreeLengthMinimum;
            clone.TempLiqQualityThreeLengthMaximum = this.TempLiqQualityThreeLengthMaximum;
            clone.TempLiqQualityThreeLengthDefault = this.TempLiqQualityThreeLengthDefault;

            clone.TempLiqQualityTwoHeigth = this.TempLiqQualityTwoHeigth;
            clone.TempLiqQualityTwoHeigthMinimum = this.TempLiqQualityTwoHeigthMinimum;
            clone.TempLiqQualityTwoHeigthMaximum = this.TempLiqQualityTwoHeigthMaximum;
            clone.TempLiqQualityTwoHeigthDefault = this.TempLiqQualityTwoHeigthDefault;

            clone.TempLiqQualityTwoLength = this.TempLiqQualityTwoLength;
            clone.TempLiqQualityTwoLengthMinimum = this.TempLiqQualityTwoLengthMinimum;
            clone.TempLiqQualityTwoLengthMaximum = this.TempLiqQualityTwoLengthMaximum;
            clone.TempLiqQualityTwoLengthDefault = this.TempLiqQualityTwoLengthDefault;

            clone.TempLiqQualityOneHeigth = this.TempLiqQualityOneHeigth;
            clone.TempLiqQualityOneHeigthMinimum = this.TempLiqQualityOneHeigthMinimum;
            clone.TempLiqQualityOneHeigthMaximum = this.TempLiqQualityOneHeigthMaximum;
            clone.TempLiqQualityOneHeigthDefault = this.TempLiqQualityOneHeigthDefault;

            clone.TempLiqQualityOneLength = this.TempLiqQualityOneLength;
            clone.TempLiqQualityOneLengthMinimum = this.TempLiqQualityOneLengthMinimum;
            clone.TempLiqQualityOneLengthMaximum = this.TempLiqQualityOneLengthMaximum;
            clone.TempLiqQualityOneLengthDefault = this.TempLiqQualityOneLengthDefault;

            // FixedDip and EvaluationTime are copied with their bounds, so the relations between
            // them hold on the clone exactly as on this instance.
            clone.FixedDip = this.FixedDip;
            clone.FixedDipMinimum = this.FixedDipMinimum;
            clone.FixedDipMaximum = this.FixedDipMaximum;
            clone.FixedDipDefault = this.FixedDipDefault;

            // The flags copy as plain booleans with no bounds.
            clone.BathLevelEnabled = this.BathLevelEnabled;

            clone.EvaluationTime = this.EvaluationTime;
            clone.EvaluationTimeMinimum = this.EvaluationTimeMinimum;
            clone.EvaluationTimeMaximum = this.EvaluationTimeMaximum;
            clone.EvaluationTimeDefault = this.EvaluationTimeDefault;

            clone.UseFixedMeasurementTime = this.UseFixedMeasurementTime;

            // The clone is returned typed as object, so callers cast it back to
            // TempCarbonConfiguration.
            return clone;
        }

        #endregion
    }
}
