/*
 * Holds the power management and ultrasonic settings of the wireless modules as one versioned
 * record, validated by the range and relation attributes on its properties. A record is read
 * either for the configuration that is currently active or for a given parameter set version, in
 * both cases through InstrumentParamNamedSetVerion, which links a version set to a
 * PowerManagementId. This class stores changes only as new rows: InsertNewVersion writes the
 * current values in the caller's transaction and returns the generated id for linking to a
 * version. The *Default properties are filled only by the constructor and are neither read nor
 * written by the queries.
 */
using System;
using System.Data.SqlClient;
using Cynerix.iM2.Wireless.CommandParser.Enum;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [CLSCompliant(false)]
    public class WirelessPowerManagement : DataEntityBase
    {
        /// <summary>
        /// Backing field for EnableFakeSleep, whose setter raises change notification only when the
        /// value actually differs.
        /// </summary>
        private bool _enableFakeSleep;
        /// <summary>
        /// Backing fields for the ultrasonic and RSSI settings; their setters raise
        /// OnPropertyChanged on every assignment, even an unchanged one.
        /// </summary>
        private UsGain _ultrasonicGainPlace1;
        private UsGain _ultrasonicGainPlace2;
        private bool _shortPolePlace1;
        private bool _shortPolePlace2;
        private int _ultrasonicRssiLowerLimit;
        private int _ultrasonicRssiUpperLimit;

        /// <summary>
        /// Identity of the stored row; set from the query results and not part of the insert, where
        /// the database generates it.
        /// </summary>
        public int PowerManagementId { get; set; }

        /// <summary>
        /// Each *Default property holds the value the constructor assigns for its setting, kept
        /// beside the editable property that the validation attributes check.
        /// </summary>
        public int DisplayBrightnessDefault { get; set; }

        /// <summary>
        /// Accepted only between 0 and 255, as RangeValidator treats both bounds as inclusive.
        /// </summary>
        [IsInRange(0, 255)]
        public int DisplayBrightness { get; set; }
        public int ModuleSleepTimeoutDefault { get; set; }

        /// <summary>
        /// Given four bounds instead of two; RangeValidator accepts a value that lies inside any
        /// one of the attribute's ranges.
        /// </summary>
        [IsInRange(0, 0, 10, 255)]
        public int ModuleSleepTimeout { get; set; }
        public int MotionDetectionSamplesDefault { get; set; }

        [IsInRange(0, 255)]
        public int MotionDetectionSamples { get; set; }
        public int MotionDetectionTimeDefault { get; set; }

        [IsInRange(0, 255)]
        public int MotionDetectionTime { get; set; }
        public int ThresholdWidthDefault { get; set; }

        [IsInRange(0, 255)]
        public int ThresholdWidth { get; set; }
        public int ActivityThresholdMotionDetectionDefault { get; set; }

        [IsInRange(0, 255)]
        public int ActivityThresholdMotionDetection { get; set; }
        public int ActivityThresholdStandbyDefault { get; set; }

        [IsInRange(0, 255)]
        public int ActivityThresholdStandby { get; set; }
        public int ActivityThresholdNormalDefault { get; set; }

        [IsInRange(0, 255)]
        public int ActivityThresholdNormal { get; set; }

        /// <summary>
        /// Must stay within 0 to 5000 and below EnsonicBatteryFullThreshold; with the constructor's
        /// full threshold of 3100, a warning threshold of 3100 fails because the comparison is
        /// strict.
        /// </summary>
        [IsInRange(0, 5000)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "EnsonicBatteryFullThreshold")]
        public int EnsonicBatteryWarningThreshold { get; set; }

        /// <summary>
        /// Must lie below both the full and the warning threshold, so the three battery levels keep
        /// the order inhibit below warning below full.
        /// </summary>
        [IsInRange(0, 5000)]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "EnsonicBatteryFullThreshold")]
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "EnsonicBatteryWarningThreshold")]
        public int EnsonicInhibitMeasurementsBatteryThreshold { get; set; }

        [IsInRange(0, 5000)]
        public int EnsonicBatteryFullThreshold { get; set; }

        public bool EnableFakeSleep
        {
            get { return _enableFakeSleep; }
            set
            {
                if (_enableFakeSleep != value)
                {
                    _enableFakeSleep = value;
                    OnPropertyChanged("EnableFakeSleep");
                }
            }
        }
        public int DisplaySaverTimeDefault { get; set; }

        [IsInRange(0, 255)]
        public int DisplaySaverTime { get; set; }
        public int KeepAliveTimeDefault { get; set; }

        [IsInRange(0, 255)]
        public int KeepAliveTime { get; set; }
        public int MinAllowedBatteryPercentageDefault { get; set; }

        [IsInRange(0, 100)]
        public int MinAllowedBatteryPercentage { get; set; }

        /// <summary>
        /// Gain per place, stored as its integer enum value by InsertNewVersion and set to AutoGain
        /// for both places by the constructor.
        /// </summary>
        public UsGain UltrasonicGainPlace1
        {
            get
            {
                return _ultrasonicGainPlace1;
            }
            set
            {
                _ultrasonicGainPlace1 = value;
                OnPropertyChanged("UltrasonicGainPlace1");
            }
        }

        public UsGain UltrasonicGainPlace2
        {
            get
            {
                return _ultrasonicGainPlace2;
            }
            set
            {
                _ultrasonicGainPlace2 = value;
                OnPropertyChanged("UltrasonicGainPlace2");
            }
        }

        public bool ShortPolePlace1
        {
            get
            {
                return _shortPolePlace1;
            }
            set
            {
                _shortPolePlace1 = value;
                OnPropertyChanged("ShortPolePlace1");
            }
        }

        public bool ShortPolePlace2
        {
            get
            {
                return _shortPolePlace2;
            }
            set
            {
                _shortPolePlace2 = value;
                OnPropertyChanged("ShortPolePlace2");
            }
        }
        /// <summary>
        /// The lower and upper RSSI limits carry mirrored relations, so equal limits fail on both
        /// properties while a pair such as 20 and 80 passes on both.
        /// </summary>
        [IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "UltrasonicRssiUpperLimit")]
        public int UltrasonicRssiLowerLimit
        {
            get
            {
                return _ultrasonicRssiLowerLimit;
            }
            set
            {
                _ultrasonicRssiLowerLimit = value;
                OnPropertyChanged("UltrasonicRssiLowerLimit");
            }
        }
        [IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "UltrasonicRssiLowerLimit")]
        public int UltrasonicRssiUpperLimit
        {
            get
            {
                return _ultrasonicRssiUpperLimit;
            }
            set
            {
                _ultrasonicRssiUpperLimit = value;
                OnPropertyChanged("UltrasonicRssiUpperLimit");
            }
        }

        /// <summary>
        /// Fills the *Default values and gives EnsonicBatteryFullThreshold and both ultrasonic
        /// gains a starting value; every other editable setting keeps its type default, 0 or false,
        /// until set.
        /// </summary>
        public WirelessPowerManagement()
        {
            ActivityThresholdMotionDetectionDefault = 128;
            ActivityThresholdNormalDefault = 80;
            ActivityThresholdStandbyDefault = 500;
            DisplayBrightnessDefault = 50;
            DisplaySaverTimeDefault = 5;
            KeepAliveTimeDefault = 0;
            MinAllowedBatteryPercentageDefault = 10;
            ModuleSleepTimeoutDefault = 35;
            MotionDetectionSamplesDefault = 6;
            MotionDetectionTimeDefault = 1;
            ThresholdWidthDefault = 3;
            // Unlike the lines above, this sets the editable full threshold itself rather than a
            // default, so the relation checks on the warning and inhibit thresholds compare
            // against 3100 until another value is set.
            EnsonicBatteryFullThreshold = 3100;
            UltrasonicGainPlace1 = UsGain.AutoGain;
            UltrasonicGainPlace2 = UsGain.AutoGain;
        }

        /// <summary>
        /// Follows Config rows with IsCurrentlyActive = 1 through CurrentParamVersionId to the
        /// version set and then to its power management row; the column aliases rename
        /// MinAllowedBatteryLevel to the MinAllowedBatteryPercentage property.
        /// </summary>
        public static WirelessPowerManagement GetCurrentSettings()
        {
            string selectStatement = @"  SELECT  p.PowerManagementId, DisplayBrightness,ModuleSleepTimeout,MotionDetectionSamples,
            	                    MotionDetectionTime,ThresholdWidth,ActivityThresholdMotionDetection,ActivityThresholdStandby,
                                    ActivityThresholdNormal,EnableFakeSleep EnableFakeSleep,
                                    DisplaySaverTime DisplaySaverTime, KeepAliveTime KeepAliveTime, MinAllowedBatteryLevel MinAllowedBatteryPercentage,
                                    EnsonicBatteryWarningThreshold EnsonicBatteryWarningThreshold,
                                    EnsonicInhibitMeasurementsBatteryThreshold EnsonicInhibitMeasurementsBatteryThreshold, EnsonicBatteryFullThreshold,
                                    UltrasonicGainPlace1, UltrasonicGainPlace2, ShortPolePlace1, ShortPolePlace2, UltrasonicRssiLowerLimit, UltrasonicRssiUpperLimit
                            FROM WirelessModulePowerManagement p 
                            JOIN InstrumentParamNamedSetVerion v ON p.PowerManagementId = v.PowerManagementId
                            JOIN Config c ON c.CurrentParamVersionId = v.VersionSetId
                            WHERE c.IsCurrentlyActive = 1";

            WirelessPowerManagement result = null;

            // A DataManager is opened for this one read and disposed before the result is
            // returned; no parameters are needed since the active flag is literal in the SQL.
            using (DataManager dm = new DataManager())
            {
                result = dm.ExecuteSelectToObject<WirelessPowerManagement>(selectStatement, null, null);
            }

            return result;
        }

        /// <summary>
        /// Same column list as GetCurrentSettings, but selects the power management row linked to
        /// the given version set id instead of the active configuration.
        /// </summary>
        public static WirelessPowerManagement GetByVersionId(int versionId)
        {
            string selectStatement = @"  SELECT  p.PowerManagementId, DisplayBrightness,ModuleSleepTimeout,MotionDetectionSamples,
            	                    MotionDetectionTime,ThresholdWidth,ActivityThresholdMotionDetection,ActivityThresholdStandby,
                                    ActivityThresholdNormal,EnableFakeSleep EnableFakeSleep, DisplaySaverTime DisplaySaverTime,
                                    KeepAliveTime KeepAliveTime, MinAllowedBatteryLevel MinAllowedBatteryPercentage,
                                    EnsonicBatteryWarningThreshold EnsonicBatteryWarningThreshold, 
                                    EnsonicInhibitMeasurementsBatteryThreshold EnsonicInhibitMeasurementsBatteryThreshold, EnsonicBatteryFullThreshold,
                                    UltrasonicGainPlace1, UltrasonicGainPlace2, ShortPolePlace1, ShortPolePlace2, UltrasonicRssiLowerLimit, UltrasonicRssiUpperLimit
                            FROM WirelessModulePowerManagement p 
                            JOIN InstrumentParamNamedSetVerion v ON p.PowerManagementId = v.PowerManagementId
                            WHERE v.VersionSetId = @versionId";

            WirelessPowerManagement result = null;

            using (DataManager dm = new DataManager())
            {
                result = dm.ExecuteSelectToObject<WirelessPowerManagement>(selectStatement, new SerializableDictionary<string, object> { { "@versionId", versionId } }, null);
            }

            return result;
        }

        /// <summary>
        /// Writes every editable setting as a new row through the caller's executer, so the insert
        /// commits or rolls back with the rest of that transaction; the *Default values are not
        /// stored.
        /// </summary>
        public int InsertNewVersion(TransactionalExecuter executer)
        {
            string insertStatement = @" INSERT INTO WirelessModulePowerManagement (DisplayBrightness,ModuleSleepTimeout,MotionDetectionSamples, 
                                MotionDetectionTime,ThresholdWidth,ActivityThresholdMotionDetection,ActivityThresholdStandby, 
                                ActivityThresholdNormal, EnableFakeSleep, DisplaySaverTime, KeepAliveTime, MinAllowedBatteryLevel, 
                                EnsonicBatteryWarningThreshold, EnsonicInhibitMeasurementsBatteryThreshold, EnsonicBatteryFullThreshold,
                                UltrasonicGainPlace1, UltrasonicGainPlace2, ShortPolePlace1, ShortPolePlace2, UltrasonicRssiLowerLimit, UltrasonicRssiUpperLimit) 
                            VALUES (@brightness, @sleepTimeout, @motionDetectionSamples, @motionDetectionTime, @thresholdWidth, 
                                 @activityMotionDetection, @activityStandby, @activityNormal, @fakeSleep, 
                                 @displaySaver, @keepAlive, @minBat, @EnsonicBatteryWarningThreshold, @EnsonicInhibitMeasurementsBatteryThreshold, @EnsonicBatteryFullThreshold,
                                 @ultrasonicGainPlace1, @ultrasonicGainPlace2, @shortPolePlace1, @shortPolePlace2, @ultrasonicRssiLowerLimit, @ultrasonicRssiUpperLimit)";

            // Each parameter maps one property to its column in the order of the column list; the
            // gain enums are cast to int and MinAllowedBatteryPercentage goes to
            // MinAllowedBatteryLevel.
            executer.ExecuteSave(insertStatement, new SerializableDictionary<string, object> 
            {
                {"@brightness", DisplayBrightness},
                {"@sleepTimeout", ModuleSleepTimeout},
                {"@motionDetectionSamples", MotionDetectionSamples},
                {"@motionDetectionTime", MotionDetectionTime},
                {"@thresholdWidth", ThresholdWidth},
                {"@activityMotionDetection", ActivityThresholdMotionDetection},
                {"@activityStandby", ActivityThresholdStandby},
                {"@activityNormal", ActivityThresholdNormal},
                {"@fakeSleep", EnableFakeSleep},
                {"@displaySaver", DisplaySaverTime},
                {"@keepAlive", KeepAliveTime},
                {"@minBat", MinAllowedBatteryPercentage},
                {"@EnsonicBatteryWarningThreshold", EnsonicBatteryWarningThreshold},
                {"@EnsonicInhibitMeasurementsBatteryThreshold", EnsonicInhibitMeasurementsBatteryThreshold},
                {"@EnsonicBatteryFullThreshold", EnsonicBatteryFullThreshold},
                {"@ultrasonicGainPlace1", (int)UltrasonicGainPlace1},
                {"@ultrasonicGainPlace2", (int)UltrasonicGainPlace2},
                {"@shortPolePlace1", ShortPolePlace1},
                {"@shortPolePlace2", ShortPolePlace2},
                {"@ultrasonicRssiLowerLimit", UltrasonicRssiLowerLimit},
                {"@ultrasonicRssiUpperLimit", UltrasonicRssiUpperLimit}
         });

            // Called on the same executer right after the insert so the identity it returns
            // belongs to the new row, which callers can then link to a version set.
            return executer.GetScopeIdentity();
        }
    }
}
