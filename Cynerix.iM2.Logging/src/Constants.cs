/*
 * Defines the category names, event id, title text and priority levels shared by the loggers.
 * CategorySource values become category strings through ToString or Enum.GetName, so the member
 * name is what the logging configuration sees. PriorityFilter values are cast to int into
 * LogEntry.Priority, and many members are aliases of the four levels. An entry therefore records
 * only the number, never which alias was used.
 */
#region Using Directives

#endregion Using Directives

namespace Cynerix.iM2.Logging
{
    #region CategorySource

    /// <summary>
    /// CategorySource
    /// </summary>
    public enum CategorySource
    {
        /// <summary>
        /// Source of SyncLogger's initial DefaultCategory, and the default category of the fallback
        /// configuration SyncLogger builds.
        /// </summary>
        General = 0,
        System = 1,
        User = 2,
        /// <summary>
        /// Fixed category of SyncLogger.LogError and of the exception overloads that take no
        /// category.
        /// </summary>
        Error = 3,
        Measurement = 4,
        SampleData = 5,
        /// <summary>
        /// Distinct from WCF = 86; names that differ only in case become different category
        /// strings, as do CLIENT and Client.
        /// </summary>
        Wcf = 6,
        Wpf = 7,
        ProbeDetection = 8,
        Serial = 9,
        Level2 = 10,
        Simulation = 11,
        Thread = 12,
        Motor = 13,
        Registers = 14,
        Performance = 15,

        // Categories named by later versions of this logger; each its own value, so its name is the category.
        Ads = 16, AhSendWorkerThread_Hlc = 17, Algorithm = 18, Apc = 19, Application = 20, Automation = 21,
        Backend = 22, Beckhoff = 23, BusinessRule = 24, CLIENT = 25, Client = 26, Clients = 27, Communication = 28,
        Component = 29, ComponentsPlaces = 30, Controller = 31, CoreFunctions = 32, CoreProcessing = 33,
        CrashReport = 34, Critical = 35, DataAcquisition = 36, DataEngine = 37, DataTransmission = 38, Database = 39,
        DatabaseLayer = 40, DdlApplication = 41, Default = 42, Device = 43, EconoCarbApplication = 44, Executer = 45,
        ExperimentInternally = 46, ExternalClient = 47, ExternalClientCritical = 48, File = 49, Framework = 50,
        GeneralService = 51, Hardware = 52, HardwareManagement = 53, Instrument = 54, Internal = 55,
        L2ReadRegister = 56, Level2Thread = 57, LogInformation = 58, MasterLogger = 59, MeasurementApplication = 60,
        Message = 61, OnDemand = 62, Operation = 63, OperationalControl = 64, Other = 65, Physical = 66, Port1 = 67,
        Process = 68, ResultService = 69, RuntimeInfo = 70, Service = 71, ServiceApplication = 72, SocketClient = 73,
        SoftwareFaults = 74, SourceDebug = 75, State = 76, SystemAdministration = 77, SystemOperation = 78,
        TCPIP = 79, TapTip = 80, Trace = 81, UIApplication = 82, UnHandledError = 83, Unknown = 84,
        VictronLight = 85, WCF = 86, Watchdog = 87, Wireless = 88,
    }
    #endregion CategorySource

     #region Constants

