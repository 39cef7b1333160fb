namespace Cynerix.MultilabGlobal.Service.General.Constants
{
    /// <summary>
    /// Holds the names of the controller variables.
    /// </summary>
    public class VariableNames
    {
        /// <summary>
        /// In variables are optional setup parameters for software.
        /// </summary>
        public const string BathLevelEmf_Searching = ".IN_BATHLEVEL_EMF_SEARCHING[{0}]";
        /// <summary>
        /// The bathlevel Configuration.
        /// </summary>
        public const string Bath_Level_Emf_Configuration = ".IN_BATHLEVEL_EMF_CONFIGURATION[{0}]";
        /// <summary>
        /// The bathlevel Configuration.
        /// </summary>
        public const string Bath_Level_Emf_Emf_Minimum_Threshold = ".IN_BATHLEVEL_EMF_EMF_MINIMUM_THRESHOLD[{0}]";

        /// <summary>
        /// The Bath Level enabled.
        /// </summary>
        public const string Bath_Level_Enabled = ".IN_Bath_Level_Enabled[{0}]";
        /// <summary>
        /// The bath rise.
        /// </summary>
        public const string Bath_Level_Temperature_Rise = ".IN_Bath_Level_Temp_Rise[{0}]";
        /// <summary>
        /// The Bath Level Max drop.
        /// </summary>
        public const string Bath_Level_Temperature_Max_Drop = ".IN_Bath_Level_Temp_Max_Drop[{0}]";
        /// <summary>
        /// The bath level Max temperature.
        /// </summary>
        public const string Bath_Level_Temperature_Max = ".IN_Bath_Level_Temp_Max_Temp[{0}]";
        /// <summary>
        /// The Bath Level window.
        /// </summary>
        public const string Bath_Level_Temperature_Window = ".IN_Bath_Level_Temp_Window_Length[{0}]";
        /// <summary>
        /// The bath level temperature.
        /// </summary>
        public const string Bath_Level_Temperature_Min = ".IN_Bath_Level_Temp_Min_Temp[{0}]";
        /// <summary>
        /// The bath level delay.
        /// </summary>
        public const string Bath_Level_Temperature_Delay = ".IN_Bath_Level_Temp_Delay[{0}]";
        /// <summary>
        /// The place
        /// </summary>
        public const string Place_Config = ".IN_Place_Config[{0},{1}]";

        /// <summary>
        /// The start searching
        /// </summary>
        public const string StartSearching = ".IN_Bath_Level_StartSearching[{0}]";
        /// <summary>
        /// The enable DDL
        /// </summary>
        public const string EnableDDL = ".IN_ENABLE_DDL[{0}]";
        /// <summary>
        /// The DDL slag condition
        /// </summary>
        public const string IN_DDL_SLAG_DETECT_THR_CURRENT = ".IN_DDL_SLAG_DETECT_THR_CURRENT[{0}]";
        /// <summary>
        /// The DDL steel condition
        /// </summary>
        public const string IN_DDL_STEEL_DETECT_THR_CURRENT = ".IN_DDL_STEEL_DETECT_THR_CURRENT[{0}]";

        /// <summary>
        /// The realtime found value
        /// </summary>
        public const string BathLevelEmf_RealTime_Found = ".OUT_BATHLEVELEMF_REALTIME_FOUND[{0}]";
        /// <summary>
        /// The realtime Result value.
        /// </summary>
        public const string BathLevelEmf_RealTime_Result = ".OUT_BATHLEVELEMF_REALTIME_RESULT[{0}]";
        /// <summary>
        /// The postcalc found value.
        /// </summary>
        public const string BathLevelEmf_PostCalc_Found = ".OUT_BATHLEVELEMF_POSTCALC_FOUND[{0}]";

        /// <summary>
        /// The postcalc Result value
        /// </summary>
        public const string BathLevelEmf_PostCalc_Result = ".OUT_BATHLEVELEMF_POSTCALC_RESULT[{0}]";
        /// <summary>
        /// The emfonly found value
        /// </summary>
        public const string BathLevelEmf_EmfOnly_Found = ".OUT_BATHLEVELEMF_EMFONLY_FOUND[{0}]";

        /// <summary>
        /// The emfonly result value
        /// </summary>
        public const string BathLevelEmf_EmfOnly_Result = ".OUT_BATHLEVELEMF_EMFONLY_RESULT[{0}]";

        /// <summary>
        /// The out bath level
        /// </summary>
        public const string Bath_Level_Found = ".OUT_Bath_Level_Temp_Found[{0}]";
        /// <summary>
        /// The out bath level found temp
        /// </summary>
        public const string Bath_Level_Found_Temp = ".OUT_Bath_Level_Temp[{0}]";

        /// <summary>
        /// The out bath level timestamp
        /// </summary>
        public const string Bath_Level_Timestamp = ".OUT_Bath_Level_Timestamp[{0}]";


        /// <summary>
        /// The out DDL steel level
        /// </summary>
        public const string OUT_DDL_STEEL_LEVEL_DETECTED = ".OUT_DDL_STEEL_LEVEL_DETECTED[{0}]";
        /// <summary>
        /// The out DDL slag level
        /// </summary>
        public const string OUT_DDL_SLAG_LEVEL_DETECTED = ".OUT_DDL_SLAG_LEVEL_DETECTED[{0}]";

        /// <summary>
        /// The slag time measurement
        /// </summary>
        public const string OUT_SLAG_DETECT_TIME = ".OUT_SLAG_DETECT_TIME[{0}]";
        /// <summary>
        /// The stee; time measurement
        /// </summary>
        public const string OUT_STEEL_DETECT_TIME = ".OUT_STEEL_DETECT_TIME[{0}]";
        /// <summary>
        /// The data buffer
        /// </summary>
        public const string OUT_DDL_BUFFER_PLACE1 = ".OUT_DDL_BUFFER_PLACE1";
        /// <summary>
        /// This name has no index placeholder, unlike most others, so it is used without
        /// string.Format.
        /// </summary>
        public const string OUT_DDL_BUFFER_PLACE2 = ".OUT_DDL_BUFFER_PLACE2";

        /// <summary>
        /// The data buffer
        /// </summary>
        public const string OUT_BATHLEVEL_EMF_BUFFER = ".OUT_BATHLEVEL_EMF_BUFFER[{0}]";
    }
}
