/*
 * Serializable list of tasks with explicit ids running 0 to 69 without gaps. They cover tools,
 * history and search, applications, setup, communication output, troubleshooting, calibration and
 * updates.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    /// <summary>
    /// Every id is written out, so reordering members changes no value; a new task must take a
    /// number not yet used, such as 70.
    /// </summary>
    [Serializable]
    public enum Tasks
    {
        Home = 0,
        Troubleshooter = 1,
        About = 2,
        SystemTools = 3,
        ChangePin = 4,
        RemoteInstrumentConnection = 5,
        AddInstrument = 6,
        Reboot = 7,
        TouchScreenCalibration = 8,
        AdcCalibration = 9,
        WindowsShell = 10,
        SoftwareUpdate = 11,
        /// <summary>
        /// History, detail, search and export tasks take 12 to 17.
        /// </summary>
        History = 12,
        MeasurementDetail = 13,
        PreviewDetail = 14,
        Search = 15,
        SearchResults = 16,
        ExportImport = 17,
        MeasurementTrending = 18,
        InsulationTrending = 19,
        ManualHeatnumberInput = 20, 
        FormEntry = 21, 
        WarningErrorMessage = 22,
        SettingsVersionsList = 23,
        /// <summary>
        /// Application tasks 24 to 29 cover the temperature, oxygen, carbon and slag variants.
        /// </summary>
        SelectApplications = 24,
        TempOxygen = 25,
        TempCarbon = 26,
        Carbon = 27,
        SlagThickness = 28,
        SlagOxygen = 29,
        ApplicationDisplaySettings = 30,
        ValueSelection = 31,
        ValueProperties = 32,
        BatteryWarning = 33,
        SettingChangeDetail = 34,
        VersionDetailOverview = 35,
        BasicInstrumentSetup = 36,
        SingleStationSetup = 37,
        DualStationSetup = 38,
        LanSettings = 39,
        AddCommunicationDevice = 40,
        /// <summary>
        /// Communication output tasks 41 to 44 are serial, EthernetIp, Profibus and Ethernet.
        /// </summary>
        CommunicationOutputSerial = 41,
        CommunicationOutputEthernetIp = 42,
        CommunicationOutputProfibus = 43,
        CommunicationOutputEthernet = 44,
        Advanced = 45,
        FormulaEditor = 46,
        ParametersListView = 47,
        WirelessOptions = 48,
        Checkmate = 49,
        ScreenDisplayConfiguration = 50,
        HistoryTableColumnsDefinition = 51,
        TelegramComposer = 52,
        Calibration = 53,
        DatabaseAdminTool = 54,
        MeasurementChartEnhancements = 55,
        /// <summary>
        /// Troubleshooter sub-tasks sit at 56 to 58, apart from Troubleshooter at 1 and
        /// TroubleshootManualAccess at 63.
        /// </summary>
        TroubleshooterTools = 56,
        TroubleshooterIO = 57,
        TroubleshooterSerial = 58,
        DeleteSettingsWithMeasurements = 59,
        ClientConnections = 60,
        FirmwareUpdate = 61,
        WhatIfAnalysis = 62,
        TroubleshootManualAccess = 63,
        AdjustOffset = 64,
        ViewCurrentBathLevel = 65,
        UltrasonicSampleCounters = 66,
        UpdateLicense = 67,
        ImportDatabase = 68,
        ManualTriggerCloudMessage = 69
    }
}
