-- The tables of MLGDB, rebuilt from the columns the service's SQL reads and writes, and the
-- ExportMeasurements procedure of the CSV export. Column types follow the properties the rows
-- fill (bit -> bool, int -> int and int-based enums, tinyint -> byte enums, bigint -> long,
-- float -> double, decimal -> decimal).
USE [MLGDB]
GO

CREATE TABLE DatabaseVersion (DatabaseVersionId int IDENTITY(1,1) PRIMARY KEY, Version nvarchar(43) NOT NULL, UpdateDt datetime NOT NULL DEFAULT (GETDATE()))

-- Lookup data
CREATE TABLE Language (LanguageId int NOT NULL PRIMARY KEY, LanguageCode nvarchar(10) NOT NULL, Description nvarchar(50) NOT NULL)
CREATE TABLE KeyboardLayout (KeyboardLayoutId int NOT NULL PRIMARY KEY, DisplayValue nvarchar(50) NOT NULL, Layout nvarchar(20) NOT NULL)
CREATE TABLE Unit (UnitId int NOT NULL PRIMARY KEY, Abbreviation nvarchar(20) NOT NULL)
CREATE TABLE UnitDesc (UnitId int NOT NULL, LanguageId int NOT NULL, Description nvarchar(100) NOT NULL, PRIMARY KEY (UnitId, LanguageId))
CREATE TABLE TemperatureMode (TemperatureModeId int NOT NULL PRIMARY KEY, UnitId int NOT NULL, Description nvarchar(50) NOT NULL)
CREATE TABLE TemperatureScale (TemperatureScaleId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE ThermoCoupleType (ThermoCoupleTypeId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE Burnout (BurnoutId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE AdcGainBurnout (AdcTypeId int NOT NULL PRIMARY KEY, Gain int NOT NULL, GainSetting int NOT NULL, PositiveBurnout int NOT NULL, NegativeBurnout int NOT NULL, MaxValidVoltage float NOT NULL, MinValidVoltage float NOT NULL,
    PositiveDacSet bigint NOT NULL, NegativeDacSet bigint NOT NULL, PositiveVoltage float NOT NULL, NegativeVoltage float NOT NULL, PositiveVoltageTier123 float NOT NULL, NegativeVoltageTier123 float NOT NULL)
CREATE TABLE AdcTemperatureScale (AdcTemperatureScaleId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL, TemperatureScaleId int NOT NULL, ThermoCoupleTypeId int NOT NULL)
CREATE TABLE DateFormat (DateFormatId int NOT NULL PRIMARY KEY, FormatString nvarchar(50) NOT NULL)
CREATE TABLE SerialMode (SerialModeId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE SerialBaudRate (SerialBaudRateId int NOT NULL PRIMARY KEY, BaudRate int NOT NULL)
CREATE TABLE Parity (ParityId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE StopBit (StopBitId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE Handshake (HandshakeId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE ErrorCode (ErrorId int NOT NULL PRIMARY KEY, ErrorLevelId int NOT NULL)
CREATE TABLE ErrorDescription (ErrorId int NOT NULL, LanguageId int NOT NULL, Description nvarchar(500) NOT NULL, PRIMARY KEY (ErrorId, LanguageId))
CREATE TABLE ErrorLog (ErrorLogId int IDENTITY(1,1) PRIMARY KEY, ErrorId int NOT NULL, CreateDt datetime NOT NULL, ErrorContext nvarchar(max) NULL)
CREATE TABLE EvaluationType (EvaluationTypeId int NOT NULL PRIMARY KEY, Name nvarchar(100) NOT NULL, Description nvarchar(200) NOT NULL, FamilyId int NOT NULL)
CREATE TABLE ApplicationType (ApplicationTypeId int NOT NULL PRIMARY KEY, Description nvarchar(100) NOT NULL)
CREATE TABLE ProbeType (ProbeTypeId int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL)
CREATE TABLE ProbeTypeDesc (ProbeTypeId int NOT NULL, LanguageId int NOT NULL, Description nvarchar(100) NOT NULL, PRIMARY KEY (ProbeTypeId, LanguageId))
CREATE TABLE ApplicationProbeType (ApplicationTypeId int NOT NULL, ProbeTypeId int NOT NULL, PRIMARY KEY (ApplicationTypeId, ProbeTypeId))
CREATE TABLE ApplicationFormulaType (ApplicationFormulaTypeId int NOT NULL PRIMARY KEY, ApplicationTypeId int NOT NULL, Name nvarchar(100) NOT NULL)
CREATE TABLE SecurityLevel (LevelCode int NOT NULL PRIMARY KEY, Name nvarchar(50) NOT NULL, PinHash nvarchar(200) NULL, PinResetHash nvarchar(200) NULL, PinDefaultHash nvarchar(200) NULL)
CREATE TABLE SecurityLevelTask (LevelCode int NOT NULL, TaskId int NOT NULL, PRIMARY KEY (LevelCode, TaskId))
CREATE TABLE PlaceInputPreset (PlaceInputPresetId int NOT NULL PRIMARY KEY, Description nvarchar(100) NOT NULL, PortNumber int NOT NULL, WiredWireless int NOT NULL, InputSourceString nvarchar(100) NULL)
CREATE TABLE ChannelInputPreset (ChannelInputPresetId int NOT NULL PRIMARY KEY, PlaceInputPresetId int NOT NULL, ChannelNumber int NULL, BeckhoffVariableName nvarchar(200) NULL, BeckhoffIndexOffset int NULL, SampleSpeed int NOT NULL)
CREATE TABLE LanceCheck (LanceCheckId int IDENTITY(1,1) PRIMARY KEY, FromLabel nvarchar(50) NOT NULL, FromChannelNumber int NOT NULL, ToLabel nvarchar(50) NOT NULL, ToChannelNumber int NOT NULL, Switches int NOT NULL)

-- Instrument and system
CREATE TABLE Instrument (InstrumentId int IDENTITY(1,1) PRIMARY KEY, Version nvarchar(50) NULL, Name nvarchar(100) NULL, MaxNumberOfMeasurements int NOT NULL, MaxDatabaseLogFileSize int NOT NULL,
    CurrentHeatNumberPlace1 nvarchar(50) NULL, CurrentHeatNumberPlace2 nvarchar(50) NULL, UseWirelessLock bit NOT NULL DEFAULT (0), CurrentModuleIdentifierPlace1 bigint NULL, CurrentModuleIdentifierPlace2 bigint NULL,
    Customer nvarchar(100) NULL, City nvarchar(100) NULL, Location nvarchar(100) NULL)
CREATE TABLE DatabaseMaintenance (NrOfMeasurements int NOT NULL)
CREATE TABLE AutomaticXmlExportSettings (Id int NOT NULL PRIMARY KEY, Enabled bit NOT NULL, Directory nvarchar(260) NULL, Filename nvarchar(260) NULL)
CREATE TABLE CloudCommunicationSettings (Id int NOT NULL PRIMARY KEY, IsEnabled bit NOT NULL, GatewayAddress nvarchar(100) NULL, GatewayPort int NOT NULL, DeviceName nvarchar(100) NULL, Protocol int NOT NULL)
CREATE TABLE SystemComponent (SystemComponentId int NOT NULL PRIMARY KEY, TypeId int NOT NULL, FriendlyName nvarchar(100) NULL, IsPresent bit NOT NULL)
CREATE TABLE HardwareComponent (HardwareComponentId int NOT NULL PRIMARY KEY, FriendlyName nvarchar(100) NOT NULL, Type int NOT NULL, IsEnabled bit NOT NULL)
CREATE TABLE HardwareComponentConfig (HardwareComponentConfigId int NOT NULL PRIMARY KEY, HardwareComponentId int NOT NULL, Port int NOT NULL, IndexGroup bigint NOT NULL, IndexOffset bigint NOT NULL, Length int NOT NULL, Propertyname nvarchar(100) NULL, TwincatAddress int NOT NULL)
CREATE TABLE HardwareTestResultSet (SetId int IDENTITY(1,1) PRIMARY KEY, Timestamp datetime NOT NULL)
CREATE TABLE HardwareTestResult (HardwareTestResultId int IDENTITY(1,1) PRIMARY KEY, SetId int NOT NULL REFERENCES HardwareTestResultSet (SetId) ON DELETE CASCADE, HardwareComponentType int NOT NULL, InstallState int NOT NULL,
    OperationalState int NOT NULL, HardwareVersion nvarchar(50) NULL, SoftwareVersion nvarchar(50) NULL, IsInUse bit NOT NULL)
CREATE TABLE Heat (HeatId int IDENTITY(1,1) PRIMARY KEY, HeatNumber nvarchar(50) NOT NULL, PlaceSequenceId int NOT NULL, StartDateTime datetime NOT NULL, StartDateTimeUtc datetime NOT NULL, EnvisionMeasurementGroupId uniqueidentifier NOT NULL)

-- Parameters and settings versions
CREATE TABLE InstrumentParamNameSet (ParamNameId int NOT NULL PRIMARY KEY, ApplicationTypeId int NOT NULL, ParamValueType nvarchar(20) NOT NULL, MinimumValue float NOT NULL, MaximumValue float NOT NULL, IsObsolete bit NOT NULL DEFAULT (0))
CREATE TABLE InstrumentParamNameDescription (ParamNameId int NOT NULL, LanguageId int NOT NULL, Description nvarchar(200) NOT NULL, PRIMARY KEY (ParamNameId, LanguageId))
CREATE TABLE InstrumentParamDefault (ParamNameId int NOT NULL, TemperatureModeId int NOT NULL, ParamValueDefaultBit bit NULL, ParamValueDefaultInt int NULL, ParamValueDefaultDecimal decimal(18,6) NULL,
    ParamValueDefaultAlphanumeric nvarchar(500) NULL, PRIMARY KEY (ParamNameId, TemperatureModeId))
CREATE TABLE InstrumentParamSetInUse (ParamSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE InstrumentParamUsedValue (ParamSetId int NOT NULL, ParamNameId int NOT NULL, ParamValueDefaultBit bit NULL, ParamValueDefaultInt int NULL, ParamValueDefaultDecimal decimal(18,6) NULL,
    ParamValueDefaultAlphanumeric nvarchar(500) NULL, PRIMARY KEY (ParamSetId, ParamNameId))
CREATE TABLE InstrumentParamNamedSet (NamedSetId int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(100) NOT NULL)
CREATE TABLE InstrumentParamNamedSetVerion (VersionSetId int IDENTITY(1,1) PRIMARY KEY, NamedSetId int NOT NULL, VersionNumber int NOT NULL, CreateDt datetime NOT NULL DEFAULT (GETDATE()), Info nvarchar(200) NOT NULL DEFAULT (''),
    Place1UsedSet int NOT NULL, Place2UsedSet int NOT NULL, CommunicationSetId int NOT NULL, BasicSetupId int NOT NULL, PlaceConfigSetId int NOT NULL, PowerManagementId int NOT NULL,
    CurrentFormulaSetId int NOT NULL, CurrentTelegramSetId int NOT NULL, CurrentRegisterSetId int NOT NULL, Place1AppEvalLinkSetId int NOT NULL, Place2AppEvalLinkSetId int NOT NULL,
    Place1AppEvalLinkScoreboardSetId int NOT NULL, Place2AppEvalLinkScoreboardSetId int NOT NULL, Place1ScoreboardMetadataSetId int NOT NULL, Place2ScoreboardMetadataSetId int NOT NULL,
    MarkedForRemoval bit NOT NULL DEFAULT (0))
CREATE TABLE Config (ConfigId int IDENTITY(1,1) PRIMARY KEY, IsCurrentlyActive bit NOT NULL, CurrentParamVersionId int NULL, CurrentPlaceConfigurationId int NULL, TemperatureModeId int NOT NULL)
CREATE TABLE SettingPreset (SettingPresetId int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(100) NOT NULL, VersionSetId int NOT NULL)
CREATE TABLE BasicSetup (BasicSetupId int IDENTITY(1,1) PRIMARY KEY, StationMode int NOT NULL, TemperatureModeId int NOT NULL, BlueLampEnabled bit NOT NULL)
CREATE TABLE ParameterPresetSet (ParameterPresetSetId int NOT NULL PRIMARY KEY, Name nvarchar(100) NOT NULL, ApplicationTypeId int NOT NULL)
CREATE TABLE ParameterPresetValue (ParameterPresetSetId int NOT NULL, TemperatureModeId int NOT NULL, ParamNameId int NOT NULL, ParamValueDefaultBit bit NULL, ParamValueDefaultInt int NULL,
    ParamValueDefaultDecimal decimal(18,6) NULL, ParamValueDefaultAlphanumeric nvarchar(500) NULL, PRIMARY KEY (ParameterPresetSetId, TemperatureModeId, ParamNameId))
CREATE TABLE ParameterPresetEvaluationLink (ParameterPresetSetId int NOT NULL, ApplicationEvaluationLinkSetId int NOT NULL, PRIMARY KEY (ParameterPresetSetId, ApplicationEvaluationLinkSetId))

-- Formulas, evaluation links and scoreboard
CREATE TABLE Formula (FormulaId int IDENTITY(1,1) PRIMARY KEY, Name nvarchar(100) NOT NULL, DisplayName nvarchar(100) NOT NULL, FormulaString nvarchar(max) NOT NULL, EvaluationTypeId int NOT NULL, UnitId int NOT NULL, NumberOfDecimals int NOT NULL)
CREATE TABLE FormulaDefaultString (EvaluationTypeId int NOT NULL, TemperatureModeId int NOT NULL, FormulaString nvarchar(max) NOT NULL, PRIMARY KEY (EvaluationTypeId, TemperatureModeId))
CREATE TABLE ApplicationFormulaSet (SetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE ApplicationFormula (FormulaSetId int NOT NULL, FormulaId int NOT NULL, ApplicationFormulaTypeId int NOT NULL, PRIMARY KEY (FormulaSetId, FormulaId))
CREATE TABLE ApplicationEvaluationLinkSet (ApplicationEvaluationLinkSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE ApplicationEvaluationLink (ApplicationEvaluationLinkId int IDENTITY(1,1) PRIMARY KEY, ApplicationEvaluationLinkSetId int NOT NULL, ApplicationTypeId int NOT NULL, EvaluationTypeId int NOT NULL,
    DisplaySequenceId int NOT NULL, NumberOfDecimals int NOT NULL)
CREATE TABLE ApplicationEvaluationLinkScoreboardSet (ApplicationEvaluationLinkScoreboardSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE ApplicationEvaluationLinkScoreboard (ApplicationEvaluationLinkScoreboardId int IDENTITY(1,1) PRIMARY KEY, ApplicationEvaluationLinkScoreboardSetId int NOT NULL, ApplicationTypeId int NOT NULL,
    AreaId int NOT NULL, Color tinyint NOT NULL, DisplaySequenceId int NOT NULL, EvaluationTypeId int NOT NULL, NumberOfDecimals int NOT NULL, AlternativeResultName nvarchar(100) NULL)
CREATE TABLE ScoreboardMetadataSet (ScoreboardMetadataSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE ScoreboardMetadata (ScoreboardMetadataId int IDENTITY(1,1) PRIMARY KEY, ScoreboardMetadataSetId int NOT NULL, AreaId int NOT NULL, MetadataItem int NOT NULL)

-- Telegrams, registers and communication
CREATE TABLE TelegramSet (TelegramSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE Telegram (TelegramId int IDENTITY(1,1) PRIMARY KEY, TelegramSetId int NOT NULL, Name nvarchar(100) NOT NULL, TelegramString nvarchar(max) NOT NULL)
CREATE TABLE RegisterSet (RegisterSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE Register (RegisterId int IDENTITY(1,1) PRIMARY KEY, RegisterSetId int NOT NULL, Name nvarchar(100) NOT NULL, RegisterString nvarchar(max) NOT NULL)
CREATE TABLE CommunicationSet (CommunicationSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE Communication (CommunicationId int IDENTITY(1,1) PRIMARY KEY, CommunicationSetId int NOT NULL, Name nvarchar(100) NOT NULL, CommunicationTypeId int NOT NULL, IsActive bit NOT NULL,
    InputType int NOT NULL, OutputTelegramType int NOT NULL, UseForLanceInput bit NOT NULL, LanceInputStation int NOT NULL, InputRegisterByteOrder int NOT NULL)
CREATE TABLE CommunicationRegister (CommunicationId int NOT NULL, RegisterId int NOT NULL, PRIMARY KEY (CommunicationId, RegisterId))
CREATE TABLE CommunicationApplicationTelegram (CommunicationId int NOT NULL, TelegramId int NULL, CommunicationPlaceTypeId int NOT NULL, ApplicationTelegramTypeId int NOT NULL)
CREATE TABLE EthernetSetting (CommunicationId int NOT NULL PRIMARY KEY, IPAddress bigint NOT NULL, Port int NOT NULL, ClientServer int NOT NULL, SocketCloseTimeout int NOT NULL,
    OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL)
CREATE TABLE EthernetIpSetting (CommunicationId int NOT NULL PRIMARY KEY, OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL)
CREATE TABLE ProfibusSetting (CommunicationId int NOT NULL PRIMARY KEY, OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL, StationId int NOT NULL)
CREATE TABLE ProfinetSetting (CommunicationId int NOT NULL PRIMARY KEY, OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL)
CREATE TABLE ModbusTCPSetting (CommunicationId int NOT NULL PRIMARY KEY, OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL)
CREATE TABLE ModbusRtuSetting (CommunicationId int NOT NULL PRIMARY KEY, PortName nvarchar(20) NOT NULL, BaudRate int NOT NULL, Parity int NOT NULL, DataBits int NOT NULL, HandShake int NOT NULL, StopBits int NOT NULL,
    OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL, AfterCalculation bit NOT NULL, SlaveId int NOT NULL)
CREATE TABLE SerialSetting (CommunicationId int NOT NULL PRIMARY KEY, PortName nvarchar(20) NOT NULL, BaudRate int NOT NULL, Parity int NOT NULL, DataBits int NOT NULL, HandShake int NOT NULL, StopBits int NOT NULL,
    Mode int NOT NULL, RxActive bit NOT NULL, RtsActive bit NOT NULL, TxActive bit NOT NULL, CtsActive bit NOT NULL, OnStatusChange bit NOT NULL, OnSample bit NOT NULL, AfterEvaluation bit NOT NULL,
    AfterCalculation bit NOT NULL, Protocol int NOT NULL, HighPriority bit NOT NULL, SendDBNr int NOT NULL, RemoteDBNr int NOT NULL)
CREATE TABLE MilliAmpInputConfiguration (CommunicationId int NOT NULL PRIMARY KEY, MinInputValuePlace1 float NOT NULL, MaxInputValuePlace1 float NOT NULL, MinMaInputSignalPlace1 float NOT NULL,
    MaxMaInputSignalPlace1 float NOT NULL, MinInputValuePlace2 float NOT NULL, MaxInputValuePlace2 float NOT NULL, MinMaInputSignalPlace2 float NOT NULL, MaxMaInputSignalPlace2 float NOT NULL)
CREATE TABLE MilliAmpOutputConfiguration (CommunicationId int NOT NULL PRIMARY KEY, ErrorMode int NOT NULL, MinThreshold float NOT NULL, MaxThreshold float NOT NULL)
CREATE TABLE MilliAmpOutputMapping (CommunicationId int NOT NULL, PlaceId int NOT NULL, DisplayName nvarchar(100) NULL, MinThreshold float NULL, MaxThreshold float NULL)
CREATE TABLE BcdOutputConfiguration (CommunicationId int NOT NULL PRIMARY KEY, ValidPulseTime float NOT NULL, UseInverseLogic bit NOT NULL)
CREATE TABLE BcdOutputMapping (CommunicationId int NOT NULL, PlaceId int NOT NULL, DisplayName nvarchar(100) NULL)
CREATE TABLE DigitalInSetting (CommunicationId int NOT NULL PRIMARY KEY, UseInverseLogic bit NOT NULL, InvertResult bit NOT NULL)
CREATE TABLE LanceInputSettings (CommunicationId int NOT NULL PRIMARY KEY, UsePulseCount bit NOT NULL, MultiplierPlace1 float NOT NULL, MultiplierPlace2 float NOT NULL,
    MinPulseInputPlace1 int NOT NULL, MaxPulseInputPlace1 int NOT NULL, MinPulseValuePlace1 int NOT NULL, MaxPulseValuePlace1 int NOT NULL,
    MinPulseInputPlace2 int NOT NULL, MaxPulseInputPlace2 int NOT NULL, MinPulseValuePlace2 int NOT NULL, MaxPulseValuePlace2 int NOT NULL)

-- Places and their inputs
CREATE TABLE PlaceConfigSet (PlaceConfigSetId int IDENTITY(1,1) PRIMARY KEY, CreateDt datetime NOT NULL DEFAULT (GETDATE()))
CREATE TABLE DataSource (DataSource_Id int IDENTITY(1,1) PRIMARY KEY, PlaceConfigSet_Id int NOT NULL, PlaceInputPreset_Id int NOT NULL, PanId int NOT NULL, IsEnabled bit NOT NULL,
    AvailableOnSystem bit NOT NULL, OutputStationsPlaceCharC int NOT NULL DEFAULT (0), OutputStationsPlaceCharD int NOT NULL DEFAULT (0))
CREATE TABLE PlaceConfig (PlaceConfigId int IDENTITY(1,1) PRIMARY KEY, DataSource_ID int NOT NULL, PlaceConfigSetId int NULL, PlaceSequenceId int NOT NULL, PlaceConfigDescription nvarchar(100) NULL,
    PlaceName nvarchar(100) NULL, PlaceCharacterId int NOT NULL, IsEnabled bit NOT NULL, UseForAutoLance bit NOT NULL, IsQuikTapMode bit NOT NULL, PortNumber int NULL, WiredWireless int NULL)
CREATE TABLE ChannelConfig (ChannelConfigId int IDENTITY(1,1) PRIMARY KEY, PlaceConfigSetId int NOT NULL, PlaceConfigId int NOT NULL, ChannelNumber int NOT NULL, BeckhoffVariableName nvarchar(200) NULL,
    BeckhoffIndexGroup bigint NOT NULL, BeckhoffIndexOffset bigint NOT NULL, SampleSpeed int NOT NULL)
CREATE TABLE PlcDataConfig (PlcDataConfigID int IDENTITY(1,1) PRIMARY KEY, PlaceConfigId int NOT NULL, ChannelNumber int NOT NULL, BeckhoffVariableName nvarchar(200) NULL, SampleSpeed int NOT NULL)
CREATE TABLE DriverDataConfig (DriverDataConfigId int IDENTITY(1,1) PRIMARY KEY, PlaceConfigId int NOT NULL, SampleSpeed int NOT NULL, BeckhoffIndexGroup bigint NOT NULL, BeckhoffIndexOffset bigint NOT NULL)
CREATE TABLE WirelessModulePowerManagement (PowerManagementId int IDENTITY(1,1) PRIMARY KEY, DisplayBrightness int NOT NULL, ModuleSleepTimeout int NOT NULL, MotionDetectionSamples int NOT NULL,
    MotionDetectionTime int NOT NULL, ThresholdWidth int NOT NULL, ActivityThresholdMotionDetection int NOT NULL, ActivityThresholdStandby int NOT NULL, ActivityThresholdNormal int NOT NULL,
    EnableFakeSleep bit NOT NULL, DisplaySaverTime int NOT NULL, KeepAliveTime int NOT NULL, MinAllowedBatteryLevel int NOT NULL, EnsonicBatteryWarningThreshold int NOT NULL,
    EnsonicInhibitMeasurementsBatteryThreshold int NOT NULL, EnsonicBatteryFullThreshold int NOT NULL, UltrasonicGainPlace1 tinyint NOT NULL, UltrasonicGainPlace2 tinyint NOT NULL,
    ShortPolePlace1 bit NOT NULL, ShortPolePlace2 bit NOT NULL, UltrasonicRssiLowerLimit int NOT NULL, UltrasonicRssiUpperLimit int NOT NULL)

-- Measurements; deleting a measurement deletes what it holds
CREATE TABLE Measurement (MeasurementId int IDENTITY(1,1) PRIMARY KEY, ProbeTypeId int NOT NULL, UsedParamSetId int NOT NULL, UsedPlaceConfigSetId int NOT NULL, TimeStamp datetime NOT NULL,
    HeatNumber nvarchar(50) NULL, ErrorCodeID int NOT NULL, CjcTimeStamp decimal(18,3) NULL, CjcTemp decimal(18,3) NULL, ModuleTimeStamp decimal(18,3) NULL, ModuleTemp decimal(18,3) NULL,
    TemperatureModeId int NOT NULL, PlaceSequenceId int NOT NULL, ApplicationDisplayName nvarchar(100) NULL, IsCheckmateMeasurement bit NOT NULL DEFAULT (0), DataSourceType int NOT NULL DEFAULT (0),
    DataSourceModuleIdentifier nvarchar(50) NULL, MarkedForRemoval bit NOT NULL DEFAULT (0))
CREATE INDEX IX_Measurement_TimeStamp ON Measurement (TimeStamp)
CREATE TABLE Channel (ChannelId int IDENTITY(1,1) PRIMARY KEY, MeasurementId int NOT NULL REFERENCES Measurement (MeasurementId) ON DELETE CASCADE, ChannelNumber int NOT NULL, ChannelTypeId int NOT NULL, ErrorId int NOT NULL)
CREATE INDEX IX_Channel_MeasurementId ON Channel (MeasurementId)
CREATE TABLE Sample (SampleId int IDENTITY(1,1) PRIMARY KEY, ChannelId int NOT NULL REFERENCES Channel (ChannelId) ON DELETE CASCADE, SampleIndex decimal(18,3) NOT NULL, TimeStamp bigint NOT NULL,
    Value float NOT NULL, OriginalValue float NOT NULL, IsValid bit NOT NULL)
CREATE INDEX IX_Sample_ChannelId ON Sample (ChannelId)
CREATE TABLE SampleValue (SampleValueId int IDENTITY(1,1) PRIMARY KEY, SampleId int NOT NULL REFERENCES Sample (SampleId) ON DELETE CASCADE, ValueName nvarchar(50) NOT NULL, Value float NOT NULL)
CREATE INDEX IX_SampleValue_SampleId ON SampleValue (SampleId)
CREATE TABLE EvaluatedResult (EvaluatedResultId int IDENTITY(1,1) PRIMARY KEY, ChannelId int NOT NULL REFERENCES Channel (ChannelId) ON DELETE CASCADE, Name nvarchar(100) NULL, DisplayName nvarchar(100) NULL,
    UnitId int NOT NULL, Value float NOT NULL, BeginIndex float NOT NULL, EndIndex float NOT NULL, TimeStamp bigint NOT NULL, WindowHeight float NOT NULL, WindowLength float NOT NULL,
    QualityId int NOT NULL, EvaluationTypeId int NOT NULL, StateId int NOT NULL, NumberOfDecimals int NOT NULL, DrawOnGraph bit NOT NULL)
CREATE INDEX IX_EvaluatedResult_ChannelId ON EvaluatedResult (ChannelId)
CREATE TABLE CalculatedResult (CalculatedResultId int IDENTITY(1,1) PRIMARY KEY, MeasurementId int NOT NULL REFERENCES Measurement (MeasurementId) ON DELETE CASCADE, Name nvarchar(100) NULL,
    DisplayName nvarchar(100) NULL, UnitId int NOT NULL, StateId int NOT NULL, Value float NOT NULL, NumberOfDecimals int NOT NULL, UsedFormulaId int NOT NULL, EvaluationTypeId int NOT NULL)
CREATE TABLE MeasurementInsulationCheck (MeasurementInsulationCheckId int IDENTITY(1,1) PRIMARY KEY, MeasurementId int NOT NULL REFERENCES Measurement (MeasurementId) ON DELETE CASCADE,
    DateTime datetime NOT NULL, InsulationValue float NOT NULL, ResistanceChannel0 float NOT NULL, ResistanceChannel1 float NOT NULL)
CREATE TABLE MeasurementProbeDetectionSample (MeasurementProbeDetectionSampleId int IDENTITY(1,1) PRIMARY KEY, MeasurementId int NOT NULL REFERENCES Measurement (MeasurementId) ON DELETE CASCADE,
    TimeStamp bigint NOT NULL, ChannelNumber int NOT NULL, IsValid bit NOT NULL, Voltage float NOT NULL, Temperature float NOT NULL, Resistance float NOT NULL, BeforeAfterProbeDetection nchar(1) NOT NULL)
GO

-- The CSV export of the measurement list. The list parameters arrive as text: ids separated by
-- commas, application names quoted ('A', 'B'), places as numbers ("-1" for all), "2" for both
-- measurement types; the flags are "1" or "0". One row per result of each measurement, or with
-- samples one row per sample.
CREATE PROCEDURE ExportMeasurements
    @HeatNumber nvarchar(100), @ApplicationDisplayNames nvarchar(max), @Places nvarchar(100), @IsCheckmateMeasurement nvarchar(10),
    @EvaluationIds nvarchar(max), @MeasurementIds nvarchar(max), @dateFrom nvarchar(30), @dateTo nvarchar(30),
    @IncludeSamples nvarchar(1), @IncludeErrorMeasurements nvarchar(1), @IncludeErrorMessages nvarchar(1), @IncludeInsulationValues nvarchar(1)
AS
BEGIN
    SET NOCOUNT ON
    IF @IncludeSamples = '1'
        SELECT m.MeasurementId, m.HeatNumber, m.TimeStamp Ts, m.PlaceSequenceId Place, m.ApplicationDisplayName Application,
               c.ChannelNumber, s.SampleIndex, s.Value, s.IsValid
        FROM Measurement m
        JOIN Channel c ON c.MeasurementId = m.MeasurementId
        JOIN Sample s ON s.ChannelId = c.ChannelId
        WHERE m.MarkedForRemoval = 0
          AND (@MeasurementIds = '' OR ',' + REPLACE(@MeasurementIds, ' ', '') + ',' LIKE '%,' + CAST(m.MeasurementId AS nvarchar(20)) + ',%')
          AND (@MeasurementIds <> '' OR (m.HeatNumber LIKE @HeatNumber AND m.TimeStamp >= @dateFrom AND m.TimeStamp <= @dateTo))
          AND (@Places IN ('', '-1') OR ',' + REPLACE(@Places, ' ', '') + ',' LIKE '%,' + CAST(m.PlaceSequenceId AS nvarchar(20)) + ',%')
          AND (@ApplicationDisplayNames = '' OR @ApplicationDisplayNames LIKE '%''' + m.ApplicationDisplayName + '''%')
          AND (@IsCheckmateMeasurement IN ('', '2') OR m.IsCheckmateMeasurement = CAST(@IsCheckmateMeasurement AS int))
          AND (@IncludeErrorMeasurements = '0' OR m.ErrorCodeID <> 1)
        ORDER BY m.MeasurementId, c.ChannelNumber, s.SampleIndex
    ELSE
        SELECT m.MeasurementId, m.HeatNumber, m.TimeStamp Ts, m.PlaceSequenceId Place, m.ApplicationDisplayName Application,
               m.ErrorCodeID ErrorCode, r.EvaluationTypeId, r.Name Result, r.Value, u.Abbreviation Unit, r.NumberOfDecimals,
               CASE WHEN @IncludeInsulationValues = '1' THEN (SELECT MAX(i.InsulationValue) FROM MeasurementInsulationCheck i WHERE i.MeasurementId = m.MeasurementId) END Insulation
        FROM Measurement m
        LEFT OUTER JOIN (
            SELECT cr.MeasurementId, cr.EvaluationTypeId, cr.DisplayName Name, cr.Value, cr.UnitId, cr.NumberOfDecimals FROM CalculatedResult cr WHERE cr.StateId = 1
            UNION ALL
            SELECT ch.MeasurementId, er.EvaluationTypeId, er.DisplayName Name, er.Value, er.UnitId, er.NumberOfDecimals FROM Channel ch JOIN EvaluatedResult er ON er.ChannelId = ch.ChannelId WHERE er.StateId = 1
        ) r ON r.MeasurementId = m.MeasurementId
               AND (@EvaluationIds = '' OR ',' + REPLACE(@EvaluationIds, ' ', '') + ',' LIKE '%,' + CAST(r.EvaluationTypeId AS nvarchar(20)) + ',%')
        LEFT OUTER JOIN Unit u ON u.UnitId = r.UnitId
        WHERE m.MarkedForRemoval = 0
          AND (@MeasurementIds = '' OR ',' + REPLACE(@MeasurementIds, ' ', '') + ',' LIKE '%,' + CAST(m.MeasurementId AS nvarchar(20)) + ',%')
          AND (@MeasurementIds <> '' OR (m.HeatNumber LIKE @HeatNumber AND m.TimeStamp >= @dateFrom AND m.TimeStamp <= @dateTo))
          AND (@Places IN ('', '-1') OR ',' + REPLACE(@Places, ' ', '') + ',' LIKE '%,' + CAST(m.PlaceSequenceId AS nvarchar(20)) + ',%')
          AND (@ApplicationDisplayNames = '' OR @ApplicationDisplayNames LIKE '%''' + m.ApplicationDisplayName + '''%')
          AND (@IsCheckmateMeasurement IN ('', '2') OR m.IsCheckmateMeasurement = CAST(@IsCheckmateMeasurement AS int))
          AND (@IncludeErrorMeasurements = '0' OR m.ErrorCodeID <> 1)
        ORDER BY m.MeasurementId, r.EvaluationTypeId
END
GO
