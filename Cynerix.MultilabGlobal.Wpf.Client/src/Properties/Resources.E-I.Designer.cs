namespace Cynerix.MultilabGlobal.Wpf.Client.Properties {
    public partial class Resources {
        
        public static string Enum_HardwareComponentType_RS232_0 {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_RS232_0", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_RS232_1 {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_RS232_1", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_RS485_0 {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_RS485_0", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_RS485_1 {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_RS485_1", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_SERIALOUT_0 {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_SERIALOUT_0", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_TouchScreenDriver {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_TouchScreenDriver", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_TwinCat {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_TwinCat", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_TwinCatEthernetIp {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_TwinCatEthernetIp", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_TwincatModbusTcpServer {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_TwincatModbusTcpServer", resourceCulture);
            }
        }
        
        public static string Enum_HardwareComponentType_TwinCatSerialCom {
            get {
                return ResourceManager.GetString("Enum_HardwareComponentType_TwinCatSerialCom", resourceCulture);
            }
        }
        
        public static string Enum_InstallState_Installed {
            get {
                return ResourceManager.GetString("Enum_InstallState_Installed", resourceCulture);
            }
        }
        
        public static string Enum_InstallState_NotInstalled {
            get {
                return ResourceManager.GetString("Enum_InstallState_NotInstalled", resourceCulture);
            }
        }
        
        public static string Enum_InstallState_Unspecified {
            get {
                return ResourceManager.GetString("Enum_InstallState_Unspecified", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_CorruptedConfigurationFile {
            get {
                return ResourceManager.GetString("Enum_OperationalState_CorruptedConfigurationFile", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_IncompatibleVersion {
            get {
                return ResourceManager.GetString("Enum_OperationalState_IncompatibleVersion", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_MissingConfigurationFile {
            get {
                return ResourceManager.GetString("Enum_OperationalState_MissingConfigurationFile", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_NotFinalized {
            get {
                return ResourceManager.GetString("Enum_OperationalState_NotFinalized", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_NotOperational {
            get {
                return ResourceManager.GetString("Enum_OperationalState_NotOperational", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_Operational {
            get {
                return ResourceManager.GetString("Enum_OperationalState_Operational", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_TwinCatNetDriverNotInstalled {
            get {
                return ResourceManager.GetString("Enum_OperationalState_TwinCatNetDriverNotInstalled", resourceCulture);
            }
        }
        
        public static string Enum_OperationalState_Unspecified {
            get {
                return ResourceManager.GetString("Enum_OperationalState_Unspecified", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_Celox {
            get {
                return ResourceManager.GetString("Enum_ProbeType_Celox", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_CeloxSlac {
            get {
                return ResourceManager.GetString("Enum_ProbeType_CeloxSlac", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_Ddl {
            get {
                return ResourceManager.GetString("Enum_ProbeType_Ddl", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_EconOCarb {
            get {
                return ResourceManager.GetString("Enum_ProbeType_EconOCarb", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_NoProbe {
            get {
                return ResourceManager.GetString("Enum_ProbeType_NoProbe", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_Taptip {
            get {
                return ResourceManager.GetString("Enum_ProbeType_Taptip", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_Temperature {
            get {
                return ResourceManager.GetString("Enum_ProbeType_Temperature", resourceCulture);
            }
        }
        
        public static string Enum_ProbeType_Unknown {
            get {
                return ResourceManager.GetString("Enum_ProbeType_Unknown", resourceCulture);
            }
        }
        
        public static string Enum_ValueThresholds_MaxValue {
            get {
                return ResourceManager.GetString("Enum_ValueThresholds_MaxValue", resourceCulture);
            }
        }
        
        public static string Enum_ValueThresholds_MinValue {
            get {
                return ResourceManager.GetString("Enum_ValueThresholds_MinValue", resourceCulture);
            }
        }
        
        public static string Enum_ValueThresholds_Zero {
            get {
                return ResourceManager.GetString("Enum_ValueThresholds_Zero", resourceCulture);
            }
        }
        
        public static string EqualTo {
            get {
                return ResourceManager.GetString("EqualTo", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorBlock {
            get {
                return ResourceManager.GetString("ErrorBlock", resourceCulture);
            }
        }
        
        public static string ErrorByte {
            get {
                return ResourceManager.GetString("ErrorByte", resourceCulture);
            }
        }
        
        public static string ErrorByteB400 {
            get {
                return ResourceManager.GetString("ErrorByteB400", resourceCulture);
            }
        }
        
        public static string ErrorByteBadReception {
            get {
                return ResourceManager.GetString("ErrorByteBadReception", resourceCulture);
            }
        }
        
        public static string ErrorByteHWERR {
            get {
                return ResourceManager.GetString("ErrorByteHWERR", resourceCulture);
            }
        }
        
        public static string ErrorByteNoCJC {
            get {
                return ResourceManager.GetString("ErrorByteNoCJC", resourceCulture);
            }
        }
        
        public static string ErrorByteNoEval {
            get {
                return ResourceManager.GetString("ErrorByteNoEval", resourceCulture);
            }
        }
        
        public static string ErrorByteOOR {
            get {
                return ResourceManager.GetString("ErrorByteOOR", resourceCulture);
            }
        }
        
        public static string ErrorByteReserved {
            get {
                return ResourceManager.GetString("ErrorByteReserved", resourceCulture);
            }
        }
        
        public static string ErrorByteRFLink {
            get {
                return ResourceManager.GetString("ErrorByteRFLink", resourceCulture);
            }
        }
        
        public static string ErrorByteTCBreak {
            get {
                return ResourceManager.GetString("ErrorByteTCBreak", resourceCulture);
            }
        }
        
        public static string ErrorByteWirelessError {
            get {
                return ResourceManager.GetString("ErrorByteWirelessError", resourceCulture);
            }
        }
        
        public static string Errorcharacter {
            get {
                return ResourceManager.GetString("Errorcharacter", resourceCulture);
            }
        }
        
        public static string Errorcode {
            get {
                return ResourceManager.GetString("Errorcode", resourceCulture);
            }
        }
        
        public static string ErrorLoadingInstalledComponents {
            get {
                return ResourceManager.GetString("ErrorLoadingInstalledComponents", resourceCulture);
            }
        }
        
        public static string ErrorValue {
            get {
                return ResourceManager.GetString("ErrorValue", resourceCulture);
            }
        }
        
        public static string EthernetInputSettings {
            get {
                return ResourceManager.GetString("EthernetInputSettings", resourceCulture);
            }
        }
        
        public static string EthernetIPconfiguration {
            get {
                return ResourceManager.GetString("EthernetIPconfiguration", resourceCulture);
            }
        }
        
        public static string EthernetIPoutputcommunication {
            get {
                return ResourceManager.GetString("EthernetIPoutputcommunication", resourceCulture);
            }
        }
        
        public static string Ethernetoutputcommunication {
            get {
                return ResourceManager.GetString("Ethernetoutputcommunication", resourceCulture);
            }
        }
        
        public static string EthernetSettings {
            get {
                return ResourceManager.GetString("EthernetSettings", resourceCulture);
            }
        }
        
        public static string Evaluated {
            get {
                return ResourceManager.GetString("Evaluated", resourceCulture);
            }
        }
        
        public static string EvaluatedUnit {
            get {
                return ResourceManager.GetString("EvaluatedUnit", resourceCulture);
            }
        }
        
        public static string EvaluatedValue {
            get {
                return ResourceManager.GetString("EvaluatedValue", resourceCulture);
            }
        }
        
        public static string Evaluation {
            get {
                return ResourceManager.GetString("Evaluation", resourceCulture);
            }
        }
        
        public static string Evaluation_delay {
            get {
                return ResourceManager.GetString("Evaluation_delay", resourceCulture);
            }
        }
        
        public static string Evaluation_delay_first_channel {
            get {
                return ResourceManager.GetString("Evaluation_delay_first_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_delay_second_channel {
            get {
                return ResourceManager.GetString("Evaluation_delay_second_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_type {
            get {
                return ResourceManager.GetString("Evaluation_type", resourceCulture);
            }
        }
        
        public static string Evaluation_type_channel {
            get {
                return ResourceManager.GetString("Evaluation_type_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_type_first_channel {
            get {
                return ResourceManager.GetString("Evaluation_type_first_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_type_second_channel {
            get {
                return ResourceManager.GetString("Evaluation_type_second_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_unit_channel {
            get {
                return ResourceManager.GetString("Evaluation_unit_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_unit_first_channel {
            get {
                return ResourceManager.GetString("Evaluation_unit_first_channel", resourceCulture);
            }
        }
        
        public static string Evaluation_unit_second_channel {
            get {
                return ResourceManager.GetString("Evaluation_unit_second_channel", resourceCulture);
            }
        }
        
        public static string EvaluationByte {
            get {
                return ResourceManager.GetString("EvaluationByte", resourceCulture);
            }
        }
        
        public static string Evaluationdelay {
            get {
                return ResourceManager.GetString("Evaluationdelay", resourceCulture);
            }
        }
        
        public static string Evaluationfailure {
            get {
                return ResourceManager.GetString("Evaluationfailure", resourceCulture);
            }
        }
        
        public static string Evaluationmethod {
            get {
                return ResourceManager.GetString("Evaluationmethod", resourceCulture);
            }
        }
        
        public static string Evaluationparameters {
            get {
                return ResourceManager.GetString("Evaluationparameters", resourceCulture);
            }
        }
        
        public static string EvaluationTypeBestAreaWindow {
            get {
                return ResourceManager.GetString("EvaluationTypeBestAreaWindow", resourceCulture);
            }
        }
        
        public static string EvaluationTypeEndToStart {
            get {
                return ResourceManager.GetString("EvaluationTypeEndToStart", resourceCulture);
            }
        }
        
        public static string EvaluationTypeStartToEnd {
            get {
                return ResourceManager.GetString("EvaluationTypeStartToEnd", resourceCulture);
            }
        }
        
        public static string EvaluationUniquePerArea {
            get {
                return ResourceManager.GetString("EvaluationUniquePerArea", resourceCulture);
            }
        }
        
        public static string Evaluationwindowsheightlength {
            get {
                return ResourceManager.GetString("Evaluationwindowsheightlength", resourceCulture);
            }
        }
        
        public static string Exceptionalvalueslabels {
            get {
                return ResourceManager.GetString("Exceptionalvalueslabels", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string Exittooperatingsystem {
            get {
                return ResourceManager.GetString("Exittooperatingsystem", resourceCulture);
            }
        }
        
        public static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string Exportcanceled {
            get {
                return ResourceManager.GetString("Exportcanceled", resourceCulture);
            }
        }
        
        public static string ExportCjcTemperature {
            get {
                return ResourceManager.GetString("ExportCjcTemperature", resourceCulture);
            }
        }
        
        public static string ExportDestinationEmpty {
            get {
                return ResourceManager.GetString("ExportDestinationEmpty", resourceCulture);
            }
        }
        
        public static string ExportedValues {
            get {
                return ResourceManager.GetString("ExportedValues", resourceCulture);
            }
        }
        
        public static string ExportFailure {
            get {
                return ResourceManager.GetString("ExportFailure", resourceCulture);
            }
        }
        
        public static string ExportingSettings {
            get {
                return ResourceManager.GetString("ExportingSettings", resourceCulture);
            }
        }
        
        public static string ExportInsulation {
            get {
                return ResourceManager.GetString("ExportInsulation", resourceCulture);
            }
        }
        
        public static string ExportNoData {
            get {
                return ResourceManager.GetString("ExportNoData", resourceCulture);
            }
        }
        
        public static string ExportOnlyErrors {
            get {
                return ResourceManager.GetString("ExportOnlyErrors", resourceCulture);
            }
        }
        
        public static string ExportSerializationError {
            get {
                return ResourceManager.GetString("ExportSerializationError", resourceCulture);
            }
        }
        
        public static string ExportSerializationErrorInsufficientMemory {
            get {
                return ResourceManager.GetString("ExportSerializationErrorInsufficientMemory", resourceCulture);
            }
        }
        
        public static string ExportStep1Breadcrumb {
            get {
                return ResourceManager.GetString("ExportStep1Breadcrumb", resourceCulture);
            }
        }
        
        public static string ExportStep2Breadcrumb {
            get {
                return ResourceManager.GetString("ExportStep2Breadcrumb", resourceCulture);
            }
        }
        
        public static string ExportSuccess {
            get {
                return ResourceManager.GetString("ExportSuccess", resourceCulture);
            }
        }
        
        public static string ExportToPdf {
            get {
                return ResourceManager.GetString("ExportToPdf", resourceCulture);
            }
        }
        
        public static string ExporttoXML {
            get {
                return ResourceManager.GetString("ExporttoXML", resourceCulture);
            }
        }
        
        public static string Expression {
            get {
                return ResourceManager.GetString("Expression", resourceCulture);
            }
        }
        
        public static string ExpressionValidationArgumentNull {
            get {
                return ResourceManager.GetString("ExpressionValidationArgumentNull", resourceCulture);
            }
        }
        
        public static string Expressionvalidationerror {
            get {
                return ResourceManager.GetString("Expressionvalidationerror", resourceCulture);
            }
        }
        
        public static string ExpressionValidationEvaluationFailure {
            get {
                return ResourceManager.GetString("ExpressionValidationEvaluationFailure", resourceCulture);
            }
        }
        
        public static string ExpressionValidationInvalidCast {
            get {
                return ResourceManager.GetString("ExpressionValidationInvalidCast", resourceCulture);
            }
        }
        
        public static string ExpressionValidationInvalidExpressionFormat {
            get {
                return ResourceManager.GetString("ExpressionValidationInvalidExpressionFormat", resourceCulture);
            }
        }
        
        public static string ExpressionValidationInvalidParameter {
            get {
                return ResourceManager.GetString("ExpressionValidationInvalidParameter", resourceCulture);
            }
        }
        
        public static string ExpressionValidationInvalidParameterSyntax {
            get {
                return ResourceManager.GetString("ExpressionValidationInvalidParameterSyntax", resourceCulture);
            }
        }
        
        public static string ExpressionValidationMissingParameter {
            get {
                return ResourceManager.GetString("ExpressionValidationMissingParameter", resourceCulture);
            }
        }
        
        public static string ExpressionValidationMissingParameterValue {
            get {
                return ResourceManager.GetString("ExpressionValidationMissingParameterValue", resourceCulture);
            }
        }
        
        public static string ExpressionValidationOK {
            get {
                return ResourceManager.GetString("ExpressionValidationOK", resourceCulture);
            }
        }
        
        public static string ExpressionValidationParametersNotAllowed {
            get {
                return ResourceManager.GetString("ExpressionValidationParametersNotAllowed", resourceCulture);
            }
        }
        
        public static string ExpressionValidationReferenceSelf {
            get {
                return ResourceManager.GetString("ExpressionValidationReferenceSelf", resourceCulture);
            }
        }
        
        public static string ExpressionValidationUnspecified {
            get {
                return ResourceManager.GetString("ExpressionValidationUnspecified", resourceCulture);
            }
        }
        
        public static string ExpressionValidationValidationFailure {
            get {
                return ResourceManager.GetString("ExpressionValidationValidationFailure", resourceCulture);
            }
        }
        
        public static string Fahrenheit {
            get {
                return ResourceManager.GetString("Fahrenheit", resourceCulture);
            }
        }
        
        public static string failed {
            get {
                return ResourceManager.GetString("failed", resourceCulture);
            }
        }
        
        public static string Failurechangingpin {
            get {
                return ResourceManager.GetString("Failurechangingpin", resourceCulture);
            }
        }
        
        public static string FailureCustomerInfoChanged {
            get {
                return ResourceManager.GetString("FailureCustomerInfoChanged", resourceCulture);
            }
        }
        
        public static string FailureExportingMeasurements {
            get {
                return ResourceManager.GetString("FailureExportingMeasurements", resourceCulture);
            }
        }
        
        public static string Failureexportingmeasurementsdetails {
            get {
                return ResourceManager.GetString("Failureexportingmeasurementsdetails", resourceCulture);
            }
        }
        
        public static string Failureloggingin {
            get {
                return ResourceManager.GetString("Failureloggingin", resourceCulture);
            }
        }
        
        public static string Failureoccureddownloadingdatabase {
            get {
                return ResourceManager.GetString("Failureoccureddownloadingdatabase", resourceCulture);
            }
        }
        
        public static string Failureoccureddownloadingdatabaseandlogfiles {
            get {
                return ResourceManager.GetString("Failureoccureddownloadingdatabaseandlogfiles", resourceCulture);
            }
        }
        
        public static string Failureoccureddownloadinglogfiles {
            get {
                return ResourceManager.GetString("Failureoccureddownloadinglogfiles", resourceCulture);
            }
        }
        
        public static string Failureresettingpinonlevel {
            get {
                return ResourceManager.GetString("Failureresettingpinonlevel", resourceCulture);
            }
        }
        
        public static string FFD_AllFiles {
            get {
                return ResourceManager.GetString("FFD_AllFiles", resourceCulture);
            }
        }
        
        public static string FFD_FileDateModified {
            get {
                return ResourceManager.GetString("FFD_FileDateModified", resourceCulture);
            }
        }
        
        public static string FFD_FileName {
            get {
                return ResourceManager.GetString("FFD_FileName", resourceCulture);
            }
        }
        
        public static string FFD_FileType {
            get {
                return ResourceManager.GetString("FFD_FileType", resourceCulture);
            }
        }
        
        public static string FFD_Folder {
            get {
                return ResourceManager.GetString("FFD_Folder", resourceCulture);
            }
        }
        
        public static string FFD_InvalidFileOrDirectory {
            get {
                return ResourceManager.GetString("FFD_InvalidFileOrDirectory", resourceCulture);
            }
        }
        
        public static string FFD_NoDrivesFound {
            get {
                return ResourceManager.GetString("FFD_NoDrivesFound", resourceCulture);
            }
        }
        
        public static string FFD_OpenFile {
            get {
                return ResourceManager.GetString("FFD_OpenFile", resourceCulture);
            }
        }
        
        public static string FFD_OpenFolder {
            get {
                return ResourceManager.GetString("FFD_OpenFolder", resourceCulture);
            }
        }
        
        public static string FFD_SaveFile {
            get {
                return ResourceManager.GetString("FFD_SaveFile", resourceCulture);
            }
        }
        
        public static string fff {
            get {
                return ResourceManager.GetString("fff", resourceCulture);
            }
        }
        
        public static string Filesavedsuccessfully {
            get {
                return ResourceManager.GetString("Filesavedsuccessfully", resourceCulture);
            }
        }
        
        public static string FileSaveException {
            get {
                return ResourceManager.GetString("FileSaveException", resourceCulture);
            }
        }
        
        public static string FileVersion {
            get {
                return ResourceManager.GetString("FileVersion", resourceCulture);
            }
        }
        
        public static string FilteredHistory {
            get {
                return ResourceManager.GetString("FilteredHistory", resourceCulture);
            }
        }
        
        public static string Filtering {
            get {
                return ResourceManager.GetString("Filtering", resourceCulture);
            }
        }
        
        public static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }
        
        public static string Firstinputchannel {
            get {
                return ResourceManager.GetString("Firstinputchannel", resourceCulture);
            }
        }
        
        public static string Fixed_Dip_Time {
            get {
                return ResourceManager.GetString("Fixed_Dip_Time", resourceCulture);
            }
        }
        
        public static string Fixed_measurement_time {
            get {
                return ResourceManager.GetString("Fixed_measurement_time", resourceCulture);
            }
        }
        
        public static string Fixeddip {
            get {
                return ResourceManager.GetString("Fixeddip", resourceCulture);
            }
        }
        
        public static string Fixedlengthenabled {
            get {
                return ResourceManager.GetString("Fixedlengthenabled", resourceCulture);
            }
        }
        
        public static string Fixedprecision {
            get {
                return ResourceManager.GetString("Fixedprecision", resourceCulture);
            }
        }
        
        public static string FloatBinary {
            get {
                return ResourceManager.GetString("FloatBinary", resourceCulture);
            }
        }
        
        public static string Floor {
            get {
                return ResourceManager.GetString("Floor", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string Formatstring {
            get {
                return ResourceManager.GetString("Formatstring", resourceCulture);
            }
        }
        
        public static string formula {
            get {
                return ResourceManager.GetString("formula", resourceCulture);
            }
        }
        
        public static string Formula1 {
            get {
                return ResourceManager.GetString("Formula1", resourceCulture);
            }
        }
        
        public static string Formulacannotbedeletedinusebyfollowingformulas {
            get {
                return ResourceManager.GetString("Formulacannotbedeletedinusebyfollowingformulas", resourceCulture);
            }
        }
        
        public static string FormulaDetails {
            get {
                return ResourceManager.GetString("FormulaDetails", resourceCulture);
            }
        }
        
        public static string FormulaDisplayNameEmpty {
            get {
                return ResourceManager.GetString("FormulaDisplayNameEmpty", resourceCulture);
            }
        }
        
        public static string Formulaeditor {
            get {
                return ResourceManager.GetString("Formulaeditor", resourceCulture);
            }
        }
        
        public static string Formulaequationeditor {
            get {
                return ResourceManager.GetString("Formulaequationeditor", resourceCulture);
            }
        }
        
        public static string Formulaexpression {
            get {
                return ResourceManager.GetString("Formulaexpression", resourceCulture);
            }
        }
        
        public static string FormulaNameEmpty {
            get {
                return ResourceManager.GetString("FormulaNameEmpty", resourceCulture);
            }
        }
        
        public static string Formulas {
            get {
                return ResourceManager.GetString("Formulas", resourceCulture);
            }
        }
        
        public static string Formulascannotbedeleted {
            get {
                return ResourceManager.GetString("Formulascannotbedeleted", resourceCulture);
            }
        }
        
        public static string FourToTwentyMa {
            get {
                return ResourceManager.GetString("FourToTwentyMa", resourceCulture);
            }
        }
        
        public static string FreezeZoom {
            get {
                return ResourceManager.GetString("FreezeZoom", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FromAge {
            get {
                return ResourceManager.GetString("FromAge", resourceCulture);
            }
        }
        
        public static string FromStation {
            get {
                return ResourceManager.GetString("FromStation", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GeneralOptions {
            get {
                return ResourceManager.GetString("GeneralOptions", resourceCulture);
            }
        }
        
        public static string GetNoOffsetReadMessage {
            get {
                return ResourceManager.GetString("GetNoOffsetReadMessage", resourceCulture);
            }
        }
        
        public static string GetNoOffsetReadTitle {
            get {
                return ResourceManager.GetString("GetNoOffsetReadTitle", resourceCulture);
            }
        }
        
        public static string Go {
            get {
                return ResourceManager.GetString("Go", resourceCulture);
            }
        }
        
        public static string Graph {
            get {
                return ResourceManager.GetString("Graph", resourceCulture);
            }
        }
        
        public static string Graphaxescolors {
            get {
                return ResourceManager.GetString("Graphaxescolors", resourceCulture);
            }
        }
        
        public static string Graphaxesthicknesses {
            get {
                return ResourceManager.GetString("Graphaxesthicknesses", resourceCulture);
            }
        }
        
        public static string Green {
            get {
                return ResourceManager.GetString("Green", resourceCulture);
            }
        }
        
        public static string HandleBoard {
            get {
                return ResourceManager.GetString("HandleBoard", resourceCulture);
            }
        }
        
        public static string Handshake {
            get {
                return ResourceManager.GetString("Handshake", resourceCulture);
            }
        }
        
        public static string Hardware {
            get {
                return ResourceManager.GetString("Hardware", resourceCulture);
            }
        }
        
        public static string HardwareCheck {
            get {
                return ResourceManager.GetString("HardwareCheck", resourceCulture);
            }
        }
        
        public static string HardwareCheckLastCheck {
            get {
                return ResourceManager.GetString("HardwareCheckLastCheck", resourceCulture);
            }
        }
        
        public static string HardwareCheckStart {
            get {
                return ResourceManager.GetString("HardwareCheckStart", resourceCulture);
            }
        }
        
        public static string HardwareComponent {
            get {
                return ResourceManager.GetString("HardwareComponent", resourceCulture);
            }
        }
        
        public static string HardwareComponentInstalledOrNot {
            get {
                return ResourceManager.GetString("HardwareComponentInstalledOrNot", resourceCulture);
            }
        }
        
        public static string HardwareComponentOperationalStatus {
            get {
                return ResourceManager.GetString("HardwareComponentOperationalStatus", resourceCulture);
            }
        }
        
        public static string HardwareComponentStatus {
            get {
                return ResourceManager.GetString("HardwareComponentStatus", resourceCulture);
            }
        }
        
        public static string HardwareComponentUsedOrNot {
            get {
                return ResourceManager.GetString("HardwareComponentUsedOrNot", resourceCulture);
            }
        }
        
        public static string HardwareID {
            get {
                return ResourceManager.GetString("HardwareID", resourceCulture);
            }
        }
        
        public static string hardwaretestaction {
            get {
                return ResourceManager.GetString("hardwaretestaction", resourceCulture);
            }
        }
        
        public static string HardwareVersion {
            get {
                return ResourceManager.GetString("HardwareVersion", resourceCulture);
            }
        }
        
        public static string HB_Battery {
            get {
                return ResourceManager.GetString("HB_Battery", resourceCulture);
            }
        }
        
        public static string Header {
            get {
                return ResourceManager.GetString("Header", resourceCulture);
            }
        }
        
        public static string Heat_number_checkmate_identifier {
            get {
                return ResourceManager.GetString("Heat_number_checkmate_identifier", resourceCulture);
            }
        }
        
        public static string Heat_number_mode {
            get {
                return ResourceManager.GetString("Heat_number_mode", resourceCulture);
            }
        }
        
        public static string Heatnumber {
            get {
                return ResourceManager.GetString("Heatnumber", resourceCulture);
            }
        }
        
        public static string HeatNumberBlock {
            get {
                return ResourceManager.GetString("HeatNumberBlock", resourceCulture);
            }
        }
        
        public static string Heatnumbercheckmateidentifier {
            get {
                return ResourceManager.GetString("Heatnumbercheckmateidentifier", resourceCulture);
            }
        }
        
        public static string HeatnumberID {
            get {
                return ResourceManager.GetString("HeatnumberID", resourceCulture);
            }
        }
        
        public static string Hexadecimalview {
            get {
                return ResourceManager.GetString("Hexadecimalview", resourceCulture);
            }
        }
        
        public static string HH {
            get {
                return ResourceManager.GetString("HH", resourceCulture);
            }
        }
        
        public static string HighByteFirst {
            get {
                return ResourceManager.GetString("HighByteFirst", resourceCulture);
            }
        }
        
        public static string HighPriority {
            get {
                return ResourceManager.GetString("HighPriority", resourceCulture);
            }
        }
        
        public static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        public static string HmiIpAddress {
            get {
                return ResourceManager.GetString("HmiIpAddress", resourceCulture);
            }
        }
        
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        public static string Horn {
            get {
                return ResourceManager.GetString("Horn", resourceCulture);
            }
        }
        
        public static string Horn_time {
            get {
                return ResourceManager.GetString("Horn_time", resourceCulture);
            }
        }
        
        public static string Hornactive {
            get {
                return ResourceManager.GetString("Hornactive", resourceCulture);
            }
        }
        
        public static string Hot_Metal_Max_Temp_Threshold {
            get {
                return ResourceManager.GetString("Hot_Metal_Max_Temp_Threshold", resourceCulture);
            }
        }
        
        public static string Hot_Metal_maximum_measurement_time_at_1250C_bath_temp {
            get {
                return ResourceManager.GetString("Hot_Metal_maximum_measurement_time_at_1250C_bath_temp", resourceCulture);
            }
        }
        
        public static string Hot_Metal_maximum_measurement_time_at_1400C_bath_temp {
            get {
                return ResourceManager.GetString("Hot_Metal_maximum_measurement_time_at_1400C_bath_temp", resourceCulture);
            }
        }
        
        public static string Hot_Metal_Min_Temp_Threshold {
            get {
                return ResourceManager.GetString("Hot_Metal_Min_Temp_Threshold", resourceCulture);
            }
        }
        
        public static string HundredPercent {
            get {
                return ResourceManager.GetString("HundredPercent", resourceCulture);
            }
        }
        
        public static string Ignore {
            get {
                return ResourceManager.GetString("Ignore", resourceCulture);
            }
        }
        
        public static string im2Files {
            get {
                return ResourceManager.GetString("im2Files", resourceCulture);
            }
        }
        
        public static string iM2WirelessSteel {
            get {
                return ResourceManager.GetString("iM2WirelessSteel", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string ImportDatabase {
            get {
                return ResourceManager.GetString("ImportDatabase", resourceCulture);
            }
        }
        
        public static string ImportDatabase_Error {
            get {
                return ResourceManager.GetString("ImportDatabase_Error", resourceCulture);
            }
        }
        
        public static string ImportDatabase_InsufficientDiskSpace {
            get {
                return ResourceManager.GetString("ImportDatabase_InsufficientDiskSpace", resourceCulture);
            }
        }
        
        public static string ImportDatabase_InvalidFile {
            get {
                return ResourceManager.GetString("ImportDatabase_InvalidFile", resourceCulture);
            }
        }
    }
}