    /// <summary>
    /// Constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Written as EventId on every entry built by SyncLogger and MlgLogger.
        /// </summary>
        public const int EventId = 55555;
        /// <summary>
        /// Used as Title only by MlgLogger's writer; SyncLogger titles entries with its own
        /// eventTitle.
        /// </summary>
        public const string EventTitle = "iM2 logging";
    }

    #endregion Constants

     #region PriorityFilter

    /// <summary>
    /// PriorityFilter
    /// </summary>
    public enum PriorityFilter
    {
        /// <summary>
        /// Lies below Critical; none of the logger methods here default to it.
        /// </summary>
        None = 0,
        /// <summary>
        /// Default for AssemblyLogger's LogCritical and LogError, and the smallest non-zero level.
        /// </summary>
        Critical = 1,
        /// <summary>
        /// Used by SyncLogger's error and exception paths and as MlgLogger's exception default.
        /// </summary>
        High = 26,
        /// <summary>
        /// Used for warnings by SyncLogger and AssemblyLogger.
        /// </summary>
        Medium = 51,
        /// <summary>
        /// Used for information, trace and ExecutionLogger timing entries, and as
        /// MlgLogger.FilterComponentData.
        /// </summary>
        Low = 76,

        // Names used by later versions of this logger (imported as Cynerix.MultilabGlobal.Service.Logging).
        // A name that states a level takes that level's value; topic names log at Low, the priority
        // SyncLogger gives plain information. All and AllEvents combine every level (1 | 26 | 51 | 76).
        Fatal = Critical, HighestPriority = Critical, StandardCritical = Critical,
        /// <summary>
        /// Aliases that share a value are the same enum value at run time, so ToString on
        /// SlacSevereExceptionFailure, for instance, may print another name with value 1.
        /// </summary>
        SlacSevereExceptionFailure = Critical, InstrumentComponentInitializationFailed = Critical,
        VeryHigh = High, Error = High, ErrorLine = High, Exceptions = High, ExceptionFull = High,
        ImportantInformation = High, InfoCrit = High,
        MediumPriority = Medium, Normal = Medium, Warning = Medium,
        LowestPriority = Low, LeastImportant = Low, VeryLow = Low, DefaultMinimum = Low,
        /// <summary>
        /// Passed as a priority, All is written as 127, above Low's 76.
        /// </summary>
        All = 127, AllEvents = All,
        Administration = Low, Algorithm = Low, Analysis = Low,
        ApplcationHardwareSpecificSystemConfigSetupDefineSequence = Low, Application = Low, Automation = Low,
        BathLevelEmf = Low, CampaignCounter = Low, CeloxApplication = Low, Client = Low, Clients = Low,
        CloudCommunication = Low, CloudMessages = Low, Communication = Low, CrashReport = Low, CustomerQuery = Low,
        Data = Low, DataEntities = Low, DataSource = Low, Debug = Low, DebugC = Low, DebugClient = Low,
        DebugInt = Low, DebugMax = Low, Developer = Low, DeveloperDebug = Low, Diagnostics = Low, DriverMgmt = Low,
        Faradays = Low, Filter = Low, FilterNL4 = Low, Full = Low, FullLogging = Low, General = Low, General_2 = Low,
        Hardware = Low, HeavyLoad = Low, InitOrConfig = Low, Instrument = Low, IoCommunication = Low,
        IsaChemGeneral = Low, LargeDb = Low, Level2 = Low, LicenseService = Low, Logfile = Low, Logging = Low,
        MEASUREMENT = Low, MLG_CLIENT_CRYPTO = Low, MLG_CLIENT_MAIN = Low, MLG_CLIENT_VERIFICATION = Low,
        Mix2Diagnostics = Low, Mix3Diagnostics = Low, OK = Low, Operator = Low, OperatorIndication = Low,
        PBDaemon = Low, PF_16 = Low, PF_2 = Low, PF_8 = Low, PlaceWatcher = Low, Port1Lance = Low,
        Pri_1_TechnicalEvents = Low, PrioExternalInfoFilter = Low, Priority2 = Low, PriotityNotVia = Low,
        ProbeDetection = Low, QuikTap = Low, Restore = Low, Security = Low, Service = Low, SetupUpdateDAQ = Low,
        SlacRelated = Low, Status = Low, SubResult13 = Low, TCPIP = Low, Technical = Low, TechnicalService = Low,
        Telegram = Low, TestLogEvent = Low, Threshold5 = Low, TraceColOpt = Low, Trace_311 = Low, TuningSystem = Low,
        Watchdog = Low, Wireless = Low, WirelessTerminal = Low,
    }

    #endregion PriorityFilter
}
