namespace Cynerix.MultilabGlobal.Wpf.Client.Properties {
    public partial class Resources {
        
        /// <summary>
        ///   Looks up a localized string similar to Import successful but with settings set changes, system will reboot..
        /// </summary>
        public static string ImportDatabase_SuccesButWithSettingSetChangesSystemWillReboot {
            get {
                return ResourceManager.GetString("ImportDatabase_SuccesButWithSettingSetChangesSystemWillReboot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import successful, system will reboot..
        /// </summary>
        public static string ImportDatabase_SuccesSystemWillReboot {
            get {
                return ResourceManager.GetString("ImportDatabase_SuccesSystemWillReboot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version of the current DB is more recent than configuration file DB version..
        /// </summary>
        public static string ImportDatabase_VersionMoreRecent {
            get {
                return ResourceManager.GetString("ImportDatabase_VersionMoreRecent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import of the database will overwrite any local changes that have been made. In case this concerns settings of connected instruments your parameter list should be added to your import file.
        ///
        ///Do you wish to continue?.
        /// </summary>
        public static string ImportDatabaseWarning {
            get {
                return ResourceManager.GetString("ImportDatabaseWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deserialization error: {0}.
        /// </summary>
        public static string ImportDeserializationError {
            get {
                return ResourceManager.GetString("ImportDeserializationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import failed:
        ///{0}.
        /// </summary>
        public static string ImportFailed {
            get {
                return ResourceManager.GetString("ImportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing Database.
        /// </summary>
        public static string ImportingDatabase {
            get {
                return ResourceManager.GetString("ImportingDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import selection.
        /// </summary>
        public static string ImportSelection {
            get {
                return ResourceManager.GetString("ImportSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import settings as set of.
        /// </summary>
        public static string ImportSettingsAsSetOf {
            get {
                return ResourceManager.GetString("ImportSettingsAsSetOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to What should happen with the instrument settings?.
        /// </summary>
        public static string ImportSettingsModeTitle {
            get {
                return ResourceManager.GetString("ImportSettingsModeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong file version, import should be downwards compatible..
        /// </summary>
        public static string ImportWrongFileVersion {
            get {
                return ResourceManager.GetString("ImportWrongFileVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In.
        /// </summary>
        public static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In case of error.
        /// </summary>
        public static string InCaseOfError {
            get {
                return ResourceManager.GetString("InCaseOfError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include error messages.
        /// </summary>
        public static string IncludeErrorMessages {
            get {
                return ResourceManager.GetString("IncludeErrorMessages", resourceCulture);
            }
        }
        
        public static string IncludeSamples {
            get {
                return ResourceManager.GetString("IncludeSamples", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible service.
        /// </summary>
        public static string Incompatibleservice {
            get {
                return ResourceManager.GetString("Incompatibleservice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible version. The version of the sub-controller is to old. Please upgrade to a version {0} or higher..
        /// </summary>
        public static string IncompatibleVersion {
            get {
                return ResourceManager.GetString("IncompatibleVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Index.
        /// </summary>
        public static string Index {
            get {
                return ResourceManager.GetString("Index", resourceCulture);
            }
        }
        
        public static string InfoBlock {
            get {
                return ResourceManager.GetString("InfoBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input.
        /// </summary>
        public static string Input {
            get {
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input channel.
        /// </summary>
        public static string Inputchannel {
            get {
                return ResourceManager.GetString("Inputchannel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input configuration.
        /// </summary>
        public static string InputConfiguration {
            get {
                return ResourceManager.GetString("InputConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input options.
        /// </summary>
        public static string InputOptions {
            get {
                return ResourceManager.GetString("InputOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input register offline, no write access permitted..
        /// </summary>
        public static string InputRegisterDisabled {
            get {
                return ResourceManager.GetString("InputRegisterDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input source.
        /// </summary>
        public static string Inputsource {
            get {
                return ResourceManager.GetString("Inputsource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid input detected. Please insert a valid value..
        /// </summary>
        public static string InputValidationErrorMessage {
            get {
                return ResourceManager.GetString("InputValidationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In range.
        /// </summary>
        public static string InRange {
            get {
                return ResourceManager.GetString("InRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Install service.
        /// </summary>
        public static string Installservice {
            get {
                return ResourceManager.GetString("Installservice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrumentmode.
        /// </summary>
        public static string Instrumentmode {
            get {
                return ResourceManager.GetString("Instrumentmode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrumentname.
        /// </summary>
        public static string Instrumentname {
            get {
                return ResourceManager.GetString("Instrumentname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name changed.
        /// </summary>
        public static string InstrumentNameChanged {
            get {
                return ResourceManager.GetString("InstrumentNameChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument name change failure.
        /// </summary>
        public static string InstrumentNameChangeFailure {
            get {
                return ResourceManager.GetString("InstrumentNameChangeFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No valid instrument found.
        ///Restarting instrument might solve the issue..
        /// </summary>
        public static string InstrumentScanFailure {
            get {
                return ResourceManager.GetString("InstrumentScanFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument scan was successful!.
        /// </summary>
        public static string InstrumentScanSuccess {
            get {
                return ResourceManager.GetString("InstrumentScanSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument settings.
        /// </summary>
        public static string InstrumentSettings {
            get {
                return ResourceManager.GetString("InstrumentSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument warning.
        /// </summary>
        public static string Instrumentwarning {
            get {
                return ResourceManager.GetString("Instrumentwarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insufficient memory.
        /// </summary>
        public static string Insufficientmemory {
            get {
                return ResourceManager.GetString("Insufficientmemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulation.
        /// </summary>
        public static string Insulation {
            get {
                return ResourceManager.GetString("Insulation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulation resistor fullspan is {0} kOhm and should not be changed..
        /// </summary>
        public static string Insulation_Resistor_Fullspan {
            get {
                return ResourceManager.GetString("Insulation_Resistor_Fullspan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulation resistor should be {0} kOhm for this instrument and any other value might cause incorrect insulation measurements..
        /// </summary>
        public static string Insulation_Resistor_Zero {
            get {
                return ResourceManager.GetString("Insulation_Resistor_Zero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulationevolution.
        /// </summary>
        public static string Insulationevolution {
            get {
                return ResourceManager.GetString("Insulationevolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulationtrending.
        /// </summary>
        public static string Insulationtrending {
            get {
                return ResourceManager.GetString("Insulationtrending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insulationwarning.
        /// </summary>
        public static string Insulationwarning {
            get {
                return ResourceManager.GetString("Insulationwarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to int16 (Binary).
        /// </summary>
        public static string Int16Binary {
            get {
                return ResourceManager.GetString("Int16Binary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Int8 (Binary).
        /// </summary>
        public static string Int8Binary {
            get {
                return ResourceManager.GetString("Int8Binary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number (Binary).
        /// </summary>
        public static string IntegerBinary {
            get {
                return ResourceManager.GetString("IntegerBinary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value must be nought..
        /// </summary>
        public static string IntegerValueNotNought {
            get {
                return ResourceManager.GetString("IntegerValueNotNought", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal ADC channels 01.
        /// </summary>
        public static string InternalADCchannels01 {
            get {
                return ResourceManager.GetString("InternalADCchannels01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal ADC channels 23.
        /// </summary>
        public static string InternalADCchannels23 {
            get {
                return ResourceManager.GetString("InternalADCchannels23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal touchscreen calibration.
        /// </summary>
        public static string Internaltouchscreencalibration {
            get {
                return ResourceManager.GetString("Internaltouchscreencalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval.
        /// </summary>
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In use.
        /// </summary>
        public static string InUse {
            get {
                return ResourceManager.GetString("InUse", resourceCulture);
            }
        }
        
        public static string InvalidCharacter {
            get {
                return ResourceManager.GetString("InvalidCharacter", resourceCulture);
            }
        }
        
        public static string InvalidCharacterSequence {
            get {
                return ResourceManager.GetString("InvalidCharacterSequence", resourceCulture);
            }
        }
        
        public static string InvalidControlCharacterProvided {
            get {
                return ResourceManager.GetString("InvalidControlCharacterProvided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid firmware (file):
        ///Found: {0}
        ///Expected: {1}..
        /// </summary>
        public static string InvalidFirmware {
            get {
                return ResourceManager.GetString("InvalidFirmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid format.
        /// </summary>
        public static string Invalidformat {
            get {
                return ResourceManager.GetString("Invalidformat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An instrument name may not begin and end with a space nor may it contain certain special characters. Please remove invalid or unnecessary space:
        ///	
        ///	{0}.
        /// </summary>
        public static string InvalidInstrumentName {
            get {
                return ResourceManager.GetString("InvalidInstrumentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid IP Address.
        /// </summary>
        public static string InvalidIPValue {
            get {
                return ResourceManager.GetString("InvalidIPValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid modbus slave id..
        /// </summary>
        public static string InvalidModbusRtuSlaveId {
            get {
                return ResourceManager.GetString("InvalidModbusRtuSlaveId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid stopbits / parity combination..
        /// </summary>
        public static string InvalidModbusRtuStopbitsParity {
            get {
                return ResourceManager.GetString("InvalidModbusRtuStopbitsParity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid parity / data bit combination..
        /// </summary>
        public static string InvalidParityDatabitsCombination {
            get {
                return ResourceManager.GetString("InvalidParityDatabitsCombination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid configuration, combination of selected parity, data bits and stop bits are not allowed..
        /// </summary>
        public static string InvalidParityDatabitsStopbitsCombination {
            get {
                return ResourceManager.GetString("InvalidParityDatabitsStopbitsCombination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid PIN.
        /// </summary>
        public static string Invalidpin {
            get {
                return ResourceManager.GetString("Invalidpin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid PIN code provided..
        /// </summary>
        public static string Invalidpincodespecified {
            get {
                return ResourceManager.GetString("Invalidpincodespecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid probe..
        /// </summary>
        public static string InvalidProbe {
            get {
                return ResourceManager.GetString("InvalidProbe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalide set test.
        /// </summary>
        public static string InvalidSetTest {
            get {
                return ResourceManager.GetString("InvalidSetTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invert input.
        /// </summary>
        public static string InvertInput {
            get {
                return ResourceManager.GetString("InvertInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP Address.
        /// </summary>
        public static string IPAddress {
            get {
                return ResourceManager.GetString("IPAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP block.
        /// </summary>
        public static string IPBlock {
            get {
                return ResourceManager.GetString("IPBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP instrument ethernet output communication.
        /// </summary>
        public static string IPInstrEthOutComm {
            get {
                return ResourceManager.GetString("IPInstrEthOutComm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is decimal value.
        /// </summary>
        public static string IsDecimalValue {
            get {
                return ResourceManager.GetString("IsDecimalValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is valid.
        /// </summary>
        public static string Isvalid {
            get {
                return ResourceManager.GetString("Isvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keepalivetime.
        /// </summary>
        public static string Keepalivetime {
            get {
                return ResourceManager.GetString("Keepalivetime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep sending the data.
        /// </summary>
        public static string KeepSending {
            get {
                return ResourceManager.GetString("KeepSending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keeps sending the data every 100 ms until at least one point of real data has arrived..
        /// </summary>
        public static string keepsendingthedataevery100msun {
            get {
                return ResourceManager.GetString("keepsendingthedataevery100msun", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboardlayout.
        /// </summary>
        public static string Keyboardlayout {
            get {
                return ResourceManager.GetString("Keyboardlayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to kOhm.
        /// </summary>
        public static string kOhm {
            get {
                return ResourceManager.GetString("kOhm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lan.
        /// </summary>
        public static string LAN {
            get {
                return ResourceManager.GetString("LAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance.
        /// </summary>
        public static string Lance {
            get {
                return ResourceManager.GetString("Lance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance info.
        /// </summary>
        public static string LanceInfo {
            get {
                return ResourceManager.GetString("LanceInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance input.
        /// </summary>
        public static string LanceInput {
            get {
                return ResourceManager.GetString("LanceInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance input device inactive!.
        /// </summary>
        public static string LanceInputDeviceDisabled {
            get {
                return ResourceManager.GetString("LanceInputDeviceDisabled", resourceCulture);
            }
        }
        
        public static string LanceInputLowerLimit {
            get {
                return ResourceManager.GetString("LanceInputLowerLimit", resourceCulture);
            }
        }
        
        public static string LanceInputUpperLimit {
            get {
                return ResourceManager.GetString("LanceInputUpperLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance max.
        /// </summary>
        public static string LanceMax {
            get {
                return ResourceManager.GetString("LanceMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance min.
        /// </summary>
        public static string LanceMin {
            get {
                return ResourceManager.GetString("LanceMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance position.
        /// </summary>
        public static string LancePosition {
            get {
                return ResourceManager.GetString("LancePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lance position via pulse counter.
        /// </summary>
        public static string LancePositionViaPulseCounter {
            get {
                return ResourceManager.GetString("LancePositionViaPulseCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LAN IP address.
        /// </summary>
        public static string LanIpAddress {
            get {
                return ResourceManager.GetString("LanIpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LAN settings.
        /// </summary>
        public static string LANsettings {
            get {
                return ResourceManager.GetString("LANsettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Larger then.
        /// </summary>
        public static string LargerThen {
            get {
                return ResourceManager.GetString("LargerThen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Larger than or equal to.
        /// </summary>
        public static string LargerThenOrEqualTo {
            get {
                return ResourceManager.GetString("LargerThenOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last measurement.
        /// </summary>
        public static string LastMeasurement {
            get {
                return ResourceManager.GetString("LastMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last month.
        /// </summary>
        public static string LastMonth {
            get {
                return ResourceManager.GetString("LastMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LeftYMaxValue {
            get {
                return ResourceManager.GetString("LeftYMaxValue", resourceCulture);
            }
        }
        
        public static string LeftYMinValue {
            get {
                return ResourceManager.GetString("LeftYMinValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length.
        /// </summary>
        public static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level 2.
        /// </summary>
        public static string Level_2 {
            get {
                return ResourceManager.GetString("Level_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level triggered threshold maximum.
        /// </summary>
        public static string LevelTriggeredThresholdMaximum {
            get {
                return ResourceManager.GetString("LevelTriggeredThresholdMaximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level triggered threshold minimum.
        /// </summary>
        public static string LevelTriggeredThresholdMinimum {
            get {
                return ResourceManager.GetString("LevelTriggeredThresholdMinimum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level triggered with start threshold.
        /// </summary>
        public static string Leveltriggeredwithstartthresho {
            get {
                return ResourceManager.GetString("Leveltriggeredwithstartthresho", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License.
        /// </summary>
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid license file provided..
        /// </summary>
        public static string LicenseInvalid {
            get {
                return ResourceManager.GetString("LicenseInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License status.
        /// </summary>
        public static string LicenseStatus {
            get {
                return ResourceManager.GetString("LicenseStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Different Hardware Id.
        /// </summary>
        public static string LicenseStatusDifferentHardwareId {
            get {
                return ResourceManager.GetString("LicenseStatusDifferentHardwareId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Expired.
        /// </summary>
        public static string LicenseStatusExpired {
            get {
                return ResourceManager.GetString("LicenseStatusExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Invalid File.
        /// </summary>
        public static string LicenseStatusInvalidFile {
            get {
                return ResourceManager.GetString("LicenseStatusInvalidFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Not Available.
        /// </summary>
        public static string LicenseStatusNotAvailable {
            get {
                return ResourceManager.GetString("LicenseStatusNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Not Started.
        /// </summary>
        public static string LicenseStatusNotStarted {
            get {
                return ResourceManager.GetString("LicenseStatusNotStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Status Ok.
        /// </summary>
        public static string LicenseStatusOk {
            get {
                return ResourceManager.GetString("LicenseStatusOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licence Status Warning.
        /// </summary>
        public static string LicenseStatusWarning {
            get {
                return ResourceManager.GetString("LicenseStatusWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lines open.
        /// </summary>
        public static string Linesopen {
            get {
                return ResourceManager.GetString("Linesopen", resourceCulture);
            }
        }
        
        public static string LinkedTo {
            get {
                return ResourceManager.GetString("LinkedTo", resourceCulture);
            }
        }
        
        public static string Liquidustemperaturechannel {
            get {
                return ResourceManager.GetString("Liquidustemperaturechannel", resourceCulture);
            }
        }
        
        public static string ListeningPort {
            get {
                return ResourceManager.GetString("ListeningPort", resourceCulture);
            }
        }
        
        public static string LiveUpdate {
            get {
                return ResourceManager.GetString("LiveUpdate", resourceCulture);
            }
        }
        
        public static string LoadApplicationPresets {
            get {
                return ResourceManager.GetString("LoadApplicationPresets", resourceCulture);
            }
        }
        
        public static string LoadApplicationPresetsWarning {
            get {
                return ResourceManager.GetString("LoadApplicationPresetsWarning", resourceCulture);
            }
        }
        
        public static string Loaddefaultdata {
            get {
                return ResourceManager.GetString("Loaddefaultdata", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string LoadingLANSettings {
            get {
                return ResourceManager.GetString("LoadingLANSettings", resourceCulture);
            }
        }
        
        public static string Loadingparameterlist {
            get {
                return ResourceManager.GetString("Loadingparameterlist", resourceCulture);
            }
        }
        
        public static string Loadingsetting {
            get {
                return ResourceManager.GetString("Loadingsetting", resourceCulture);
            }
        }
        
        public static string Loadingsettings {
            get {
                return ResourceManager.GetString("Loadingsettings", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string LocationID {
            get {
                return ResourceManager.GetString("LocationID", resourceCulture);
            }
        }
        
        public static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        public static string LogDate {
            get {
                return ResourceManager.GetString("LogDate", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string Login1 {
            get {
                return ResourceManager.GetString("Login1", resourceCulture);
            }
        }
        
        public static string Logintoviewmeasurement {
            get {
                return ResourceManager.GetString("Logintoviewmeasurement", resourceCulture);
            }
        }
        
        public static string LogMessage {
            get {
                return ResourceManager.GetString("LogMessage", resourceCulture);
            }
        }
        
        public static string LogWindow {
            get {
                return ResourceManager.GetString("LogWindow", resourceCulture);
            }
        }
        
        public static string LongTerm {
            get {
                return ResourceManager.GetString("LongTerm", resourceCulture);
            }
        }
        
        public static string Loopback {
            get {
                return ResourceManager.GetString("Loopback", resourceCulture);
            }
        }
        
        public static string LowBattery {
            get {
                return ResourceManager.GetString("LowBattery", resourceCulture);
            }
        }
        
        public static string LowByteFirst {
            get {
                return ResourceManager.GetString("LowByteFirst", resourceCulture);
            }
        }
        
        public static string Lvl2Test {
            get {
                return ResourceManager.GetString("Lvl2Test", resourceCulture);
            }
        }
        
        public static string Lvl2TestSettingsDiff {
            get {
                return ResourceManager.GetString("Lvl2TestSettingsDiff", resourceCulture);
            }
        }
        
        public static string mA {
            get {
                return ResourceManager.GetString("mA", resourceCulture);
            }
        }
        
        public static string MacAddress {
            get {
                return ResourceManager.GetString("MacAddress", resourceCulture);
            }
        }
        
        public static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        
        public static string MaInputcommunication {
            get {
                return ResourceManager.GetString("MaInputcommunication", resourceCulture);
            }
        }
        
        public static string Maintenance {
            get {
                return ResourceManager.GetString("Maintenance", resourceCulture);
            }
        }
        
        public static string Makesurenomeasurementisinprogress {
            get {
                return ResourceManager.GetString("Makesurenomeasurementisinprogress", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string Manually {
            get {
                return ResourceManager.GetString("Manually", resourceCulture);
            }
        }
        
        public static string ManualMode {
            get {
                return ResourceManager.GetString("ManualMode", resourceCulture);
            }
        }
        
        public static string Manualonly {
            get {
                return ResourceManager.GetString("Manualonly", resourceCulture);
            }
        }
        
        public static string Manualswitch {
            get {
                return ResourceManager.GetString("Manualswitch", resourceCulture);
            }
        }
        
        public static string Maoutputcommunication {
            get {
                return ResourceManager.GetString("Maoutputcommunication", resourceCulture);
            }
        }
        
        public static string Mathoperators {
            get {
                return ResourceManager.GetString("Mathoperators", resourceCulture);
            }
        }
        
        public static string maValue {
            get {
                return ResourceManager.GetString("maValue", resourceCulture);
            }
        }
        
        public static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }
        
        public static string Max_buffer_size_of_lost_samples {
            get {
                return ResourceManager.GetString("Max_buffer_size_of_lost_samples", resourceCulture);
            }
        }
        
        public static string Max_measurement_time {
            get {
                return ResourceManager.GetString("Max_measurement_time", resourceCulture);
            }
        }
        
        public static string Max_number_of_samples_lost_in_buffer {
            get {
                return ResourceManager.GetString("Max_number_of_samples_lost_in_buffer", resourceCulture);
            }
        }
        
        public static string max1 {
            get {
                return ResourceManager.GetString("max1", resourceCulture);
            }
        }
        
        public static string max8alphanumericcharacters {
            get {
                return ResourceManager.GetString("max8alphanumericcharacters", resourceCulture);
            }
        }
        
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }
        
        public static string Maximum_seconds_of_lost_samples {
            get {
                return ResourceManager.GetString("Maximum_seconds_of_lost_samples", resourceCulture);
            }
        }
        
        public static string Maximum_threshold {
            get {
                return ResourceManager.GetString("Maximum_threshold", resourceCulture);
            }
        }
        
        public static string Maximum_threshold_value_first_channel {
            get {
                return ResourceManager.GetString("Maximum_threshold_value_first_channel", resourceCulture);
            }
        }
        
        public static string Maximum_threshold_value_second_channel {
            get {
                return ResourceManager.GetString("Maximum_threshold_value_second_channel", resourceCulture);
            }
        }
        
        public static string Maximum_x_axis_value {
            get {
                return ResourceManager.GetString("Maximum_x_axis_value", resourceCulture);
            }
        }
        
        public static string maximum1 {
            get {
                return ResourceManager.GetString("maximum1", resourceCulture);
            }
        }
        
        public static string Maximumtemperaturedrop {
            get {
                return ResourceManager.GetString("Maximumtemperaturedrop", resourceCulture);
            }
        }
        
        public static string Maximumvalue {
            get {
                return ResourceManager.GetString("Maximumvalue", resourceCulture);
            }
        }
        
        public static string MaxMaValue {
            get {
                return ResourceManager.GetString("MaxMaValue", resourceCulture);
            }
        }
        
        public static string MaxMeasMinusLength {
            get {
                return ResourceManager.GetString("MaxMeasMinusLength", resourceCulture);
            }
        }
        
        public static string MaxMeasMinusQualityOneLength {
            get {
                return ResourceManager.GetString("MaxMeasMinusQualityOneLength", resourceCulture);
            }
        }
        
        public static string Maxmeasurementtime {
            get {
                return ResourceManager.GetString("Maxmeasurementtime", resourceCulture);
            }
        }
        
        public static string Maxnoise {
            get {
                return ResourceManager.GetString("Maxnoise", resourceCulture);
            }
        }
        
        public static string MaxOxygenMeasurementTime {
            get {
                return ResourceManager.GetString("MaxOxygenMeasurementTime", resourceCulture);
            }
        }
        
        public static string MaxScale {
            get {
                return ResourceManager.GetString("MaxScale", resourceCulture);
            }
        }
        
        public static string Maxshape {
            get {
                return ResourceManager.GetString("Maxshape", resourceCulture);
            }
        }
        
        public static string Maxslope {
            get {
                return ResourceManager.GetString("Maxslope", resourceCulture);
            }
        }
        
        public static string MaxTempMeasurementTime {
            get {
                return ResourceManager.GetString("MaxTempMeasurementTime", resourceCulture);
            }
        }
        
        public static string MaxThreshold {
            get {
                return ResourceManager.GetString("MaxThreshold", resourceCulture);
            }
        }
        
        public static string MaxValidValue {
            get {
                return ResourceManager.GetString("MaxValidValue", resourceCulture);
            }
        }
        
        public static string Measurement {
            get {
                return ResourceManager.GetString("Measurement", resourceCulture);
            }
        }
        
        public static string MeasurementAsciiDateBlock {
            get {
                return ResourceManager.GetString("MeasurementAsciiDateBlock", resourceCulture);
            }
        }
        
        public static string MeasurementAsciiTimeBlock {
            get {
                return ResourceManager.GetString("MeasurementAsciiTimeBlock", resourceCulture);
            }
        }
        
        public static string MeasurementData {
            get {
                return ResourceManager.GetString("MeasurementData", resourceCulture);
            }
        }
        
        public static string Measurementdate {
            get {
                return ResourceManager.GetString("Measurementdate", resourceCulture);
            }
        }
        
        public static string Measurementdetail {
            get {
                return ResourceManager.GetString("Measurementdetail", resourceCulture);
            }
        }
        
        public static string Measurementproperties {
            get {
                return ResourceManager.GetString("Measurementproperties", resourceCulture);
            }
        }
        
        public static string Measurementresults {
            get {
                return ResourceManager.GetString("Measurementresults", resourceCulture);
            }
        }
        
        public static string Measurements30 {
            get {
                return ResourceManager.GetString("Measurements30", resourceCulture);
            }
        }
        
        public static string Measurements5 {
            get {
                return ResourceManager.GetString("Measurements5", resourceCulture);
            }
        }
        
        public static string Measurementsearch {
            get {
                return ResourceManager.GetString("Measurementsearch", resourceCulture);
            }
        }
        
        public static string Measurementsfrom {
            get {
                return ResourceManager.GetString("Measurementsfrom", resourceCulture);
            }
        }
        
        public static string Measurementssuccesfullyexported {
            get {
                return ResourceManager.GetString("Measurementssuccesfullyexported", resourceCulture);
            }
        }
        
        public static string Measurementstatus {
            get {
                return ResourceManager.GetString("Measurementstatus", resourceCulture);
            }
        }
        
        public static string MeasurementTime {
            get {
                return ResourceManager.GetString("MeasurementTime", resourceCulture);
            }
        }
        
        public static string Measurementtrending {
            get {
                return ResourceManager.GetString("Measurementtrending", resourceCulture);
            }
        }
        
        public static string MeasurementUtcDateBlock {
            get {
                return ResourceManager.GetString("MeasurementUtcDateBlock", resourceCulture);
            }
        }
        
        public static string MeasurementUtcTimeBlock {
            get {
                return ResourceManager.GetString("MeasurementUtcTimeBlock", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string milliAmpIn {
            get {
                return ResourceManager.GetString("milliAmpIn", resourceCulture);
            }
        }
        
        public static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        public static string min2 {
            get {
                return ResourceManager.GetString("min2", resourceCulture);
            }
        }
        
        public static string Minimum_threshold {
            get {
                return ResourceManager.GetString("Minimum_threshold", resourceCulture);
            }
        }
        
        public static string Minimum_threshold_value_first_channel {
            get {
                return ResourceManager.GetString("Minimum_threshold_value_first_channel", resourceCulture);
            }
        }
        
        public static string Minimum_threshold_value_second_channel {
            get {
                return ResourceManager.GetString("Minimum_threshold_value_second_channel", resourceCulture);
            }
        }
        
        public static string Minimum_x_axis_value {
            get {
                return ResourceManager.GetString("Minimum_x_axis_value", resourceCulture);
            }
        }
        
        public static string Minimumallowedbatterylevel {
            get {
                return ResourceManager.GetString("Minimumallowedbatterylevel", resourceCulture);
            }
        }
        
        public static string Minimumnewpinlength {
            get {
                return ResourceManager.GetString("Minimumnewpinlength", resourceCulture);
            }
        }
        
        public static string MinimumRequiredFirmwareVersion {
            get {
                return ResourceManager.GetString("MinimumRequiredFirmwareVersion", resourceCulture);
            }
        }
        
        public static string Minimumvalue {
            get {
                return ResourceManager.GetString("Minimumvalue", resourceCulture);
            }
        }
        
        public static string Mininum_x_axis_value {
            get {
                return ResourceManager.GetString("Mininum_x_axis_value", resourceCulture);
            }
        }
        
        public static string MinMaxDefault {
            get {
                return ResourceManager.GetString("MinMaxDefault", resourceCulture);
            }
        }
        
        public static string Minshape {
            get {
                return ResourceManager.GetString("Minshape", resourceCulture);
            }
        }
        
        public static string MinThreshold {
            get {
                return ResourceManager.GetString("MinThreshold", resourceCulture);
            }
        }
        
        public static string minutesremaining {
            get {
                return ResourceManager.GetString("minutesremaining", resourceCulture);
            }
        }
        
        public static string MinValidValue {
            get {
                return ResourceManager.GetString("MinValidValue", resourceCulture);
            }
        }
        
        public static string Missing_data_label {
            get {
                return ResourceManager.GetString("Missing_data_label", resourceCulture);
            }
        }
        
        public static string MissingConfigurationFile {
            get {
                return ResourceManager.GetString("MissingConfigurationFile", resourceCulture);
            }
        }
        
        public static string Missingdata {
            get {
                return ResourceManager.GetString("Missingdata", resourceCulture);
            }
        }
        
        public static string mm {
            get {
                return ResourceManager.GetString("mm", resourceCulture);
            }
        }
        
        public static string ModbusRtuoutputcommunication {
            get {
                return ResourceManager.GetString("ModbusRtuoutputcommunication", resourceCulture);
            }
        }
        
        public static string ModbusTcpConfiguration {
            get {
                return ResourceManager.GetString("ModbusTcpConfiguration", resourceCulture);
            }
        }
        
        public static string ModbusTCPEthIP {
            get {
                return ResourceManager.GetString("ModbusTCPEthIP", resourceCulture);
            }
        }
        
        public static string ModbusTcpoutput {
            get {
                return ResourceManager.GetString("ModbusTcpoutput", resourceCulture);
            }
        }
        
        public static string ModbusTcpoutputcommunication {
            get {
                return ResourceManager.GetString("ModbusTcpoutputcommunication", resourceCulture);
            }
        }
        
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        public static string ModuleDoesNotSupportBathLevel {
            get {
                return ResourceManager.GetString("ModuleDoesNotSupportBathLevel", resourceCulture);
            }
        }
        
        public static string ModuleDoesNotSupportBathLevelEmf {
            get {
                return ResourceManager.GetString("ModuleDoesNotSupportBathLevelEmf", resourceCulture);
            }
        }
        
        public static string ModuleDoesNotSupportDDL {
            get {
                return ResourceManager.GetString("ModuleDoesNotSupportDDL", resourceCulture);
            }
        }
        
        public static string ModuleFirmwareDoesNotSupportBathLevelEmf {
            get {
                return ResourceManager.GetString("ModuleFirmwareDoesNotSupportBathLevelEmf", resourceCulture);
            }
        }
        
        public static string ModuleID {
            get {
                return ResourceManager.GetString("ModuleID", resourceCulture);
            }
        }
        
        public static string Modulesleeptimeoutseconds {
            get {
                return ResourceManager.GetString("Modulesleeptimeoutseconds", resourceCulture);
            }
        }
        
        public static string Motiondetectionnumberofsamples {
            get {
                return ResourceManager.GetString("Motiondetectionnumberofsamples", resourceCulture);
            }
        }
        
        public static string Motionevaluationnumberofsample {
            get {
                return ResourceManager.GetString("Motionevaluationnumberofsample", resourceCulture);
            }
        }
        
        public static string Motionevaluationtimeseconds {
            get {
                return ResourceManager.GetString("Motionevaluationtimeseconds", resourceCulture);
            }
        }
        
        public static string Multiplier {
            get {
                return ResourceManager.GetString("Multiplier", resourceCulture);
            }
        }
    }
}
