namespace Cynerix.MultilabGlobal.Wpf.Client.Properties {
    using System;
    
    
    public partial class Resources {

        public static string TheIPofLANsettingsandRealTimeLANsettingscannotbethesame {
            get {
                return ResourceManager.GetString("TheIPofLANsettingsandRealTimeLANsettingscannotbethesame", resourceCulture);
            }
        }
        
        public static string TheLANsettingsarechanged {
            get {
                return ResourceManager.GetString("TheLANsettingsarechanged", resourceCulture);
            }
        }
        
        public static string TheMLGServiceisnotconnectedtoadataaquisitionsourcenomeasurementscanbeperformed {
            get {
                return ResourceManager.GetString("TheMLGServiceisnotconnectedtoadataaquisitionsourcenomeasurementscanbeperformed", resourceCulture);
            }
        }
        
        public static string ThermocoupleType {
            get {
                return ResourceManager.GetString("ThermocoupleType", resourceCulture);
            }
        }
        
        public static string Theservicedidnotgetinstalledproperlypressthewindowsshellbuttonformanualcontrol {
            get {
                return ResourceManager.GetString("Theservicedidnotgetinstalledproperlypressthewindowsshellbuttonformanualcontrol", resourceCulture);
            }
        }
        
        public static string Theservicedidnotgetuninstalledproperlypressthewindowsshellbuttonformanualcontrol {
            get {
                return ResourceManager.GetString("Theservicedidnotgetuninstalledproperlypressthewindowsshellbuttonformanualcontrol", resourceCulture);
            }
        }
        
        public static string Theserviceinstalledtheclientgetrestartedtosynchronizeitselftotheservice {
            get {
                return ResourceManager.GetString("Theserviceinstalledtheclientgetrestartedtosynchronizeitselftotheservice", resourceCulture);
            }
        }
        
        public static string TheSoftwareIsExpiredPleaseContactCynerixServiceExpiration {
            get {
                return ResourceManager.GetString("TheSoftwareIsExpiredPleaseContactCynerixServiceExpiration", resourceCulture);
            }
        }
        
        public static string Thisformatisnotyetsupported {
            get {
                return ResourceManager.GetString("Thisformatisnotyetsupported", resourceCulture);
            }
        }
        
        public static string ThisMonth {
            get {
                return ResourceManager.GetString("ThisMonth", resourceCulture);
            }
        }
        
        public static string ThisPINwillresetallotherPINcod {
            get {
                return ResourceManager.GetString("ThisPINwillresetallotherPINcod", resourceCulture);
            }
        }
        
