using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.TypesAndConstants
{
    /// <summary>
    /// The ids of the parameters the carbon (EconoCarb) configuration edits, by their ParameterName.
    /// </summary>
    public static class MethodParameterIds
    {
        /// <summary>
        /// These are const, so their numbers are copied into the code that uses them at build time.
        /// When ParameterName changes, callers in other assemblies keep the old ids until they are
        /// rebuilt. Being const also lets them serve as case labels.
        /// </summary>
        public const int TempScale = (int)ParameterName.UsedTemperatureScale;
        public const int Burnout = (int)ParameterName.Burnout;
        public const int FixedDip = (int)ParameterName.EconoCarbFixedDipTime;
        /// <summary>
        /// This maps to the maximum measurement time, so EvaluationTime and that enum member are
        /// the same id.
        /// </summary>
        public const int EvaluationTime = (int)ParameterName.EconoCarbMaximumMeasurementTime;
        public const int TempLiqEvalMethod = (int)ParameterName.EconoCarbEvaluationType;
        public const int TempLiqStartThreshold = (int)ParameterName.EconoCarbMinimumThreshold;
        public const int TcType = (int)ParameterName.EconoCarbUsedThermocoupleType;
        public const int UseFixedMeasTime = (int)ParameterName.EconoCarbFixedMeasurement;
        public const int TempLiqEvaluationDelay = (int)ParameterName.EconoCarbEvaluationDelay;
        public const int TempLiqQualityOneLength = (int)ParameterName.EconoCarbWindowLengthQualityOne;
        public const int TempLiqQualityTwoLength = (int)ParameterName.EconoCarbWindowLengthQualityTwo;
        public const int TempLiqQualityThreeLength = (int)ParameterName.EconoCarbWindowLengthQualityThree;
        public const int TempLiqQualityFourLength = (int)ParameterName.EconoCarbWindowLengthQualityFour;
        public const int TempLiqQualityOneHeigth = (int)ParameterName.EconoCarbWindowHeightQualityOne;
        public const int TempLiqQualityTwoHeigth = (int)ParameterName.EconoCarbWindowHeightQualityTwo;
        public const int TempLiqQualityThreeHeigth = (int)ParameterName.EconoCarbWindowHeightQualityThree;
        public const int TempLiqQualityFourHeigth = (int)ParameterName.EconoCarbWindowHeightQualityFour;
        public const int TmlDiagramXMin = (int)ParameterName.EconoCarbMinXAxisValue;
        public const int TmlDiagramXMax = (int)ParameterName.EconoCarbMaxXAxisValue;
        public const int TmlCurveYAxisColorL = (int)ParameterName.EconoCarbChannelColor;
        public const int TmlDiagramTempMaxL = (int)ParameterName.EconoCarbChannelMaxAxisValue;
        public const int TmlDiagramTempMinL = (int)ParameterName.EconoCarbChannelMinAxisValue;
        public const int TmlDiagramTempScaleL = (int)ParameterName.EconoCarbChannelUnitName;
    }
}
