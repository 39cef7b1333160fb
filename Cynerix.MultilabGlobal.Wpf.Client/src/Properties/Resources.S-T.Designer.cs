namespace Cynerix.MultilabGlobal.Wpf.Client.Properties {
    
    
    public partial class Resources {
        
        public static string Secondary_channel_evaluation_delay {
            get {
                return ResourceManager.GetString("Secondary_channel_evaluation_delay", resourceCulture);
            }
        }
        
        public static string Secondary_channel_evaluation_minimum_threshold {
            get {
                return ResourceManager.GetString("Secondary_channel_evaluation_minimum_threshold", resourceCulture);
            }
        }
        
        public static string Secondary_channel_evaluation_type {
            get {
                return ResourceManager.GetString("Secondary_channel_evaluation_type", resourceCulture);
            }
        }
        
        public static string Secondary_channel_maximum_axis_value {
            get {
                return ResourceManager.GetString("Secondary_channel_maximum_axis_value", resourceCulture);
            }
        }
        
        public static string Secondary_channel_minimum_axis_value {
            get {
                return ResourceManager.GetString("Secondary_channel_minimum_axis_value", resourceCulture);
            }
        }
        
        public static string Secondary_channel_observer_debounce_time {
            get {
                return ResourceManager.GetString("Secondary_channel_observer_debounce_time", resourceCulture);
            }
        }
        
        public static string Secondary_channel_unit {
            get {
                return ResourceManager.GetString("Secondary_channel_unit", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_height_quality_four {
            get {
                return ResourceManager.GetString("Secondary_channel_window_height_quality_four", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_height_quality_one {
            get {
                return ResourceManager.GetString("Secondary_channel_window_height_quality_one", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_height_quality_three {
            get {
                return ResourceManager.GetString("Secondary_channel_window_height_quality_three", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_height_quality_two {
            get {
                return ResourceManager.GetString("Secondary_channel_window_height_quality_two", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_length_quality_four {
            get {
                return ResourceManager.GetString("Secondary_channel_window_length_quality_four", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_length_quality_one {
            get {
                return ResourceManager.GetString("Secondary_channel_window_length_quality_one", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_length_quality_three {
            get {
                return ResourceManager.GetString("Secondary_channel_window_length_quality_three", resourceCulture);
            }
        }
        
        public static string Secondary_channel_window_length_quality_two {
            get {
                return ResourceManager.GetString("Secondary_channel_window_length_quality_two", resourceCulture);
            }
        }
        
        public static string Secondaryaxis {
            get {
                return ResourceManager.GetString("Secondaryaxis", resourceCulture);
            }
        }
        
        public static string SecondarychannelHardwarechanne {
            get {
                return ResourceManager.GetString("SecondarychannelHardwarechanne", resourceCulture);
            }
        }
        
        public static string Secondinputchannel {
            get {
                return ResourceManager.GetString("Secondinputchannel", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string SelectApplication {
            get {
                return ResourceManager.GetString("SelectApplication", resourceCulture);
            }
        }
        
        public static string SelectAppTypeFirst {
            get {
                return ResourceManager.GetString("SelectAppTypeFirst", resourceCulture);
            }
        }
        
        public static string Selectaremoteconnection {
            get {
                return ResourceManager.GetString("Selectaremoteconnection", resourceCulture);
            }
        }
        
        public static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }
        
        public static string SelectedServerPortReserved {
            get {
                return ResourceManager.GetString("SelectedServerPortReserved", resourceCulture);
            }
        }
        
        public static string Selection {
            get {
                return ResourceManager.GetString("Selection", resourceCulture);
            }
        }
        
        public static string SelectOneStation {
            get {
                return ResourceManager.GetString("SelectOneStation", resourceCulture);
            }
        }
        
        public static string SelectStation {
            get {
                return ResourceManager.GetString("SelectStation", resourceCulture);
            }
        }
        
        public static string SelectTelegram {
            get {
                return ResourceManager.GetString("SelectTelegram", resourceCulture);
            }
        }
        
        public static string Selecttheremoteclientsetup {
            get {
                return ResourceManager.GetString("Selecttheremoteclientsetup", resourceCulture);
            }
        }
        
        public static string Selecttheservicesetup {
            get {
                return ResourceManager.GetString("Selecttheservicesetup", resourceCulture);
            }
        }
        
        public static string SelectTypeOrErrorExport {
            get {
                return ResourceManager.GetString("SelectTypeOrErrorExport", resourceCulture);
            }
        }
        
        public static string SelectTypeorErrorExport1 {
            get {
                return ResourceManager.GetString("SelectTypeorErrorExport1", resourceCulture);
            }
        }
        
        public static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        public static string SendDB {
            get {
                return ResourceManager.GetString("SendDB", resourceCulture);
            }
        }
        
        public static string Sending {
            get {
                return ResourceManager.GetString("Sending", resourceCulture);
            }
        }
        
        public static string SendTime {
            get {
                return ResourceManager.GetString("SendTime", resourceCulture);
            }
        }
        
        public static string SensorBoard {
            get {
                return ResourceManager.GetString("SensorBoard", resourceCulture);
            }
        }
        
        public static string Sensorslagdetectthreshold {
            get {
                return ResourceManager.GetString("Sensorslagdetectthreshold", resourceCulture);
            }
        }
        
        public static string Sensorsteeldetectthreshold {
            get {
                return ResourceManager.GetString("Sensorsteeldetectthreshold", resourceCulture);
            }
        }
        
        public static string Sensorsupplycurrent {
            get {
                return ResourceManager.GetString("Sensorsupplycurrent", resourceCulture);
            }
        }
        
        public static string SensorSupplyCurrentMaximum {
            get {
                return ResourceManager.GetString("SensorSupplyCurrentMaximum", resourceCulture);
            }
        }
        
        public static string SensorSupplyCurrentMinimum {
            get {
                return ResourceManager.GetString("SensorSupplyCurrentMinimum", resourceCulture);
            }
        }
        
        public static string Seperator {
            get {
                return ResourceManager.GetString("Seperator", resourceCulture);
            }
        }
        
        public static string Serial {
            get {
                return ResourceManager.GetString("Serial", resourceCulture);
            }
        }
        
        public static string Serial_3964R {
            get {
                return ResourceManager.GetString("Serial_3964R", resourceCulture);
            }
        }
        
        public static string Serial_3964R_RK512 {
            get {
                return ResourceManager.GetString("Serial_3964R_RK512", resourceCulture);
            }
        }
        
        public static string Serial_output_settings {
            get {
                return ResourceManager.GetString("Serial_output_settings", resourceCulture);
            }
        }
        
        public static string SerialInputSettings {
            get {
                return ResourceManager.GetString("SerialInputSettings", resourceCulture);
            }
        }
        
        public static string Serialnumber {
            get {
                return ResourceManager.GetString("Serialnumber", resourceCulture);
            }
        }
        
        public static string SerialNumber1 {
            get {
                return ResourceManager.GetString("SerialNumber1", resourceCulture);
            }
        }
        
        public static string Serialoutputcommunication {
            get {
                return ResourceManager.GetString("Serialoutputcommunication", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string ServerIPaddress {
            get {
                return ResourceManager.GetString("ServerIPaddress", resourceCulture);
            }
        }
        
        public static string ServerPort {
            get {
                return ResourceManager.GetString("ServerPort", resourceCulture);
            }
        }
        
        public static string setcurrentdatetime {
            get {
                return ResourceManager.GetString("setcurrentdatetime", resourceCulture);
            }
        }
        
        public static string SetDefault {
            get {
                return ResourceManager.GetString("SetDefault", resourceCulture);
            }
        }
        
        public static string SetMaxValueOnOverflow {
            get {
                return ResourceManager.GetString("SetMaxValueOnOverflow", resourceCulture);
            }
        }
        
        public static string SetName {
            get {
                return ResourceManager.GetString("SetName", resourceCulture);
            }
        }
        
        public static string SetNonVolatileGain {
            get {
                return ResourceManager.GetString("SetNonVolatileGain", resourceCulture);
            }
        }
        
        public static string SetPreset {
            get {
                return ResourceManager.GetString("SetPreset", resourceCulture);
            }
        }
        
        public static string SettingName {
            get {
                return ResourceManager.GetString("SettingName", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingsChanged {
            get {
                return ResourceManager.GetString("SettingsChanged", resourceCulture);
            }
        }
        
        public static string Settingsdifferences {
            get {
                return ResourceManager.GetString("Settingsdifferences", resourceCulture);
            }
        }
        
        public static string SettingsImport {
            get {
                return ResourceManager.GetString("SettingsImport", resourceCulture);
            }
        }
        
        public static string Settingslist {
            get {
                return ResourceManager.GetString("Settingslist", resourceCulture);
            }
        }
        
        public static string Settingsversionoverview {
            get {
                return ResourceManager.GetString("Settingsversionoverview", resourceCulture);
            }
        }
        
        public static string SetUltrasonicGains {
            get {
                return ResourceManager.GetString("SetUltrasonicGains", resourceCulture);
            }
        }
        
        public static string SetUltrasonicGainWarning {
            get {
                return ResourceManager.GetString("SetUltrasonicGainWarning", resourceCulture);
            }
        }
        
        public static string Setup {
            get {
                return ResourceManager.GetString("Setup", resourceCulture);
            }
        }
        
        public static string SetVolatileGain {
            get {
                return ResourceManager.GetString("SetVolatileGain", resourceCulture);
            }
        }
        
        public static string Short_TC_channel_detection_threshold {
            get {
                return ResourceManager.GetString("Short_TC_channel_detection_threshold", resourceCulture);
            }
        }
        
        public static string ShortPole {
            get {
                return ResourceManager.GetString("ShortPole", resourceCulture);
            }
        }
        
        public static string ShortPoleDefault {
            get {
                return ResourceManager.GetString("ShortPoleDefault", resourceCulture);
            }
        }
        
        public static string ShortTerm {
            get {
                return ResourceManager.GetString("ShortTerm", resourceCulture);
            }
        }
        
        public static string Show_green_light_during_measurement {
            get {
                return ResourceManager.GetString("Show_green_light_during_measurement", resourceCulture);
            }
        }
        
        public static string ShowBathLevelFoundAtWhenLoggedIn {
            get {
                return ResourceManager.GetString("ShowBathLevelFoundAtWhenLoggedIn", resourceCulture);
            }
        }
        
        public static string ShowGraphZoomButtons {
            get {
                return ResourceManager.GetString("ShowGraphZoomButtons", resourceCulture);
            }
        }
        
        public static string ShowingthelastBindingmeasureme {
            get {
                return ResourceManager.GetString("ShowingthelastBindingmeasureme", resourceCulture);
            }
        }
        
        public static string ShowLiveLancePosition {
            get {
                return ResourceManager.GetString("ShowLiveLancePosition", resourceCulture);
            }
        }
        
        public static string ShowLiveValues {
            get {
                return ResourceManager.GetString("ShowLiveValues", resourceCulture);
            }
        }
        
        public static string Signalsource {
            get {
                return ResourceManager.GetString("Signalsource", resourceCulture);
            }
        }
        
        public static string Signcharacterfirst {
            get {
                return ResourceManager.GetString("Signcharacterfirst", resourceCulture);
            }
        }
        
        public static string Simulate {
            get {
                return ResourceManager.GetString("Simulate", resourceCulture);
            }
        }
        
        public static string Simulated {
            get {
                return ResourceManager.GetString("Simulated", resourceCulture);
            }
        }
        
        public static string SimulateForPreview {
            get {
                return ResourceManager.GetString("SimulateForPreview", resourceCulture);
            }
        }
        
        public static string Simulation {
            get {
                return ResourceManager.GetString("Simulation", resourceCulture);
            }
        }
        
        public static string SimulationEmptySelection {
            get {
                return ResourceManager.GetString("SimulationEmptySelection", resourceCulture);
            }
        }
        
        public static string Singlestationmode {
            get {
                return ResourceManager.GetString("Singlestationmode", resourceCulture);
            }
        }
        
        public static string Singlestationsetup {
            get {
                return ResourceManager.GetString("Singlestationsetup", resourceCulture);
            }
        }
        
        public static string Slac {
            get {
                return ResourceManager.GetString("Slac", resourceCulture);
            }
        }
        
        public static string Slac_application_display_name {
            get {
                return ResourceManager.GetString("Slac_application_display_name", resourceCulture);
            }
        }
        
        public static string Slac_average_filtering_enabled {
            get {
                return ResourceManager.GetString("Slac_average_filtering_enabled", resourceCulture);
            }
        }
        
        public static string Slac_channel_observer_debounce_time {
            get {
                return ResourceManager.GetString("Slac_channel_observer_debounce_time", resourceCulture);
            }
        }
        
        public static string Slac_enabled {
            get {
                return ResourceManager.GetString("Slac_enabled", resourceCulture);
            }
        }
        
        public static string Slac_evaluation_type_channel {
            get {
                return ResourceManager.GetString("Slac_evaluation_type_channel", resourceCulture);
            }
        }
        
        public static string Slac_evaluation_unit_channel {
            get {
                return ResourceManager.GetString("Slac_evaluation_unit_channel", resourceCulture);
            }
        }
        
        public static string Slac_filtering_coefficient {
            get {
                return ResourceManager.GetString("Slac_filtering_coefficient", resourceCulture);
            }
        }
        
        public static string Slac_filtering_enabled {
            get {
                return ResourceManager.GetString("Slac_filtering_enabled", resourceCulture);
            }
        }
        
        public static string Slac_first_channel_display_name {
            get {
                return ResourceManager.GetString("Slac_first_channel_display_name", resourceCulture);
            }
        }
        
        public static string Slac_first_channel_line_color {
            get {
                return ResourceManager.GetString("Slac_first_channel_line_color", resourceCulture);
            }
        }
        
        public static string Slac_first_channel_max_axis_value {
            get {
                return ResourceManager.GetString("Slac_first_channel_max_axis_value", resourceCulture);
            }
        }
        
        public static string Slac_first_channel_min_axis_value {
            get {
                return ResourceManager.GetString("Slac_first_channel_min_axis_value", resourceCulture);
            }
        }
        
        public static string Slac_first_channel_unit_name {
            get {
                return ResourceManager.GetString("Slac_first_channel_unit_name", resourceCulture);
            }
        }
        
        public static string Slac_max_x_axis_value {
            get {
                return ResourceManager.GetString("Slac_max_x_axis_value", resourceCulture);
            }
        }
        
        public static string Slac_maximum_measurement_time {
            get {
                return ResourceManager.GetString("Slac_maximum_measurement_time", resourceCulture);
            }
        }
        
        public static string Slac_maximum_noise {
            get {
                return ResourceManager.GetString("Slac_maximum_noise", resourceCulture);
            }
        }
        
        public static string Slac_maximum_shape {
            get {
                return ResourceManager.GetString("Slac_maximum_shape", resourceCulture);
            }
        }
        
        public static string Slac_maximum_slope {
            get {
                return ResourceManager.GetString("Slac_maximum_slope", resourceCulture);
            }
        }
        
        public static string Slac_maximum_start_value {
            get {
                return ResourceManager.GetString("Slac_maximum_start_value", resourceCulture);
            }
        }
        
        public static string Slac_min_x_axis_value {
            get {
                return ResourceManager.GetString("Slac_min_x_axis_value", resourceCulture);
            }
        }
        
        public static string Slac_minimum_shape {
            get {
                return ResourceManager.GetString("Slac_minimum_shape", resourceCulture);
            }
        }
        
        public static string Slac_minimum_slope {
            get {
                return ResourceManager.GetString("Slac_minimum_slope", resourceCulture);
            }
        }
        
        public static string Slac_minimum_start_value {
            get {
                return ResourceManager.GetString("Slac_minimum_start_value", resourceCulture);
            }
        }
        
        public static string Slac_number_of_seconds_post_buffering {
            get {
                return ResourceManager.GetString("Slac_number_of_seconds_post_buffering", resourceCulture);
            }
        }
        
        public static string Slac_number_of_seconds_pre_buffering {
            get {
                return ResourceManager.GetString("Slac_number_of_seconds_pre_buffering", resourceCulture);
            }
        }
        
        public static string Slac_start_debounce {
            get {
                return ResourceManager.GetString("Slac_start_debounce", resourceCulture);
            }
        }
        
        public static string Slac_start_delay {
            get {
                return ResourceManager.GetString("Slac_start_delay", resourceCulture);
            }
        }
        
        public static string Slac_start_delay_seconds {
            get {
                return ResourceManager.GetString("Slac_start_delay_seconds", resourceCulture);
            }
        }
        
        public static string Slac_start_window_length {
            get {
                return ResourceManager.GetString("Slac_start_window_length", resourceCulture);
            }
        }
        
        public static string Slacmode {
            get {
                return ResourceManager.GetString("Slacmode", resourceCulture);
            }
        }
        
        public static string SlagOxygenconfiguration {
            get {
                return ResourceManager.GetString("SlagOxygenconfiguration", resourceCulture);
            }
        }
        
        public static string Slagthicknessconfiguration {
            get {
                return ResourceManager.GetString("Slagthicknessconfiguration", resourceCulture);
            }
        }
        
        public static string Slagtosteeltraveltimeout {
            get {
                return ResourceManager.GetString("Slagtosteeltraveltimeout", resourceCulture);
            }
        }
        
        public static string SlaveId {
            get {
                return ResourceManager.GetString("SlaveId", resourceCulture);
            }
        }
        
        public static string SleepTimeoutWarning {
            get {
                return ResourceManager.GetString("SleepTimeoutWarning", resourceCulture);
            }
        }
        
        public static string SlopeTriggeredWindow {
            get {
                return ResourceManager.GetString("SlopeTriggeredWindow", resourceCulture);
            }
        }
        
        public static string Slopetriggeredwith {
            get {
                return ResourceManager.GetString("Slopetriggeredwith", resourceCulture);
            }
        }
        
        public static string Slot {
            get {
                return ResourceManager.GetString("Slot", resourceCulture);
            }
        }
        
        public static string SmallerThen {
            get {
                return ResourceManager.GetString("SmallerThen", resourceCulture);
            }
        }
        
        public static string SmallerThenOrEqualTo {
            get {
                return ResourceManager.GetString("SmallerThenOrEqualTo", resourceCulture);
            }
        }
        
        public static string SmartTelegram {
            get {
                return ResourceManager.GetString("SmartTelegram", resourceCulture);
            }
        }
        
        public static string SoftwareSettings {
            get {
                return ResourceManager.GetString("SoftwareSettings", resourceCulture);
            }
        }
        
        public static string SoftwareSettingsInfoComment {
            get {
                return ResourceManager.GetString("SoftwareSettingsInfoComment", resourceCulture);
            }
        }
        
        public static string SoftwareVersion {
            get {
                return ResourceManager.GetString("SoftwareVersion", resourceCulture);
            }
        }
        
        public static string SourceFile {
            get {
                return ResourceManager.GetString("SourceFile", resourceCulture);
            }
        }
        
        public static string ss {
            get {
                return ResourceManager.GetString("ss", resourceCulture);
            }
        }
        
        public static string StandardDateTimeFormats {
            get {
                return ResourceManager.GetString("StandardDateTimeFormats", resourceCulture);
            }
        }
        
        public static string Start_debounce_time {
            get {
                return ResourceManager.GetString("Start_debounce_time", resourceCulture);
            }
        }
        
        public static string Start_debounce_time_first_channel {
            get {
                return ResourceManager.GetString("Start_debounce_time_first_channel", resourceCulture);
            }
        }
        
        public static string Start_debounce_time_second_channel {
            get {
                return ResourceManager.GetString("Start_debounce_time_second_channel", resourceCulture);
            }
        }
        
        public static string Startcondition {
            get {
                return ResourceManager.GetString("Startcondition", resourceCulture);
            }
        }
        
        public static string StartHigherThenBathLevel {
            get {
                return ResourceManager.GetString("StartHigherThenBathLevel", resourceCulture);
            }
        }
        
        public static string StartLanceCheck {
            get {
                return ResourceManager.GetString("StartLanceCheck", resourceCulture);
            }
        }
        
        public static string Startthreshold {
            get {
                return ResourceManager.GetString("Startthreshold", resourceCulture);
            }
        }
        
        public static string Station {
            get {
                return ResourceManager.GetString("Station", resourceCulture);
            }
        }
        
        public static string StationA {
            get {
                return ResourceManager.GetString("StationA", resourceCulture);
            }
        }
        
        public static string StationAname {
            get {
                return ResourceManager.GetString("StationAname", resourceCulture);
            }
        }
        
        public static string StationAnameDescription {
            get {
                return ResourceManager.GetString("StationAnameDescription", resourceCulture);
            }
        }
        
        public static string StationB {
            get {
                return ResourceManager.GetString("StationB", resourceCulture);
            }
        }
        
        public static string StationBname {
            get {
                return ResourceManager.GetString("StationBname", resourceCulture);
            }
        }
        
        public static string StationId {
            get {
                return ResourceManager.GetString("StationId", resourceCulture);
            }
        }
        
        public static string StationName {
            get {
                return ResourceManager.GetString("StationName", resourceCulture);
            }
        }
        
        public static string Stationplace {
            get {
                return ResourceManager.GetString("Stationplace", resourceCulture);
            }
        }
        
        public static string Stationx {
            get {
                return ResourceManager.GetString("Stationx", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StatusBlock {
            get {
                return ResourceManager.GetString("StatusBlock", resourceCulture);
            }
        }
        
        public static string Statusbyte {
            get {
                return ResourceManager.GetString("Statusbyte", resourceCulture);
            }
        }
        
        public static string StatusFlags {
            get {
                return ResourceManager.GetString("StatusFlags", resourceCulture);
            }
        }
        
        public static string Stopbits {
            get {
                return ResourceManager.GetString("Stopbits", resourceCulture);
            }
        }
        
        public static string StopDataAcquisitionFailure {
            get {
                return ResourceManager.GetString("StopDataAcquisitionFailure", resourceCulture);
            }
        }
        
        public static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String11 {
            get {
                return ResourceManager.GetString("String11", resourceCulture);
            }
        }
        
        public static string String2 {
            get {
                return ResourceManager.GetString("String2", resourceCulture);
            }
        }
        
        public static string String3 {
            get {
                return ResourceManager.GetString("String3", resourceCulture);
            }
        }
        
        public static string String4 {
            get {
                return ResourceManager.GetString("String4", resourceCulture);
            }
        }
        
        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }
        
        public static string STX_BCC_ETX {
            get {
                return ResourceManager.GetString("STX_BCC_ETX", resourceCulture);
            }
        }
        
        public static string STX_ETX_BCC {
            get {
                return ResourceManager.GetString("STX_ETX_BCC", resourceCulture);
            }
        }
        
        public static string Subnetmask {
            get {
                return ResourceManager.GetString("Subnetmask", resourceCulture);
            }
        }
        
        public static string succeeded {
            get {
                return ResourceManager.GetString("succeeded", resourceCulture);
            }
        }
        
        public static string Succesfullydeletedformula {
            get {
                return ResourceManager.GetString("Succesfullydeletedformula", resourceCulture);
            }
        }
        
        public static string Summary {
            get {
                return ResourceManager.GetString("Summary", resourceCulture);
            }
        }
        
        public static string Suppress_checkmate_measurement_communications {
            get {
                return ResourceManager.GetString("Suppress_checkmate_measurement_communications", resourceCulture);
            }
        }
        
        public static string Suppresscheckmatemeasurementco {
            get {
                return ResourceManager.GetString("Suppresscheckmatemeasurementco", resourceCulture);
            }
        }
        
        public static string Switchbetweeninputs {
            get {
                return ResourceManager.GetString("Switchbetweeninputs", resourceCulture);
            }
        }
        
        public static string Switchtoparametersetwillbechanged {
            get {
                return ResourceManager.GetString("Switchtoparametersetwillbechanged", resourceCulture);
            }
        }
        
        public static string Switchviewbetweenstationsinputs {
            get {
                return ResourceManager.GetString("Switchviewbetweenstationsinputs", resourceCulture);
            }
        }
        
        public static string Systemtools {
            get {
                return ResourceManager.GetString("Systemtools", resourceCulture);
            }
        }
        
        public static string TapTip {
            get {
                return ResourceManager.GetString("TapTip", resourceCulture);
            }
        }
        
        public static string TCtype {
            get {
                return ResourceManager.GetString("TCtype", resourceCulture);
            }
        }
        
        public static string Telegram {
            get {
                return ResourceManager.GetString("Telegram", resourceCulture);
            }
        }
        
        public static string TelegramBlocHasNoProperties {
            get {
                return ResourceManager.GetString("TelegramBlocHasNoProperties", resourceCulture);
            }
        }
        
        public static string Telegrambytes {
            get {
                return ResourceManager.GetString("Telegrambytes", resourceCulture);
            }
        }
        
        public static string Telegramcomposer {
            get {
                return ResourceManager.GetString("Telegramcomposer", resourceCulture);
            }
        }
        
        public static string Telegramcomposer1 {
            get {
                return ResourceManager.GetString("Telegramcomposer1", resourceCulture);
            }
        }
        
        public static string Telegramdefinition {
            get {
                return ResourceManager.GetString("Telegramdefinition", resourceCulture);
            }
        }
        
        public static string TelegramDefinitionAlreadyExists {
            get {
                return ResourceManager.GetString("TelegramDefinitionAlreadyExists", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_CheckMate {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_CheckMate", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Evaluation0 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Evaluation0", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Evaluation1 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Evaluation1", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Evaluation2 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Evaluation2", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Evaluation3 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Evaluation3", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_NotEvaluated {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_NotEvaluated", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Reserved4 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Reserved4", resourceCulture);
            }
        }
        
        public static string TelegramEvaluationByte_Reserved5 {
            get {
                return ResourceManager.GetString("TelegramEvaluationByte_Reserved5", resourceCulture);
            }
        }
        
        public static string TelegramInUse {
            get {
                return ResourceManager.GetString("TelegramInUse", resourceCulture);
            }
        }
        
        public static string TelegramIsSent {
            get {
                return ResourceManager.GetString("TelegramIsSent", resourceCulture);
            }
        }
        
        public static string Telegrams {
            get {
                return ResourceManager.GetString("Telegrams", resourceCulture);
            }
        }
        
        public static string Telegramtype {
            get {
                return ResourceManager.GetString("Telegramtype", resourceCulture);
            }
        }
        
        public static string Temp {
            get {
                return ResourceManager.GetString("Temp", resourceCulture);
            }
        }
        
        public static string TempCarbonconfiguration {
            get {
                return ResourceManager.GetString("TempCarbonconfiguration", resourceCulture);
            }
        }
        
        public static string Tempchannel {
            get {
                return ResourceManager.GetString("Tempchannel", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Temperature_Celox {
            get {
                return ResourceManager.GetString("Temperature_Celox", resourceCulture);
            }
        }
        
        public static string Temperature_maximum_measurement_time {
            get {
                return ResourceManager.GetString("Temperature_maximum_measurement_time", resourceCulture);
            }
        }
        
        public static string Temperaturemode {
            get {
                return ResourceManager.GetString("Temperaturemode", resourceCulture);
            }
        }
        
        public static string TemperatureModeChange {
            get {
                return ResourceManager.GetString("TemperatureModeChange", resourceCulture);
            }
        }
        
        public static string Temperatureoffset {
            get {
                return ResourceManager.GetString("Temperatureoffset", resourceCulture);
            }
        }
        
        public static string Temperaturerisedetectionthresh {
            get {
                return ResourceManager.GetString("Temperaturerisedetectionthresh", resourceCulture);
            }
        }
        
        public static string TemperatureRiseDetectionThresholdCombined {
            get {
                return ResourceManager.GetString("TemperatureRiseDetectionThresholdCombined", resourceCulture);
            }
        }
        
        public static string Temperaturescale {
            get {
                return ResourceManager.GetString("Temperaturescale", resourceCulture);
            }
        }
        
        public static string Tempmax {
            get {
                return ResourceManager.GetString("Tempmax", resourceCulture);
            }
        }
        
        public static string Tempmin {
            get {
                return ResourceManager.GetString("Tempmin", resourceCulture);
            }
        }
        
        public static string TempOxygenconfiguration {
            get {
                return ResourceManager.GetString("TempOxygenconfiguration", resourceCulture);
            }
        }
        
        public static string Tempunits {
            get {
                return ResourceManager.GetString("Tempunits", resourceCulture);
            }
        }
        
        public static string Tertiary_axis_thickness {
            get {
                return ResourceManager.GetString("Tertiary_axis_thickness", resourceCulture);
            }
        }
        
        public static string Tertiaryaxis {
            get {
                return ResourceManager.GetString("Tertiaryaxis", resourceCulture);
            }
        }
        
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        public static string Testexpression {
            get {
                return ResourceManager.GetString("Testexpression", resourceCulture);
            }
        }
        
        public static string Testformula {
            get {
                return ResourceManager.GetString("Testformula", resourceCulture);
            }
        }
        
        public static string TestingConnection {
            get {
                return ResourceManager.GetString("TestingConnection", resourceCulture);
            }
        }
        
        public static string Testresult {
            get {
                return ResourceManager.GetString("Testresult", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string TextBlockHardwarecomponentsloading {
            get {
                return ResourceManager.GetString("TextBlockHardwarecomponentsloading", resourceCulture);
            }
        }
        
        public static string TextBlockiMSensorLab {
            get {
                return ResourceManager.GetString("TextBlockiMSensorLab", resourceCulture);
            }
        }
        
        public static string TextBlockInstalledcomponents {
            get {
                return ResourceManager.GetString("TextBlockInstalledcomponents", resourceCulture);
            }
        }
        
        public static string TextBlockVersions {
            get {
                return ResourceManager.GetString("TextBlockVersions", resourceCulture);
            }
        }
        
        public static string textfiles {
            get {
                return ResourceManager.GetString("textfiles", resourceCulture);
            }
        }
        
        public static string Thebatteryisalmostoutofpower {
            get {
                return ResourceManager.GetString("Thebatteryisalmostoutofpower", resourceCulture);
            }
        }
        
        public static string TheCharacterIsNotASCIIEncoded {
            get {
                return ResourceManager.GetString("TheCharacterIsNotASCIIEncoded", resourceCulture);
            }
        }
    }
}