        public static string Till {
            get {
                return ResourceManager.GetString("Till", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Time_between_samples_in_seconds {
            get {
                return ResourceManager.GetString("Time_between_samples_in_seconds", resourceCulture);
            }
        }
        
        public static string Timeformat {
            get {
                return ResourceManager.GetString("Timeformat", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string TimeStamp {
            get {
                return ResourceManager.GetString("TimeStamp", resourceCulture);
            }
        }
        
        public static string TimeZone {
            get {
                return ResourceManager.GetString("TimeZone", resourceCulture);
            }
        }
        
        public static string TimezoneType {
            get {
                return ResourceManager.GetString("TimezoneType", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string ToAge {
            get {
                return ResourceManager.GetString("ToAge", resourceCulture);
            }
        }
        
        public static string tobeableto {
            get {
                return ResourceManager.GetString("tobeableto", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string ToggleButtonAdd {
            get {
                return ResourceManager.GetString("ToggleButtonAdd", resourceCulture);
            }
        }
        
        public static string ToggleButtonOrder {
            get {
                return ResourceManager.GetString("ToggleButtonOrder", resourceCulture);
            }
        }
        
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        public static string TooManySetsToExport {
            get {
                return ResourceManager.GetString("TooManySetsToExport", resourceCulture);
            }
        }
        
        public static string TooMuchDataExported {
            get {
                return ResourceManager.GetString("TooMuchDataExported", resourceCulture);
            }
        }
        
        public static string Touchscreencalibration {
            get {
                return ResourceManager.GetString("Touchscreencalibration", resourceCulture);
            }
        }
        
        public static string Trending {
            get {
                return ResourceManager.GetString("Trending", resourceCulture);
            }
        }
        
        public static string Trending1 {
            get {
                return ResourceManager.GetString("Trending1", resourceCulture);
            }
        }
        
        public static string Troubleshoot {
            get {
                return ResourceManager.GetString("Troubleshoot", resourceCulture);
            }
        }
        
        public static string TroubleShootLog {
            get {
                return ResourceManager.GetString("TroubleShootLog", resourceCulture);
            }
        }
        
        public static string Truncate {
            get {
                return ResourceManager.GetString("Truncate", resourceCulture);
            }
        }
        
        public static string TwinCatNetDriverNotInstalled {
            get {
                return ResourceManager.GetString("TwinCatNetDriverNotInstalled", resourceCulture);
            }
        }
        
        public static string TwoPresetsAreAlreadySelectedDeleteAPresetFirst {
            get {
                return ResourceManager.GetString("TwoPresetsAreAlreadySelectedDeleteAPresetFirst", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string TypeOfCommunication {
            get {
                return ResourceManager.GetString("TypeOfCommunication", resourceCulture);
            }
        }
        
        public static string UltrasonicGain {
            get {
                return ResourceManager.GetString("UltrasonicGain", resourceCulture);
            }
        }
        
        public static string UltrasonicGainDefault {
            get {
                return ResourceManager.GetString("UltrasonicGainDefault", resourceCulture);
            }
        }
        
        public static string UltrasonicGainPlace1 {
            get {
                return ResourceManager.GetString("UltrasonicGainPlace1", resourceCulture);
            }
        }
        
        public static string UltrasonicGainPlace2 {
            get {
                return ResourceManager.GetString("UltrasonicGainPlace2", resourceCulture);
            }
        }
        
        public static string UltrasonicRssi {
            get {
                return ResourceManager.GetString("UltrasonicRssi", resourceCulture);
            }
        }
        
        public static string UltrasonicRssiWarningLowerLimit {
            get {
                return ResourceManager.GetString("UltrasonicRssiWarningLowerLimit", resourceCulture);
            }
        }
        
        public static string UltrasonicRssiWarningUpperLimit {
            get {
                return ResourceManager.GetString("UltrasonicRssiWarningUpperLimit", resourceCulture);
            }
        }
        
        public static string UltrasonicSampleCounters {
            get {
                return ResourceManager.GetString("UltrasonicSampleCounters", resourceCulture);
            }
        }
        
        public static string Unabletocastvariables {
            get {
                return ResourceManager.GetString("Unabletocastvariables", resourceCulture);
            }
        }
        
        public static string UnableToConnect {
            get {
                return ResourceManager.GetString("UnableToConnect", resourceCulture);
            }
        }
        
        public static string Unabletoconnectto {
            get {
                return ResourceManager.GetString("Unabletoconnectto", resourceCulture);
            }
        }
        
        public static string UnableToConnectToServerRetryCancel {
            get {
                return ResourceManager.GetString("UnableToConnectToServerRetryCancel", resourceCulture);
            }
        }
        
        public static string UnableToImportSettingsDueToIncompatibleHardware {
            get {
                return ResourceManager.GetString("UnableToImportSettingsDueToIncompatibleHardware", resourceCulture);
            }
        }
        
        public static string Unauthorizedpin {
            get {
                return ResourceManager.GetString("Unauthorizedpin", resourceCulture);
            }
        }
        
        public static string Unavailable {
            get {
                return ResourceManager.GetString("Unavailable", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string UnexpectedToken {
            get {
                return ResourceManager.GetString("UnexpectedToken", resourceCulture);
            }
        }
        
        public static string UnhandledException {
            get {
                return ResourceManager.GetString("UnhandledException", resourceCulture);
            }
        }
        
        public static string Uninstallservice {
            get {
                return ResourceManager.GetString("Uninstallservice", resourceCulture);
            }
        }
        
        public static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        
        public static string Unknownappconfiguration {
            get {
                return ResourceManager.GetString("Unknownappconfiguration", resourceCulture);
            }
        }
        
        public static string UnknownApplicationType {
            get {
                return ResourceManager.GetString("UnknownApplicationType", resourceCulture);
            }
        }
        
        public static string UnknownByte {
            get {
                return ResourceManager.GetString("UnknownByte", resourceCulture);
            }
        }
        
        public static string Unknowncharacter {
            get {
                return ResourceManager.GetString("Unknowncharacter", resourceCulture);
            }
        }
        
        public static string UnknownCommunicationPlace {
            get {
                return ResourceManager.GetString("UnknownCommunicationPlace", resourceCulture);
            }
        }
        
        public static string UnknownEncryption {
            get {
                return ResourceManager.GetString("UnknownEncryption", resourceCulture);
            }
        }
        
        public static string Unpair {
            get {
                return ResourceManager.GetString("Unpair", resourceCulture);
            }
        }
        
        public static string UnpairedModuleConnected {
            get {
                return ResourceManager.GetString("UnpairedModuleConnected", resourceCulture);
            }
        }
        
        public static string Unsavedchangeswarning {
            get {
                return ResourceManager.GetString("Unsavedchangeswarning", resourceCulture);
            }
        }
        
        public static string Unspecified {
            get {
                return ResourceManager.GetString("Unspecified", resourceCulture);
            }
        }
        
        public static string UnsuportedModule {
            get {
                return ResourceManager.GetString("UnsuportedModule", resourceCulture);
            }
        }
        
        public static string Up {
            get {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateFirmware {
            get {
                return ResourceManager.GetString("UpdateFirmware", resourceCulture);
            }
        }
        
        public static string Updatemode {
            get {
                return ResourceManager.GetString("Updatemode", resourceCulture);
            }
        }
        
        public static string Updatesoftware {
            get {
                return ResourceManager.GetString("Updatesoftware", resourceCulture);
            }
        }
        
        public static string Updatingsoftware {
            get {
                return ResourceManager.GetString("Updatingsoftware", resourceCulture);
            }
        }
        
        public static string Upgradefirmware {
            get {
                return ResourceManager.GetString("Upgradefirmware", resourceCulture);
            }
        }
        
        public static string UpTo {
            get {
                return ResourceManager.GetString("UpTo", resourceCulture);
            }
        }
        
        public static string Used_temperature_scale {
            get {
                return ResourceManager.GetString("Used_temperature_scale", resourceCulture);
            }
        }
        
        public static string Used_thermocouple_type {
            get {
                return ResourceManager.GetString("Used_thermocouple_type", resourceCulture);
            }
        }
        
        public static string Usefixedmeasurementtime {
            get {
                return ResourceManager.GetString("Usefixedmeasurementtime", resourceCulture);
            }
        }
        
        public static string UseFixedPositiveBurnoutForEmfChannel {
            get {
                return ResourceManager.GetString("UseFixedPositiveBurnoutForEmfChannel", resourceCulture);
            }
        }
        
        public static string UseForAutoLance {
            get {
                return ResourceManager.GetString("UseForAutoLance", resourceCulture);
            }
        }
        
        public static string UseForInput {
            get {
                return ResourceManager.GetString("UseForInput", resourceCulture);
            }
        }
        
        public static string UseForLanceInput {
            get {
                return ResourceManager.GetString("UseForLanceInput", resourceCulture);
            }
        }
        
        public static string UseForRegisters {
            get {
                return ResourceManager.GetString("UseForRegisters", resourceCulture);
            }
        }
        
        public static string UseInverseLogic {
            get {
                return ResourceManager.GetString("UseInverseLogic", resourceCulture);
            }
        }
        
        public static string UseProportionalTimeBase {
            get {
                return ResourceManager.GetString("UseProportionalTimeBase", resourceCulture);
            }
        }
        
        public static string Userabortedoperation {
            get {
                return ResourceManager.GetString("Userabortedoperation", resourceCulture);
            }
        }
        
        public static string Userconfirmedoperation {
            get {
                return ResourceManager.GetString("Userconfirmedoperation", resourceCulture);
            }
        }
        
        public static string UserOrOwnerPasswordRequired {
            get {
                return ResourceManager.GetString("UserOrOwnerPasswordRequired", resourceCulture);
            }
        }
        
        public static string UserselectedMSI {
            get {
                return ResourceManager.GetString("UserselectedMSI", resourceCulture);
            }
        }
        
        public static string UserSettings {
            get {
                return ResourceManager.GetString("UserSettings", resourceCulture);
            }
        }
        
        public static string UserSettingsSaveFailedMessage {
            get {
                return ResourceManager.GetString("UserSettingsSaveFailedMessage", resourceCulture);
            }
        }
        
        public static string UserSettingsSaveFailedTitle {
            get {
                return ResourceManager.GetString("UserSettingsSaveFailedTitle", resourceCulture);
            }
        }
        
        public static string vactive {
            get {
                return ResourceManager.GetString("vactive", resourceCulture);
            }
        }
        
        public static string Validateexpression {
            get {
                return ResourceManager.GetString("Validateexpression", resourceCulture);
            }
        }
        
        public static string ValidPulseTime {
            get {
                return ResourceManager.GetString("ValidPulseTime", resourceCulture);
            }
        }
        
        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        public static string ValueHasToBeFilledIn {
            get {
                return ResourceManager.GetString("ValueHasToBeFilledIn", resourceCulture);
            }
        }
        
        public static string ValueMustBe {
            get {
                return ResourceManager.GetString("ValueMustBe", resourceCulture);
            }
        }
        
        public static string ValueMustBeBetweenAnd {
            get {
                return ResourceManager.GetString("ValueMustBeBetweenAnd", resourceCulture);
            }
        }
        
        public static string Valueproperties {
            get {
                return ResourceManager.GetString("Valueproperties", resourceCulture);
            }
        }
        
        public static string VAR1_1 {
            get {
                return ResourceManager.GetString("VAR1_1", resourceCulture);
            }
        }
        
        public static string VAR1_2 {
            get {
                return ResourceManager.GetString("VAR1_2", resourceCulture);
            }
        }
        
        public static string VAR2_1 {
            get {
                return ResourceManager.GetString("VAR2_1", resourceCulture);
            }
        }
        
        public static string VAR2_2 {
            get {
                return ResourceManager.GetString("VAR2_2", resourceCulture);
            }
        }
        
        public static string VAR3_1 {
            get {
                return ResourceManager.GetString("VAR3_1", resourceCulture);
            }
        }
        
        public static string VAR3_2 {
            get {
                return ResourceManager.GetString("VAR3_2", resourceCulture);
            }
        }
        
        public static string VAR4_1 {
            get {
                return ResourceManager.GetString("VAR4_1", resourceCulture);
            }
        }
        
        public static string VAR4_2 {
            get {
                return ResourceManager.GetString("VAR4_2", resourceCulture);
            }
        }
        
        public static string VAR5_1 {
            get {
                return ResourceManager.GetString("VAR5_1", resourceCulture);
            }
        }
        
        public static string VAR5_2 {
            get {
                return ResourceManager.GetString("VAR5_2", resourceCulture);
            }
        }
        
        public static string VAR6_1 {
            get {
                return ResourceManager.GetString("VAR6_1", resourceCulture);
            }
        }
        
        public static string VAR6_2 {
            get {
                return ResourceManager.GetString("VAR6_2", resourceCulture);
            }
        }
        
        public static string Variable {
            get {
                return ResourceManager.GetString("Variable", resourceCulture);
            }
        }
        
        public static string VariablesFormulas {
            get {
                return ResourceManager.GetString("VariablesFormulas", resourceCulture);
            }
        }
        
        public static string Verifyset {
            get {
                return ResourceManager.GetString("Verifyset", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string Version2 {
            get {
                return ResourceManager.GetString("Version2", resourceCulture);
            }
        }
        
        public static string Version3 {
            get {
                return ResourceManager.GetString("Version3", resourceCulture);
            }
        }
        
        public static string VersionCompare {
            get {
                return ResourceManager.GetString("VersionCompare", resourceCulture);
            }
        }
        
        public static string VersionDifference {
            get {
                return ResourceManager.GetString("VersionDifference", resourceCulture);
            }
        }
        
        public static string Versionnr {
            get {
                return ResourceManager.GetString("Versionnr", resourceCulture);
            }
        }
        
        public static string Versionofclientisoutdateddoyouwishtoperformanupgrade {
            get {
                return ResourceManager.GetString("Versionofclientisoutdateddoyouwishtoperformanupgrade", resourceCulture);
            }
        }
        
        public static string Versionofserviceisoutdatedyouneedtoupdatetheservicethisapplicationwillterminate {
            get {
                return ResourceManager.GetString("Versionofserviceisoutdatedyouneedtoupdatetheservicethisapplicationwillterminate", resourceCulture);
            }
        }
        
        public static string ViaDNSname {
            get {
                return ResourceManager.GetString("ViaDNSname", resourceCulture);
            }
        }
        
        public static string ViaIpAddress {
            get {
                return ResourceManager.GetString("ViaIpAddress", resourceCulture);
            }
        }
        
        public static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        public static string Viewandeditsettings {
            get {
                return ResourceManager.GetString("Viewandeditsettings", resourceCulture);
            }
        }
        
        public static string VisualizeLancePositionCurve {
            get {
                return ResourceManager.GetString("VisualizeLancePositionCurve", resourceCulture);
            }
        }
        
        public static string Voltage {
            get {
                return ResourceManager.GetString("Voltage", resourceCulture);
            }
        }
        
        public static string WaitForIdleFailure {
            get {
                return ResourceManager.GetString("WaitForIdleFailure", resourceCulture);
            }
        }
        
        public static string WakeUpModulesOK {
            get {
                return ResourceManager.GetString("WakeUpModulesOK", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Warnings {
            get {
                return ResourceManager.GetString("Warnings", resourceCulture);
            }
        }
        
        public static string WatchdogIsDonglePresentTheUSBDongleisnotpresentPleasecontactCynerixService {
            get {
                return ResourceManager.GetString("WatchdogIsDonglePresentTheUSBDongleisnotpresentPleasecontactCynerixService", resourceCulture);
            }
        }
        
        public static string When {
            get {
                return ResourceManager.GetString("When", resourceCulture);
            }
        }
        
        public static string Window {
            get {
                return ResourceManager.GetString("Window", resourceCulture);
            }
        }
        
        public static string Window_height_first_channel {
            get {
                return ResourceManager.GetString("Window_height_first_channel", resourceCulture);
            }
        }
        
        public static string Window_height_first_channel_quality_four {
            get {
                return ResourceManager.GetString("Window_height_first_channel_quality_four", resourceCulture);
            }
        }
        
        public static string Window_height_first_channel_quality_three {
            get {
                return ResourceManager.GetString("Window_height_first_channel_quality_three", resourceCulture);
            }
        }
        
        public static string Window_height_first_channel_quality_two {
            get {
                return ResourceManager.GetString("Window_height_first_channel_quality_two", resourceCulture);
            }
        }
        
        public static string Window_height_quality_four {
            get {
                return ResourceManager.GetString("Window_height_quality_four", resourceCulture);
            }
        }
        
        public static string Window_height_quality_one {
            get {
                return ResourceManager.GetString("Window_height_quality_one", resourceCulture);
            }
        }
        
        public static string Window_height_quality_three {
            get {
                return ResourceManager.GetString("Window_height_quality_three", resourceCulture);
            }
        }
        
        public static string Window_height_quality_two {
            get {
                return ResourceManager.GetString("Window_height_quality_two", resourceCulture);
            }
        }
        
        public static string Window_height_second_channel {
            get {
                return ResourceManager.GetString("Window_height_second_channel", resourceCulture);
            }
        }
        
        public static string Window_height_second_channel_quality_four {
            get {
                return ResourceManager.GetString("Window_height_second_channel_quality_four", resourceCulture);
            }
        }
        
        public static string Window_height_second_channel_quality_three {
            get {
                return ResourceManager.GetString("Window_height_second_channel_quality_three", resourceCulture);
            }
        }
        
        public static string Window_height_second_channel_quality_two {
            get {
                return ResourceManager.GetString("Window_height_second_channel_quality_two", resourceCulture);
            }
        }
        
        public static string Window_length_first_channel {
            get {
                return ResourceManager.GetString("Window_length_first_channel", resourceCulture);
            }
        }
        
        public static string Window_length_first_channel_quality_four {
            get {
                return ResourceManager.GetString("Window_length_first_channel_quality_four", resourceCulture);
            }
        }
        
        public static string Window_length_first_channel_quality_three {
            get {
                return ResourceManager.GetString("Window_length_first_channel_quality_three", resourceCulture);
            }
        }
        
        public static string Window_length_first_channel_quality_two {
            get {
                return ResourceManager.GetString("Window_length_first_channel_quality_two", resourceCulture);
            }
        }
        
        public static string Window_length_quality_four {
            get {
                return ResourceManager.GetString("Window_length_quality_four", resourceCulture);
            }
        }
        
        public static string Window_length_quality_one {
            get {
                return ResourceManager.GetString("Window_length_quality_one", resourceCulture);
            }
        }
        
        public static string Window_length_quality_three {
            get {
                return ResourceManager.GetString("Window_length_quality_three", resourceCulture);
            }
        }
        
        public static string Window_length_quality_two {
            get {
                return ResourceManager.GetString("Window_length_quality_two", resourceCulture);
            }
        }
        
        public static string Window_length_second_channel {
            get {
                return ResourceManager.GetString("Window_length_second_channel", resourceCulture);
            }
        }
        
        public static string Window_length_second_channel_quality_four {
            get {
                return ResourceManager.GetString("Window_length_second_channel_quality_four", resourceCulture);
            }
        }
        
        public static string Window_length_second_channel_quality_three {
            get {
                return ResourceManager.GetString("Window_length_second_channel_quality_three", resourceCulture);
            }
        }
        
        public static string Window_length_second_channel_quality_two {
            get {
                return ResourceManager.GetString("Window_length_second_channel_quality_two", resourceCulture);
            }
        }
        
        public static string WiredPlacesNeedToBeConfiguredBothOnDifferentADCChannels {
            get {
                return ResourceManager.GetString("WiredPlacesNeedToBeConfiguredBothOnDifferentADCChannels", resourceCulture);
            }
        }
        
        public static string WirelessFirmwareNotSupported {
            get {
                return ResourceManager.GetString("WirelessFirmwareNotSupported", resourceCulture);
            }
        }
        
        public static string WirelessFirmwareOutdated {
            get {
                return ResourceManager.GetString("WirelessFirmwareOutdated", resourceCulture);
            }
        }
        
        public static string WirelessFirmwareUpdate {
            get {
                return ResourceManager.GetString("WirelessFirmwareUpdate", resourceCulture);
            }
        }
        
        public static string WirelesslocationID {
            get {
                return ResourceManager.GetString("WirelesslocationID", resourceCulture);
            }
        }
        
        public static string Wirelessoptions {
            get {
                return ResourceManager.GetString("Wirelessoptions", resourceCulture);
            }
        }
        
        public static string WirelessPlacesIdMustBeDifferent {
            get {
                return ResourceManager.GetString("WirelessPlacesIdMustBeDifferent", resourceCulture);
            }
        }
        
        public static string WirelessPlacesIdMustBeTheSame {
            get {
                return ResourceManager.GetString("WirelessPlacesIdMustBeTheSame", resourceCulture);
            }
        }
        
        public static string WirelessSafetyModeEnabled {
            get {
                return ResourceManager.GetString("WirelessSafetyModeEnabled", resourceCulture);
            }
        }
        
        public static string WirelessUpdateError {
            get {
                return ResourceManager.GetString("WirelessUpdateError", resourceCulture);
            }
        }
        
        public static string WirelessUpdateSucces {
            get {
                return ResourceManager.GetString("WirelessUpdateSucces", resourceCulture);
            }
        }
        
        public static string WirelessviaCOM5 {
            get {
                return ResourceManager.GetString("WirelessviaCOM5", resourceCulture);
            }
        }
        
        public static string WirelessviaCOM6 {
            get {
                return ResourceManager.GetString("WirelessviaCOM6", resourceCulture);
            }
        }
        
        public static string Withsettingsset {
            get {
                return ResourceManager.GetString("Withsettingsset", resourceCulture);
            }
        }
        
        public static string Wizarderror {
            get {
                return ResourceManager.GetString("Wizarderror", resourceCulture);
            }
        }
        
        public static string Write {
            get {
                return ResourceManager.GetString("Write", resourceCulture);
            }
        }
        
        public static string Xmax {
            get {
                return ResourceManager.GetString("Xmax", resourceCulture);
            }
        }
        
        public static string XMaxValue {
            get {
                return ResourceManager.GetString("XMaxValue", resourceCulture);
            }
        }
        
        public static string Xmin {
            get {
                return ResourceManager.GetString("Xmin", resourceCulture);
            }
        }
        
        public static string XMinValue {
            get {
                return ResourceManager.GetString("XMinValue", resourceCulture);
            }
        }
        
        public static string xmlFiles {
            get {
                return ResourceManager.GetString("xmlFiles", resourceCulture);
            }
        }
        
        public static string Yellow {
            get {
                return ResourceManager.GetString("Yellow", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
        
        public static string YLeftMax {
            get {
                return ResourceManager.GetString("YLeftMax", resourceCulture);
            }
        }
        
        public static string YLeftMin {
            get {
                return ResourceManager.GetString("YLeftMin", resourceCulture);
            }
        }
        
        public static string Ymax {
            get {
                return ResourceManager.GetString("Ymax", resourceCulture);
            }
        }
        
        public static string Ymin {
            get {
                return ResourceManager.GetString("Ymin", resourceCulture);
            }
        }
        
        public static string Youareabouttoinstallanupdateoftheclientsoftwareareyousureyouwanttoperformtheupdaterightnow {
            get {
                return ResourceManager.GetString("Youareabouttoinstallanupdateoftheclientsoftwareareyousureyouwanttoperformtheupdaterightnow", resourceCulture);
            }
        }
        
        public static string Youareabouttoinstallanupdateoftheservicesoftware {
            get {
                return ResourceManager.GetString("Youareabouttoinstallanupdateoftheservicesoftware", resourceCulture);
            }
        }
        
        public static string YoucanfindthedefaultPINcodesin {
            get {
                return ResourceManager.GetString("YoucanfindthedefaultPINcodesin", resourceCulture);
            }
        }
        
        public static string YRightMax {
            get {
                return ResourceManager.GetString("YRightMax", resourceCulture);
            }
        }
        
        public static string YRightMin {
            get {
                return ResourceManager.GetString("YRightMin", resourceCulture);
            }
        }
        
        public static string ZeroMaValue {
            get {
                return ResourceManager.GetString("ZeroMaValue", resourceCulture);
            }
        }
        
        public static string ZeroPercent {
            get {
                return ResourceManager.GetString("ZeroPercent", resourceCulture);
            }
        }
        
        public static string ZeroScale {
            get {
                return ResourceManager.GetString("ZeroScale", resourceCulture);
            }
        }
        
        public static string ZeroToTwentyMa {
            get {
                return ResourceManager.GetString("ZeroToTwentyMa", resourceCulture);
            }
        }
        
        public static string ZeroValue {
            get {
                return ResourceManager.GetString("ZeroValue", resourceCulture);
            }
        }
        
        public static string zipFiles {
            get {
                return ResourceManager.GetString("zipFiles", resourceCulture);
            }
        }
    }
}
