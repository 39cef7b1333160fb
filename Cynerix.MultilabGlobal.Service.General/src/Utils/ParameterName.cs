namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  /// <summary>
  /// These numeric ids are stable identifiers. Never renumber or reuse a value, because stored
  /// parameter sets refer to them.
  /// </summary>
  public enum ParameterName
  {
    /// <summary>
    /// Ul and Ll are upper and lower limits for the Celox temperature and EMF channels.
    /// </summary>
    CeloxTmpUl = 1,
    CeloxTmpLl = 2,
    CeloxEmfUl = 3,
    CeloxEmfLl = 4,
    CeloxAoForCarbonLl = 5,
    SampleInterval = 6,
    CeloxTmpMinimumTreshold = 7,
    CeloxTmpMaximumTreshold = 8,
    CeloxTmpStartDebounce = 9,
    CeloxEmfMinimumTreshold = 10,
    CeloxEmfMaximumTreshold = 11,
    CeloxEmfStartDebounce = 12,
    EvaluationNameFirstChannel = 13,
    EvaluationNameSecondChannel = 14,
    EvaluationUnitFirstChannel = 15,
    EvaluationUnitSecondChannel = 16,
    /// <summary>
    /// Window length and height per channel are paired. The QualityTwo to QualityFour variants
    /// further down follow the same pairing.
    /// </summary>
    WindowLenghtFirstChannel = 17,
    WindowLenghtSecondChannel = 18,
    WindowHeightFirstChannel = 19,
    WindowHeightSecondChannel = 20,
    PostBufferSize = 21,
    PreBufferSize = 22,
    MaxCeloxMeasurementTime = 23,
    MaxTemperatureMeasurementTime = 24,
    SecondaryChannelTime = 25,
    ShowGreenLightDuringMeasurement = 26,
    EvaluationDelayFirstChannel = 27,
    EvaluationDelaySecondChannel = 28,
    ProbeDetectDebounce = 29,
    /// <summary>
    /// These ids are used as they stand, so keep the exact names when mapping.
    /// </summary>
    R50KidUl = 30,
    R50KidLl = 31,
    VOpenThr = 32,
    VShortThr = 33,
    TChrHoldoff = 34,
    CeloxApplicationDisplayName = 35,
    CeloxMinXAxixValue = 36,
    CeloxMaxXAxisValue = 37,
    CeloxFirstChannelDisplayName = 38,
    CeloxFirstChannelMinAxisValue = 39,
    CeloxFirstChannelMaxAxisValue = 40,
    CeloxFirstChannelUnitName = 41,
    CeloxFirstChannelColor = 42,
    CeloxSecondChannelDisplayName = 43,
    CeloxSecondChannelMinAxisValue = 44,
    CeloxSecondChannelMaxAxisValue = 45,
    CeloxSecondChannelUnitName = 46,
    CeloxSecondChannelColor = 47,
    FixedMeasurementTime = 48,
    /// <summary>
    /// Pairs are ordered length then height, first channel then second, for quality levels two to
    /// four. Quality one uses ids 17 to 20.
    /// </summary>
    WindowLenghtFirstChannelQualityTwo = 49,
    WindowHeightFirstChannelQualityTwo = 50,
    WindowLenghtFirstChannelQualityThree = 51,
    WindowHeightFirstChannelQualityThree = 52,
    WindowLenghtFirstChannelQualityFour = 53,
    WindowHeightFirstChannelQualityFour = 54,
    WindowLenghtSecondChannelQualityTwo = 55,
    WindowHeightSecondChannelQualityTwo = 56,
    WindowLenghtSecondChannelQualityThree = 57,
    WindowHeightSecondChannelQualityThree = 58,
    WindowLenghtSecondChannelQualityFour = 59,
    WindowHeightSecondChannelQualityFour = 60,
    MaxNumberOfLostSamples = 61,
    MaxNumberOfLostSamplesInBuffer = 62,
    MaxSizeLostSamplesBuffer = 63,
    UsedThermocoupleType = 64,
    UsedTemperatureScale = 65,
    Burnout = 66,
    CeloxFirstChannelObserverDebounce = 67,
    CeloxSecondChannelObserverDebounce = 68,
    EvalutionType = 69,
    TimeIntervalBetweenMeasurements = 70,
    HornTime = 71,
    HeatNumberMode = 72,
    ColdjunctionCompensationEnabled = 73,
    BathLevelEnabled = 74,
    /// <summary>
    /// The underscore names are part of the identifier. Renaming changes any name-based lookup.
    /// </summary>
    Bath_Level_Temperature_Rise = 75,
    Bath_Level_Temperature_Max_Drop = 76,
    Bath_Level_Temperature_Max = 77,
    Bath_Level_Temperature_Delay = 78,
    Bath_Level_Temperature_Window = 79,
    Bath_Level_Temperature_Min = 80,
    CheckmateDetectionTimeperiod = 81,
    CheckmateDetectionTempThreshold = 82,
    InsulationResistorZero = 83,
    InsulationResistorFullSpan = 84,
    SerialOutputSetting = 85,
    SlacEnabled = 86,
    SlacMode = 87,
    SlacMinimumStartValue = 88,
    SlacMaximumStartValue = 89,
    SlacStartDebounce = 90,
    SlacStartWindowLength = 91,
    SlacMinimumSlope = 92,
    SlacFilteringEnabled = 93,
    SlacFilterCoefficient = 94,
    SlacStartDelayTime = 95,
    SlacMinimumShape = 96,
    SlacMaximumMeasurementTime = 97,
    SlacMaximumNoise = 98,
    SlacMaximumSlope = 99,
    SlacPrebufferSize = 100,
    SlacPostbufferSize = 101,
    SlacApplicationDisplayName = 102,
    SlacMinXAxisValue = 103,
    SlacMaxXAxisValue = 104,
    SlacChannelDisplayName = 105,
    SlacChannelMaxAxisValue = 106,
    SlacChannelMinAxisValue = 107,
    SlacChannelUnitName = 108,
    SlacChannelColor = 109,
    SlacChannelObserverDebounce = 110,
    SlacEvaluationName = 111,
    SlacEvaluationUnit = 112,
    /// <summary>
    /// The DDL block spans 113 to 139 and follows the same display, axis and evaluation layout as
    /// Celox.
    /// </summary>
    EnableDDL = 113,
    DDLSlagDetectThresholdCurrent = 114,
    DDLSteelDetectThresholdCurrent = 115,
    DDLSlagSteelTravelTimeout = 116,
    DDL_IQ_LL = 117,
    DDL_IQ_UL = 118,
    DDLSampleInterval = 119,
    DDLProbeValidationTime = 120,
    DDLPreBuffering = 121,
    DDLPostBuffering = 122,
    DDLDisplayName = 123,
    DDLMinXAxis = 124,
    DDLMaxXAxis = 125,
    DDLFirstChannelColor = 126,
    DDLPrimaryChannelMinAxis = 127,
    DDLPrimaryChannelMaxAxis = 128,
    DDLPrimaryChannelName = 129,
    DDLPrimaryChannelUnit = 130,
    DDLSecondChannelColor = 131,
    DDLSecondaryChannelMinAxis = 132,
    DDLSecondaryChannelMaxAxis = 133,
    DDLSecondaryChannelName = 134,
    DDLSecondaryChannelUnit = 135,
    DDLEvalTypeFirstChannel = 136,
    DDLEvalUnitFirstChannel = 137,
    DDLEvalTypeSecondChannel = 138,
    DDLEvalUnitSecondChannel = 139,
    /// <summary>
    /// The TapTip block spans 140 to 189 and carries both primary and secondary channels. Window
    /// sizes cover qualities one to four.
    /// </summary>
    EnableTapTip = 140,
    TapTipFixedDipTime = 141,
    TapTipMaximumMeasurementTime = 142,
    TapTipPrimaryChannelEvaluationType = 143,
    TapTipSecondaryChannelEvaluationType = 144,
    TapTipPrimaryChannelMinimumThreshold = 145,
    TapTipPrimaryChannelMaximumThreshold = 146,
    TapTipSecondaryChannelEvaluationMinimumThreshold = 147,
    TapTipUsedThermocoupleType = 148,
    TapTipFixedMeasurement = 149,
    TapTipPrimaryChannelEvaluationDelay = 150,
    TapTipSecondaryChannelEvaluationDelay = 151,
    TapTipPrimaryChannelWindowLengthQualityOne = 152,
    TapTipPrimaryChannelWindowLengthQualityTwo = 153,
    TapTipPrimaryChannelWindowLengthQualityThree = 154,
    TapTipPrimaryChannelWindowLengthQualityFour = 155,
    TapTipPrimaryChannelWindowHeightQualityOne = 156,
    TapTipPrimaryChannelWindowHeightQualityTwo = 157,
    TapTipPrimaryChannelWindowHeightQualityThree = 158,
    TapTipPrimaryChannelWindowHeightQualityFour = 159,
    TapTipSecondaryChannelWindowLengthQualityOne = 160,
    TapTipSecondaryChannelWindowLengthQualityTwo = 161,
    TapTipSecondaryChannelWindowLengthQualityThree = 162,
    TapTipSecondaryChannelWindowLengthQualityFour = 163,
    TapTipSecondaryChannelWindowHeightQualityOne = 164,
    TapTipSecondaryChannelWindowHeightQualityTwo = 165,
    TapTipSecondaryChannelWindowHeightQualityThree = 166,
    TapTipSecondaryChannelWindowHeightQualityFour = 167,
    TapTipApplicationDisplayName = 168,
    TapTipMinXAxisValue = 169,
    TapTipMaxXAxisValue = 170,
    TapTipPrimaryChannelColor = 171,
    TapTipPrimaryChannelDisplayName = 172,
    TapTipPrimaryChannelMaxAxisValue = 173,
    TapTipPrimaryChannelMinAxisValue = 174,
    TapTipPrimaryChannelUnitName = 175,
    TapTipSecondaryChannelColor = 176,
    TapTipSecondaryChannelDisplayName = 177,
    TapTipSecondaryChannelMaxAxisValue = 178,
    TapTipSecondaryChannelMinAxisValue = 179,
    TapTipSecondaryChannelUnitName = 180,

    /// <summary>
    /// 181 to 189 were appended after the display block. Order by value, not grouping, defines the
    /// id.
    /// </summary>
    TapTipPrimaryChannelStartDebounce = 181,
    TapTipPrimaryChannelObserverDebounce = 182,
    TapTipSecondaryChannelObserverDebounce = 183,

    TapTipPrimaryChannelEvaluationName = 184,
    TapTipPrimaryChannelEvaluationUnit = 185,
    TapTipSecondaryChannelEvaluationName = 186,
    TapTipSecondaryChannelEvaluationUnit = 187,

    TapTipPrebufferSize = 188,
    TapTipPostbufferSize = 189,

    /// <summary>
    /// The EconoCarb block spans 190 to 220 and has a single channel, so it has no primary or
    /// secondary variants.
    /// </summary>
    EnableEconoCarb = 190,
    EconoCarbFixedDipTime = 191,
    EconoCarbMaximumMeasurementTime = 192,
    EconoCarbEvaluationType = 193,
    EconoCarbMinimumThreshold = 194,
    EconoCarbMaximumThreshold = 195,
    EconoCarbUsedThermocoupleType = 196,
    EconoCarbFixedMeasurement = 197,
    EconoCarbEvaluationDelay = 198,
    EconoCarbWindowLengthQualityOne = 199,
    EconoCarbWindowLengthQualityTwo = 200,
    EconoCarbWindowLengthQualityThree = 201,
    EconoCarbWindowLengthQualityFour = 202,
    EconoCarbWindowHeightQualityOne = 203,
    EconoCarbWindowHeightQualityTwo = 204,
    EconoCarbWindowHeightQualityThree = 205,
    EconoCarbWindowHeightQualityFour = 206,
    EconoCarbApplicationDisplayName = 207,
    EconoCarbMinXAxisValue = 208,
    EconoCarbMaxXAxisValue = 209,
    EconoCarbChannelColor = 210,
    EconoCarbChannelDisplayName = 211,
    EconoCarbChannelMaxAxisValue = 212,
    EconoCarbChannelMinAxisValue = 213,
    EconoCarbChannelUnitName = 214,

    EconoCarbStartDebounce = 215,
    EconoCarbChannelObserverDebounce = 216,

    EconoCarbChannelEvaluationName = 217,
    EconoCarbChannelEvaluationUnit = 218,

    EconoCarbPrebufferSize = 219,
    EconoCarbPostbufferSize = 220,

    /// <summary>
    /// From 221 onward, ids are added as cross-application settings rather than per-application
    /// blocks.
    /// </summary>
    CeloxCurveGradingEnabled = 221,
    TapTipCurveGradingEnabled = 222,
    EconOCarbCurveGradingEnabled = 223,
    CeloxSecondaryChannelEvaluationType = 224,
    EnableCelox = 225,

    // Calculation error concept: Concept not available for release
    CalculationError = 226,
    // Calculation error concept: Distinguish Missing data for quality 3 R2.1 and Quality 4/R2.2.
    MissingDataError = 227,
    // Calculation error concept: QualityTwo-Four - Not applicable error must later be configurable
    NotApplicableError = 228,

    // The following primary, secondary and tertiary axis thickness parameter are used for evaluation curve display (Master Screen - Curve Tab) per application and probe type
    // In this context primary represents the in reaction high signal or the steeper signal; Secondary axis thickness norms in reaction low signal or the smoother signal; tertiary axis 
    // represents the onset of reaction signal.
    PrimaryAxisThickness = 229,
    /// <summary>
    /// Primary is the steeper signal, secondary the smoother one, tertiary the onset of reaction,
    /// as described above.
    /// </summary>
    SecondaryAxisThickness = 230,
    TertiaryAxisThickness = 231,

    EnableCheckmateDetection = 232,
    SuppressCheckmateCommunication = 233,
    CheckmateHeatNumberIdentifier = 234,
    CeloxCurveGradingAllowed = 235,
    CeloxTemperatureDisplayName = 236,
    CeloxParameterPresetMode = 237,

    /// <summary>
    /// One formula id per application, 238 to 242, in the same order as the Enable ids.
    /// </summary>
    CeloxApplicationFormulaId = 238,
    SlacApplicationFormulaId = 239,
    DDLApplicationFormulaId = 240,
    TapTipApplicationFormulaId = 241,
    EconOCarbApplicationFormulaId = 242,
    BlueLampVisible = 243,

    /// <summary>
    /// The suffixes 1400 and 1250 are part of the name. Treat them as separate ids, not as values.
    /// </summary>
    HotMetalMaxMeasurementTimeAt1400 = 244,
    HotMetalMaxMeasurementTimeAt1250 = 245,

    /// <summary>
    /// Offsets per channel are split into temperature and EMF, two for each of channels 1 and 2.
    /// </summary>
    Channel1TmpOffset = 246,
    Channel1EmfOffset = 247,
    Channel2TmpOffset = 248,
    Channel2EmfOffset = 249,

    SlacMaximumShape = 250,
    SlacAverageFilteringEnabled = 251,

    HotMetalMaxTempThreshold = 252,
    HotMetalMinTempThreshold = 253,
    HotMetalMaxMeasurementProportionalTimeEnabled = 254,

    DiscardEmfForTempProbes = 255,
    EmfSignalEvalutionToDiscardEmfForTempProbes = 256,
    ProportionalTimeBasedWindowLength = 257,
    ProportionalTimeBasedWindowHeight = 258,
    SlacStartDelay = 259,

    CeloxEmfChannelFixedToPositiveBO = 260,
    HotMetalEmfStartThresholdUsingNegativeBO = 261,
    HotMetalEmfStartThresholdUsingPositiveBO = 262,
    /// <summary>
    /// 263 is the last contiguous id. Later blocks are not in value order.
    /// </summary>
    EmfStartThreshold = 263, //Hot Metal Start Threshold  for Hot Metal with E. Emf Actual value 3

    #region Bath level EMF detection
    /// <summary>
    /// Enabled is 272 although it is listed first. The block takes 264 to 272 plus 277 and 279 to
    /// 285. 278 and 281 are unassigned, so check for collisions before adding an id.
    /// </summary>
    BathLevelEmf_Enabled = 272, // Is the EMF bath level detection enabled
    /// <summary>
    /// The mean over this many samples decides the bath level. Zero would leave no samples to
    /// average.
    /// </summary>
    BathLevelEmf_DetectionDuration = 264, // In samples; These samples are used to calculate the mean EMF value used for the bath level decision.
    BathLevelEmf_RiseDetectionTmp_Threshold = 265, // In deg/sec; If exceeded a check for OXR compliance is done
    BathLevelEmf_RiseDetectionEmf_Threshold = 266, // In uV/sec; If exceeded a check for OXR compliance is done
    BathlevelEmf_RiseDetectionTmp_NrOfSamples = 267, // In Samples; Required samples exceeding the temperature threshold
    BathlevelEmf_RiseDetectionEmf_NrOfSamples = 268, // In Samples; Required samples exceeding the EMF threshold

    BathLevelEmf_FilterLengthTmp = 269, // In samples; Number of averaged samples in temperature filter
    BathLevelEmf_FilterLengthEmf = 270, // In samples; Number of averaged samples in EMF filter

    /// <summary>
    /// If more samples than this pass between evaluations, the decision is skipped rather than made
    /// on stale data.
    /// </summary>
    BathLevelEmf_MaxSamplesBetweenEvaluations = 271, // SKip decision if this value is exceeded              

    BathLevelEmf_EmfOnlyDetectionThreshold = 277, // In uV; Threshold for Emf Only Bath Level Detection

    /// <summary>
    /// Start and end bound a window in seconds around a new measurement's start point.
    /// </summary>
    BathLevelEmf_MultilanceSearchWindow_Start = 279, // In seconds; Search window in seconds around the starting point of a new measurement, taken from the  previously evaluated bath level decision samples
    BathLevelEmf_MultilanceSearchWindow_End = 280, // In seconds; Search window in seconds around the starting point of a new measurement, taken from the  previously evaluated bath level decision samples

    /// <summary>
    /// 0 selects averaging across the gap and 1 selects Ryman. Other values are not defined here.
    /// </summary>
    BathLevelEMF_EvaluationMethodQuality1 = 282, // (0=AVERAGE;1=RYMAN);Evaluattion defines how the temperature gaps are filled in; Average==> Values left and right of the gap are averaged; Ryman=> deduce the next 5 values, but never g.t. propep delivery;
    BathLevelEMF_EvaluationMethodQuality2 = 283, // (0=AVERAGE;1=RYMAN);Evaluattion defines how the temperature gaps are filled in; Average==> Values left and right of the gap are averaged; Ryman=> deduce the next 5 values, but never g.t. propep delivery;

    BathLevelEmf_EmfEvalWindowOffsetEnabled=284,// is offset enabled
    /// <summary>
    /// The window end is taken as the fixed measuring time minus this value, and only when 284 is
    /// enabled.
    /// </summary>
    BathLevelEmf_EmfEvalWindowOffset=285,// fixmeasuring time minus this value 

    #endregion Bath level EMF detection

    /// <summary>
    /// 273 to 276 sit between bath-level ids. Their values are fixed even though they are declared
    /// after the region.
    /// </summary>
    LanceLowerLimit=273,
    LanceUpperLimit=274,

    TapTipParameterPresetMode=275,
    VisualizeLancePositionCurve=276,

    QuiKTapEmfStopThreshold=286,

    /// <summary>
    /// Read by the measurement applications with no id of their own in the settings database;
    /// numbered from 1000 so they stay clear of the database ids.
    /// </summary>
    SCConfAppEnableSecondaryChannelMinMax = 1000,
    SCConfAppBathLevelEmfLoggingTime = 1001,
    PeriodBeforeProbeWithdrawalWarningIndicatorInSec = 1003,
    PeriodBeforeHornInSec = 1004,
    DurationOfRedLampInSeconds = 1005,
    SlacApplicationEvalDelayTime = 1006,
    ShortCircuitMaximumVoltage = 1007,
    PRIMARY_WIRE_BREAK_EVALUATION_TYPE = 1008,
    SECONDARY_WIRE_BREAK_EVALUATION_TYPE = 1009,
    DLLThreshold = 1101,
    DLLMinTime = 1102,
    BathLevelEmfQualityOneEnabled = 1200,
    BathLevelEmfQualityTwoEnabled = 1201,
    BathLevelDetectionContactMemoryActive = 1202,
    OnlyOnCorrectCalibrationValue = 1203,
  }

}
