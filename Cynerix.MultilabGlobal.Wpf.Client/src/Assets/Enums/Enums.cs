namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Enums
{
    /// <summary>
    /// The screen named in the page header (App.ViewTitle); the text is the translation of the name.
    /// </summary>
    public enum ViewTitle
    {
        Home,
        ActualMeasurement,
        History,
        SearchResults,
        MeasurementTrending,
        InsulationTrending,
        Troubleshoot,
        SystemTools,
        Settings,
        BasicInstrumentSetup,
        DualStationSetup,
        EquationEditor,
        Calibration,
        CheckMate,
        ParameterList,
        ScreenDisplayConfiguration,
        TelegramComposer,
        CommunicationOutputSerial,
        CommunicationOutputEthernet,
        CommunicationOutputEthernetIp,
        CommunicationOutputProfibus,
        WirelessOptions,
        UserSettings,
        About,
        Login,
        NotAuthorized
    }

    /// <summary>What a trend shows: measurement values or the insulation of the lance.</summary>
    public enum TrendingEntity
    {
        Measurement,
        Insulation
    }

    public enum TrendingMode
    {
        Live,
        History,
        Insulation,
        FullSearch
    }

    public enum TrendingUpdateMode
    {
        Live,
        OnDemand
    }

    /// <summary>How many values a trend asks for (ModelTrending: Samples5 -> 5, otherwise 30).</summary>
    public enum TrendingInterval
    {
        Samples5,
        Samples30
    }

    /// <summary>Names of the files kept in isolated storage.</summary>
    public enum IsolatedStorageLocations
    {
        MultilabUserSettings,
        WhatIfColumns
    }

    /// <summary>The groups of the user settings page.</summary>
    public enum EnumUserSettingGroup
    {
        DisplaySettings,
        RegionalSettings,
        SoftwareSettings
    }

    /// <summary>Date/time formats offered for a telegram's time stamp; the name is the format string.</summary>
    public enum EnumDateTimeFormats
    {
        yyyyMMddHHmmss,
        ddMMyyyyHHmmss,
        MMddyyyyHHmmss,
        yyMMddHHmmss,
        ddMMyyHHmmss,
        yyyyMMdd,
        ddMMyyyy,
        HHmmss,
        HHmm
    }

    /// <summary>A what-if table column as kept in isolated storage (position and header).</summary>
    public class IsolatedStorageColumn
    {
        public int DisplayIndex { get; set; }

        public string Header { get; set; }
    }

    /// <summary>The report templates (Reports folder beside the program); HistoryReport is the history report's other name.</summary>
    public enum MLGReport
    {
        History,
        HistoryReport = History
    }
}
