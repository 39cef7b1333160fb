/*
 * Shared constants: single-letter type codes, a fixed end timestamp, burnout and voltage limits,
 * and firmware version numbers for wired and wireless modules.
 */
namespace Cynerix.MultilabGlobal.Service.General.Constants
{
    using Cynerix.MultilabGlobal.Service.General.Enums;
    using Cynerix.MultilabGlobal.Service.General.Fault;

    public static class MlgConstant
    {
        /// <summary>
        /// Single-character codes; each letter in this class is distinct, so comparing against one
        /// never matches another.
        /// </summary>
        public const char BitChar = 'B';
        public const char DoubleChar = 'D';
        public const char IntChar = 'I';
        public const char AlphNumericChar = 'A';
        public const char ColorChar = 'C';
        public const char TemperatureScale = 'S';
        public const char ThermoCoupleType = 'T';
        public const char BurnOut = 'O';
        public const char EvaluationType = 'P';
        public const char ModeType = 'M';
        public const char Unit = 'U';
        public const char SerialOutput = 'L';
        public const char EvaluationTypeEntity = 'E';
        /// <summary>
        /// A fixed end timestamp string in year-month-day hour:minute:second form.
        /// </summary>
        public const string DtEnd = "9999-12-31 23:59:59";
        public const char SlagMode = 'G';
        public const char ConstantSettingValue = 'X';
        public const char TranslatedSettingValue = 'Y';

        /// <summary>
        /// With this resistance we define the burnout voltage of the wireless module ADC.
        /// An open probe is represented with the same resistor.
        /// </summary>
        public const double ADCBurnoutResistanceInOhm = 374 * 1000;
        public const double MaxPositiveBurnoutVoltage = 1.597;
        /// <summary>
        /// Gray and Tier wireless firmware each have a minimum and a latest number; for Gray both
        /// are 411, while Tier spans 528 to 590.
        /// </summary>
        public const int MinimumRequiredWirelessVersionNumberGray = 411;
        public const int LatestWirelessVersionNumberGray = 411;

        public const int MinimumRequiredWirelessVersionNumberTier = 528;
        public const int LatestWirelessVersionNumberTier = 590;
        public const int MinimumRequiredWiredVersionNumber = 303;
        /// <summary>
        /// Equals LatestWirelessVersionNumberTier, 590.
        /// </summary>
        public const int MinimumRequiredWirelesVersionBathLevelEmf = 590;
    }
}
