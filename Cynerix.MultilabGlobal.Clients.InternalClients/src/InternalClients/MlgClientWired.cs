/*
 * Passes operation arguments from the client framework to a wired measurement module over ADS.
 * Handlers added in FillDelegate each check the argument's type, then either write named PLC
 * variables through AdsManager or build a byte command and send it through the shared
 * AdsCommandWriter. A byte command is a leading command byte followed by per-channel records. The
 * constructor reads the net id and port once, every raw command reuses them together with the
 * writer, and UnRegisterOccured disposes the writer. Places must first be registered with
 * AddWiredPlace: most handlers ignore unknown places and translate channel indexes through the
 * place's channel list. Values read back, such as CJC temperature and offset readings, are wrapped
 * in new arguments and passed to MlgClientManager.Instance.Execute, and ADC configuration also
 * records per-channel settings in SampleSettingsManager.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public class MlgClientWired : MlgClientInternal
    {
        #region Members

        /// <summary>
        /// The unique client guid.
        /// </summary>
        private Guid _uniqueClientGuid;

        /// <summary>
        /// The _port number.
        /// </summary>
        private ushort _portNumber;

        /// <summary>
        /// The _ ams net id.
        /// </summary>
        private byte[] _amsNetId;

        /// <summary>
        /// A dictionary of all the available application.
        /// </summary>
        private ConcurrentDictionary<Places, ApplicationBase> _applications;

        /// <summary>
        /// The Version number of the wired firmware
        /// </summary>
        private ushort _wiredVersionNumber;

        /// <summary>
        /// The Version number of the bootloader firmware
        /// </summary>
        private ushort _bootloaderVersionNumber;

        /// <summary>
        /// Needed to write Ads commands
        /// </summary>
        private AdsCommandWriter _adsCommandWriter;

        /// <summary>
        /// The offset in the memory were the temperature is stored
        /// </summary>
        private const int _cjcTempOffset = 12;

        /// <summary>
        /// The offset in the memory were the timestamp is stored
        /// </summary>
        private const int _cjcTimeOffset = 8;

        #endregion Members

        #region Events

        /// <summary>
        /// Fires when something related to Adc offset or xration offset changed
        /// </summary>
        public event Action OffsetChanged = delegate () { };

        #endregion Events

        #region Constructor

        /// <summary>
        /// Keeps the caller's application dictionary by reference, so applications added to it
        /// later are found by CjcTemperatureRequested. When initBeckhoff is true, the 6-byte net id
        /// and the port are read from TCProcessImage at index group 0xF020. The two firmware
        /// version numbers are then read from that net id and port, so those reads must come after
        /// the first two. When initBeckhoff is false, the net id stays null and the port and both
        /// versions stay 0.
        /// </summary>
        public MlgClientWired(ref ConcurrentDictionary<Places, ApplicationBase> applications, bool initBeckhoff = true)
        {
            _applications = applications;
            UniqueClientGuid = Guid.NewGuid();
            // Starts empty and is filled by AddWiredPlace. In each value list, the position is the
            // channel index used in arguments and the stored number is the hardware channel that
            // goes into commands.
            WiredPlaces = new SerializableDictionary<Places, List<int>>();

            if (initBeckhoff)
            {
                // set default port & netId
                _amsNetId = (byte[])AdsManager.ReadAny((int)AdsPort.TCProcessImage, 0xF020, 0, typeof(byte[]), new[] { 6 });
                _portNumber = (ushort)AdsManager.ReadAny((int)AdsPort.TCProcessImage, 0xF020, 0x0006, typeof(ushort));

                _wiredVersionNumber = (ushort)AdsManager.ReadAny(_amsNetId, _portNumber, 0xF2C2, 0x20000002, typeof(ushort));
                _bootloaderVersionNumber = (ushort)AdsManager.ReadAny(_amsNetId, _portNumber, 0xF2C2, 0x20000003, typeof(ushort));
            }

            // Created even when initBeckhoff is false, using port 0 in that case. It stays
            // available to every command-sending handler until UnRegisterOccured disposes it.
            _adsCommandWriter = new AdsCommandWriter(_portNumber);
        }

        #endregion Constructor

        #region Override Method

        /// <summary>
        /// Disposes the writer and sets the field to null, so a second call skips the dispose.
        /// </summary>
        protected override void UnRegisterOccured()
        {
            //dispose if needed

            if (_adsCommandWriter != null)
            {
                _adsCommandWriter.Dispose();
                _adsCommandWriter = null;
            }
        }

        #endregion Override Method

        #region Properties

        /// <summary>
        /// Gets the unique client guid.
        /// </summary>
        /// <value>The unique client guid.</value>
        public Guid UniqueClientGuid
        {
            get { return _uniqueClientGuid; }
            private set { _uniqueClientGuid = value; }
        }

        /// <summary>
        /// Gets or sets the wired places.
        /// </summary>
        /// <value>The wired places.</value>
        private SerializableDictionary<Places, List<int>> WiredPlaces { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Add an wired edge module with the associated channel numbers.
        /// </summary>
        /// <parameter name="place">the place id.</parameter>
        public void AddWiredPlace(Places place, List<int> channelNumbers)
        {
            // Registering a place is what lets the place-checked handlers act on it. Every place
            // receives the same wired and bootloader versions read in the constructor, which are 0
            // when initBeckhoff was false.
            WiredPlaces.Add(place, channelNumbers);

            //Version
            PlaceFirmwareVersions.setVersion(place, new PlaceFirmwareVersions.VersionNumber(place, _wiredVersionNumber, _bootloaderVersionNumber), "Wired");

            //Info that module is connected
            SystemConfigurator.Instance.DataSourceConnected(new DataSourceInfo(place, DataSourceType.Wired));
        }

        #region ADC and Bath Level Commands

        /// <summary>
        /// Forwards an ADC configuration to CMD_ConfigADC only for places registered through
        /// AddWiredPlace; other argument types and unknown places are ignored. The exception
        /// CMD_ConfigADC throws when a reply reports an error reaches the caller of this handler.
        /// </summary>
        public void AdcConfigReceived(MlgOperationArgumentBase operationarg)
        {
            if (operationarg != null && operationarg is MlgOperationArgumentConfigADC)
            {
                var receivedConfigAdc = operationarg as MlgOperationArgumentConfigADC;
                if (WiredPlaces.ContainsKey(receivedConfigAdc.Place))
                {
                    CMD_ConfigADC(receivedConfigAdc.Configurations, receivedConfigAdc.Place, receivedConfigAdc.EnableSuppressionFilter);
                }
            }
        }

        /// <summary>
        /// No WiredPlaces check is made: the place's integer value indexes the PLC array
        /// .IN_Bath_Level_StartSearching directly. StartMeasuring sets the flag,
        /// WaitingProbeRemoval clears it, and every other state leaves it unchanged.
        /// </summary>
        public void MeasurementStatusReceived(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentMeasurement)
            {
                var receivedMeasurementArgument = operationArgument as MlgOperationArgumentMeasurement;
                if (receivedMeasurementArgument.State == MeasurementState.StartMeasuring)
                {
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_Bath_Level_StartSearching[{0}]", (int)receivedMeasurementArgument.Place), true);
                }
                if (receivedMeasurementArgument.State == MeasurementState.WaitingProbeRemoval)
                {
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_Bath_Level_StartSearching[{0}]", (int)receivedMeasurementArgument.Place), false);
                }
            }
        }

        /// <summary>
        /// Clears the same PLC flag that MeasurementStatusReceived sets, again without checking
        /// WiredPlaces.
        /// </summary>
        public void StopSearchingBathLevel(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentStopSearchingBathLevel)
            {
                AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_Bath_Level_StartSearching[{0}]", (int)(operationArgument as MlgOperationArgumentStopSearchingBathLevel).Place), false);
            }
        }

        public void StartSearchingBathLevelEmf(MlgOperationArgumentBase operationArgument)
        {
            // The pattern match both tests the type and binds arg, so a null argument simply fails
            // the test and nothing is written.
            if (operationArgument is MlgOperationArgumentStartBathLevelEmfDetectionWired arg)
            {
                MlgLogger.Instance.WriteLogEntryAssync("Activating BathLevel EMF in PLC", CategorySource.CrashReport, TraceEventType.Information, PriorityFilter.High | PriorityFilter.Low | PriorityFilter.CrashReport);

                //Init BathLevelEmfDetection Struct in PLC
                bool emfEvalWindowOffsetEnabled = arg.EmfEvalWindowOffsetEnabled && !double.IsNaN(arg.EmfEvaluation);
                // -1 marks a disabled window offset, and StopSearchingBathLevelEmf writes the same
                // value when it resets the struct.
                int emfEvalWindowOffsetRelToFourSigmaIn10_Mikrovolt = -1;
                if (emfEvalWindowOffsetEnabled)
                {
                    // The sum of evaluation and window offset is scaled by 1000 and truncated
                    // toward zero; for example, EmfEvaluation 0.25 and EmfEvalWindowOffset 0.05
                    // give 0.3 * 1000 = 300. The NaN test above keeps a NaN evaluation from
                    // reaching this cast.
                    emfEvalWindowOffsetRelToFourSigmaIn10_Mikrovolt = (int)((arg.EmfEvaluation + arg.EmfEvalWindowOffset) * 1000.0);
                }
                string strBathLevelEmfEmfMinThreshold = string.Format(".IN_BATHLEVEL_EMF_EMF_MINIMUM_THRESHOLD[{0}]", (int)arg.Place);
                // The threshold struct is written before the searching flag is set, so the PLC
                // already holds the new threshold when detection starts.
                AdsManager.WriteBathLevelEmfStructMinimumThreshold((int)AdsPort.MLGVariables, strBathLevelEmfEmfMinThreshold, emfEvalWindowOffsetEnabled, emfEvalWindowOffsetRelToFourSigmaIn10_Mikrovolt);

                //Turn on BathLevelEmfDetection in PLC
                AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_BATHLEVEL_EMF_SEARCHING[{0}]", (int)arg.Place), true);

                MlgLogger.Instance.WriteLogEntryAssync("Activating BathLevel EMF in PLC: DONE", CategorySource.CrashReport, TraceEventType.Information, PriorityFilter.High | PriorityFilter.Low | PriorityFilter.CrashReport);
            }
        }

        public void StopSearchingBathLevelEmf(MlgOperationArgumentBase operationArgument)
        {
            // Returns early for any other argument type, including null.
            if (!(operationArgument is MlgOperationArgumentStopBathLevelEmfDetection arg))
            {
                return;
            }

            MlgLogger.Instance.WriteLogEntryAssync("Deactivating BathLevel EMF in PLC", CategorySource.CrashReport, TraceEventType.Information, PriorityFilter.High | PriorityFilter.Low | PriorityFilter.CrashReport);

            //Turn off BathLevelEmfDetection in PLC
            AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_BATHLEVEL_EMF_SEARCHING[{0}]", (int)arg.Place), false);

            //Reset BathLevelEmfDetection Struct in PLC
            string strBathLevelEmfEmfMinThreshold = string.Format(".IN_BATHLEVEL_EMF_EMF_MINIMUM_THRESHOLD[{0}]", (int)arg.Place);
            // This runs in the reverse order of the start: detection is switched off first and
            // only then is the struct reset to disabled with -1, so detection is already off when
            // its threshold changes.
            AdsManager.WriteBathLevelEmfStructMinimumThreshold((int)AdsPort.MLGVariables, strBathLevelEmfEmfMinThreshold, false, -1);

            MlgLogger.Instance.WriteLogEntryAssync("Deactivating BathLevel EMF in PLC: DONE", CategorySource.CrashReport, TraceEventType.Information, PriorityFilter.High | PriorityFilter.Low | PriorityFilter.CrashReport);
        }
        #endregion ADC and Bath Level Commands

        /// <summary>
        /// Writes the Enable Ddl flag for the channels of the requested wired module.
        /// </summary>
        /// <param name="operationArgument">The operation argument.</param>
        public void EnableDDLRequestReceived(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentEnableDDL)
            {
                var ddlEnableRequest = operationArgument as MlgOperationArgumentEnableDDL;
                if (WiredPlaces.ContainsKey(ddlEnableRequest.Place))
                {
                    // Enabling only sends the per-channel command through SetDDL. Unlike
                    // StartDDLRequestReceived, it writes no thresholds and does not set
                    // .IN_ENABLE_DDL.
                    SetDDL(WiredPlaces[ddlEnableRequest.Place], ddlEnableRequest.Place, true);
                }
            }
        }

        public void StartDDLRequestReceived(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentStartDDL)
            {
                var ddlStartRequest = operationArgument as MlgOperationArgumentStartDDL;
                if (WiredPlaces.ContainsKey(ddlStartRequest.Place))
                {
                    // Both thresholds are written before .IN_ENABLE_DDL is set, so the PLC holds
                    // current thresholds when the flag turns it on. No per-channel SetDDL command
                    // is sent here.
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_DDL_SLAG_DETECT_THR_CURRENT[{0}]", (int)ddlStartRequest.Place), ddlStartRequest.SlagDetectThreshold);
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_DDL_STEEL_DETECT_THR_CURRENT[{0}]", (int)ddlStartRequest.Place), ddlStartRequest.SteelDetectThreshold);
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_ENABLE_DDL[{0}]", (int)ddlStartRequest.Place), true);
                }
            }
        }

        /// <summary>
        /// Writes the Disable Ddl flag for the channels of the requested wired module.
        /// </summary>
        /// <param name="operationArgument">The operation argument.</param>
        public void DisableDDLRequestReceived(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentDisableDDL)
            {
                var ddlDisableRequest = operationArgument as MlgOperationArgumentDisableDDL;
                if (WiredPlaces.ContainsKey(ddlDisableRequest.Place))
                {
                    // Clears the PLC flag first, then sends the per-channel disable command and
                    // records DDLEnabled = 0 for each channel.
                    AdsManager.WriteAny((int)AdsPort.MLGVariables, string.Format(".IN_ENABLE_DDL[{0}]", (int)ddlDisableRequest.Place), false);
                    SetDDL(WiredPlaces[ddlDisableRequest.Place], ddlDisableRequest.Place, false);
                }
            }
        }

        /// <summary>
        /// Enables and Disables the Ddl
        /// </summary>
        /// <param name="channelNumbers">the channelnumbers that should get the flag</param>
        /// <param name="place"> the place of the module</param>
        /// <param name="value">the value for the flag</param>
        private void SetDDL(List<int> channelNumbers, Places place, bool value)
        {
            using (new ExecutionLogger("Enabled/Disable DDL", CategorySource.Trace))
            {
                // The command is 0x14 followed by one (channel, flag) pair per channel, hence
                // Count * 2 + 1 bytes. For example, channels [3, 5] with value true give { 0x14,
                // 3, 1, 5, 1 }, and an empty list sends just { 0x14 }. The channels here are the
                // hardware numbers stored in WiredPlaces, and the byte cast keeps only their low 8
                // bits.
                var sendByte = new byte[channelNumbers.Count * 2 + 1];
                sendByte[0] = 0x14;
                var counter = 1;
                foreach (int channel in channelNumbers)
                {
                    sendByte[counter++] = (byte)channel;
                    sendByte[counter++] = Convert.ToByte(value);
                }

                byte ddlStatus = 0;
                if (value)
                {
                    ddlStatus = 1;
                }

                foreach (int channel in channelNumbers)
                {
                    // Settings are stored for each channel before the command is sent, so they are
                    // recorded even if sending throws.
                    SampleSettingsManager.StoreNewSettings(place, channel, new KeyValuePair<SettingVariableName, object>(SettingVariableName.DDLEnabled, ddlStatus));
                }
                byte[] result = _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByte, _portNumber, PlaceType.Wired, _amsNetId);
                var occurredError = (AdsCommandWriter.AdsCommandResponse)result[0];
            }
        }
        #endregion Methods

        #region Helper Methods

        protected override void FillDelegate()
        {
            // The base setup runs first. When MlgClientOperationsAll is invoked, all of the
            // handlers added below run in the order they were added, which is why each one tests
            // the argument type itself.
            base.FillDelegate();
            MlgClientOperationsAll += AdcConfigReceived;
            MlgClientOperationsAll += CjcTemperatureRequested;
            MlgClientOperationsAll += MeasurementStatusReceived;
            MlgClientOperationsAll += EnableDDLRequestReceived;
            MlgClientOperationsAll += StartDDLRequestReceived;
            MlgClientOperationsAll += DisableDDLRequestReceived;
            MlgClientOperationsAll += GetOffsetAdjust;
            MlgClientOperationsAll += SetOffsetAdjust;
            MlgClientOperationsAll += SetOutput;
            MlgClientOperationsAll += StopSearchingBathLevel;
            MlgClientOperationsAll += StartSearchingBathLevelEmf;
            MlgClientOperationsAll += StopSearchingBathLevelEmf;

            // Registers the twelve argument types that the twelve handlers above test for, one for
            // each handler.
            RegisterInterest(typeof(MlgOperationArgumentConfigADC));
            RegisterInterest(typeof(MlgOperationArgumentCjcTemp));
            RegisterInterest(typeof(MlgOperationArgumentMeasurement));
            RegisterInterest(typeof(MlgOperationArgumentDisableDDL));
            RegisterInterest(typeof(MlgOperationArgumentEnableDDL));
            RegisterInterest(typeof(MlgOperationArgumentGetOffsetAdjust));
            RegisterInterest(typeof(MlgOperationArgumentSetOffsetAdjust));
            RegisterInterest(typeof(MlgOperationArgumentSetRelayOutput));
            RegisterInterest(typeof(MlgOperationArgumentStopSearchingBathLevel));
            RegisterInterest(typeof(MlgOperationArgumentStartDDL));
            RegisterInterest(typeof(MlgOperationArgumentStartBathLevelEmfDetectionWired));
            RegisterInterest(typeof(MlgOperationArgumentStopBathLevelEmfDetection));
        }

        /// <summary>
        /// Send the Adc Configuration info to plc.
        /// </summary>
        /// <param name="configurations">a list of configurations for each channel.</param>
        private void CMD_ConfigADC(List<MlgOperationArgumentConfigADC.AdcConfiguration> configurations, Places place, bool enableSuppressionFilter)
        {
            // Builds two commands side by side from the same configurations. The ADC buffer is
            // 0x10 followed by 4 bytes per channel; the burnout buffer is 0x26 followed by 3 bytes
            // per channel. Both are sized for every configuration and trimmed later to what was
            // filled, and gainStorage and burnOutResults are keyed by hardware channel for the
            // settings step.
            var burnOutResults = new SerializableDictionary<int, byte>();
            var gainStorage = new SerializableDictionary<int, byte>();
            int countADCConfigSend = 0;
            // This is the size for the case where every configuration is accepted; for example, 2
            // configurations give 2 * 4 + 1 = 9 bytes, and the burnout buffer 2 * 3 + 1 = 7.
            var sendByte = new byte[configurations.Count * 4 + 1];
            sendByte[countADCConfigSend] = 0x10;
            countADCConfigSend += 1;
            int countBurnOutConfigSend = 0;
            var sendByteBurnOut = new byte[configurations.Count * 3 + 1];

            sendByteBurnOut[countBurnOutConfigSend] = 0x26;
            countBurnOutConfigSend += 1;
            foreach (MlgOperationArgumentConfigADC.AdcConfiguration config in configurations)
            {
                // Skips a configuration whose ChannelId has no entry in the place's channel list;
                // for example, ChannelId 4 is skipped when only indexes 0 to 3 exist.
                // AdcConfigReceived has already checked that the place is registered.
                if (WiredPlaces[place].Count > config.ChannelId)
                {
                    var tempCfg = SystemConfigurator.Instance.GetAdcTemperatureScaleConfig(config.scale, config.tcType);
                    // Adc Gain Setting
                    var adcGainCfg = SystemConfigurator.Instance.GetAdcGainBurnoutConfigByType(config.adcType);
                    // A configuration whose ADC type has no gain/burnout entry is skipped in both
                    // buffers. This keeps the buffers in step: record i in the ADC buffer and
                    // record i in the burnout buffer belong to the same channel.
                    if (adcGainCfg != null)
                    {
                        // Packs a single byte: bits 0-3 hold tcType, bits 4-5 the scale, bit 6 the
                        // temperature mode and bit 7 the CJC flag. For example, tcType 2, scale 1,
                        // Fahrenheit and CJC enabled give 2 + 16 + 64 + 128 = 210 (0xD2).
                        var curTempType = BitVector32.CreateSection(0xF);
                        var curTempScale = BitVector32.CreateSection(0x3, curTempType);
                        var curTempMode = BitVector32.CreateSection(0x1, curTempScale);
                        var curCjcMode = BitVector32.CreateSection(0x1, curTempMode);
                        var tempCfgADC = new BitVector32(0);

                        tempCfgADC[curTempType] = (int)config.tcType;
                        tempCfgADC[curTempScale] = (int)config.scale;

                        // Any other TempMode leaves the mode bit at 0, the same as Celsius.
                        switch (config.TempMode)
                        {
                            case TemperatureModeEnum.Celsius:
                                tempCfgADC[curTempMode] = 0;
                                break;

                            case TemperatureModeEnum.Fahrenheit:
                                tempCfgADC[curTempMode] = 1;
                                break;
                        }

                        tempCfgADC[curCjcMode] = Convert.ToInt16(config.CJCEnabled);

                        // The first byte of each record is the hardware channel from the place's
                        // list, not the ChannelId index.
                        sendByte[countADCConfigSend] = (byte)WiredPlaces[place][config.ChannelId];
                        countADCConfigSend += 1;

                        sendByte[countADCConfigSend] = (byte)tempCfgADC.Data; // Temp Unit, Scale, CJC
                        countADCConfigSend += 1;
                        //--
                        sendByte[countADCConfigSend] = (byte)adcGainCfg.GainSetting; // GAIN
                        // Gain, not the GainSetting that goes on the wire, is kept per hardware
                        // channel for the settings stored below.
                        gainStorage.Add(WiredPlaces[place][config.ChannelId], (byte)adcGainCfg.Gain);
                        countADCConfigSend += 1;
                        //--
                        sendByte[countADCConfigSend] = (byte)(enableSuppressionFilter ? 0x80 : 0x00); // FILTER
                        countADCConfigSend += 1;

                        //-- burnout block
                        long burnOutDacValue = 0;
                        if (config.ChannelBurnout == Burnout.BO_Enabled_Positive || config.ChannelBurnout == Burnout.BO_Enabled_Negative)
                        {
                            // Enabled burnout is marked by adding 0x80 to the channel byte, so
                            // channel 3 becomes 0x83. Both polarities store BurnoutEnabled = 1 and
                            // differ only in which DAC value is taken from the gain config.
                            sendByteBurnOut[countBurnOutConfigSend] = (byte)(WiredPlaces[place][config.ChannelId] + 0x80);
                            countBurnOutConfigSend += 1;
                            if (config.ChannelBurnout == Burnout.BO_Enabled_Positive)
                            {
                                burnOutResults.Add(WiredPlaces[place][config.ChannelId], 1);
                                burnOutDacValue = adcGainCfg.PositiveDacSet;
                            }
                            else
                            {
                                burnOutResults.Add(WiredPlaces[place][config.ChannelId], 1);
                                burnOutDacValue = adcGainCfg.NegativeDacSet;
                            }
                        }
                        else
                        {
                            // With burnout disabled, the plain channel byte is sent and the DAC
                            // value stays 0, which the clamp below raises to 256.
                            sendByteBurnOut[countBurnOutConfigSend] = (byte)WiredPlaces[place][config.ChannelId];
                            burnOutResults.Add(WiredPlaces[place][config.ChannelId], 0);

                            countBurnOutConfigSend += 1;
                        }
                        // Clamps the DAC value to 256..4095. For example, 5000 becomes 4095
                        // (0x0FFF) and is sent as 0xFF then 0x0F on a little-endian host, because
                        // BitConverter uses host byte order.
                        if (burnOutDacValue > 4095)
                        {
                            burnOutDacValue = 4095;
                        }
                        if (burnOutDacValue < 256)
                        {
                            burnOutDacValue = 256;
                        }
                        sendByteBurnOut[countBurnOutConfigSend] = BitConverter.GetBytes((short)burnOutDacValue)[0];           //Burn Out CTRL Value -> Low Part
                        countBurnOutConfigSend += 1;
                        sendByteBurnOut[countBurnOutConfigSend] = BitConverter.GetBytes((short)burnOutDacValue)[1];           //Burn Out CTRL Value -> High Part
                        countBurnOutConfigSend += 1;
                        //--
                    }
                }
            }

            // Both codes start as a success value, so a command that is never sent counts as
            // successful in the final check.
            AdsCommandWriter.AdsCommandResponse occurredError = AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsNoReply;
            AdsCommandWriter.AdsCommandResponse burnOutOccurredError = AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsNoReply;

            if (countADCConfigSend > 1 || countBurnOutConfigSend > 1)
            {
                // Each filled ADC record yields one settings entry: (countADCConfigSend - 1) / 4
                // records, so 9 bytes give 2. Record i has its channel at i * 4 + 1 and its
                // burnout DAC bytes at i * 3 + 2 and i * 3 + 3, which match only because both
                // buffers gain one record per accepted configuration. Settings are stored before
                // either command is sent, so they remain even if the exception below is thrown.
                for (var i = 0; i < (countADCConfigSend - 1) / 4; i++)
                {
                    // WARNING: Do not create key value pairs with same key. This will throw runtime errors due to disallowed double keys!
                    SampleSettingsManager.StoreNewSettings(
                        place, sendByte[i * 4 + 1],
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.TempTable, sendByte[i * 4 + 2]),
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.Gain, gainStorage[sendByte[i * 4 + 1]]),
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.SampleRate, sendByte[i * 4 + 4]),
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.BurnoutEnabled, burnOutResults[sendByte[i * 4 + 1]]),
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.BurnoutVoltage, BitConverter.ToUInt16(new[] { sendByteBurnOut[i * 3 + 2], sendByteBurnOut[i * 3 + 3] }, 0)),
                        new KeyValuePair<SettingVariableName, object>(SettingVariableName.BathLevelStatus, false)
                        );
                }
            }

            // Trims both buffers to the bytes actually filled. A buffer holding only its command
            // byte (count 1) is not sent.
            Array.Resize(ref sendByte, countADCConfigSend);
            Array.Resize(ref sendByteBurnOut, countBurnOutConfigSend);
            if (countADCConfigSend > 1)
            {
                byte[] result = _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByte, _portNumber, PlaceType.Wired, _amsNetId);
                // The first byte of the reply is read as the completion code checked at the end.
                occurredError = (AdsCommandWriter.AdsCommandResponse)result[0];
            }
            if (countBurnOutConfigSend > 1)
            {
                byte[] burnOutResult = _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByteBurnOut, _portNumber, PlaceType.Wired, _amsNetId);
                burnOutOccurredError = (AdsCommandWriter.AdsCommandResponse)burnOutResult[0];
            }

            //En error occured
            if ((occurredError != AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsNoReply && occurredError != AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsReplyThere)
                || (burnOutOccurredError != AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsNoReply && burnOutOccurredError != AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsReplyThere))
            {
                // Raised when either result is outside the two completion codes.
                throw new Exception("ADC/BO commands failed");
            }
        }

        /// <summary>
        /// Send CJC temperature
        /// </summary>
        /// <param name="operationArgument">start operation argument</param>
        private void CjcTemperatureRequested(MlgOperationArgumentBase operationArgument)
        {
            if (operationArgument != null && operationArgument is MlgOperationArgumentCjcTemp)
            {
                var cjcTemp = operationArgument as MlgOperationArgumentCjcTemp;
                if (WiredPlaces.ContainsKey(cjcTemp.Place))
                {
                    var cjcTempInCelsius = -1.0;

                    var cjcTempInSpecificUnit = -1.0;
                    // Reads a 4-byte integer at offset 12 of index group 0xF020 on TCProcessImage
                    // and divides it by 1000; for example, 23456 gives 23.456.
                    cjcTempInCelsius = ((int)AdsManager.ReadAny((int)AdsPort.TCProcessImage, 0xF020, 12, typeof(int))) / 1000.0;

                    var cjcTempInCelsiusForUpdate = cjcTempInCelsius;

                    // A second integer, read at offset 8 and only converted to double, is passed
                    // on as the specific-unit value. IsValid is false only when this value reads
                    // exactly -1.
                    cjcTempInSpecificUnit = Convert.ToDouble((int)AdsManager.ReadAny((int)AdsPort.TCProcessImage, 0xF020, 8, typeof(int)));
                    string cjcUnitDescription = "";
                    // In any mode other than Celsius, the value for applications and
                    // CjcTempInSpecificUnit is converted with Utils.ConvertCelsiusToFahrenheit and
                    // truncated to a whole number. CjcTemp in the result always keeps the
                    // unconverted reading.
                    if (SystemConfigurator.Instance.GetCurrentTemperatureMode().TemperatureModeId == (int)TemperatureModeEnum.Celsius)
                        cjcUnitDescription = "°C";
                    else
                    {
                        cjcTempInCelsiusForUpdate = (int)Utils.ConvertCelsiusToFahrenheit(cjcTempInCelsius);
                        cjcUnitDescription = "°F";
                    }

                    //Update for applications
                    if (cjcTemp.UpdateInApplication && _applications.ContainsKey(cjcTemp.Place))
                    {
                        // The application is notified only when the request asks for it and an
                        // application exists for the place. The last two arguments are always 0.0.
                        _applications[cjcTemp.Place].ModuleAndCjcTempReceived(cjcTempInCelsiusForUpdate, cjcTempInSpecificUnit, 0.0, 0.0);
                    }

                    MlgOperationArgumentCjcReceived result = new MlgOperationArgumentCjcReceived
                    {
                        CjcTemp = cjcTempInCelsius,
                        Place = cjcTemp.Place,
                        CjcUnitDescription = cjcUnitDescription,
                        CjcTempInSpecificUnit = cjcTempInCelsiusForUpdate,
                        IsValid = cjcTempInSpecificUnit != -1.0
                    };

                    // The result is published for every request on a registered place, whether or
                    // not an application was updated.
                    MlgClientManager.Instance.Execute(result);
                }
            }
        }

        /// <summary>
        /// Send ADS command to enable/disbale relay for OEM P7I
        /// </summary>
        /// <param name="operationArg">The Received Command to process</param>
        private void SetOutput(MlgOperationArgumentBase operationArg)
        {
            if (operationArg != null && operationArg is MlgOperationArgumentSetRelayOutput)
            {
                // No place check is made: the command goes to the module at the constructor's net
                // id and port. The payload is 0x2A followed by the first two bytes of Switch in
                // host byte order, and the reply is not examined.
                var outputArg = operationArg as MlgOperationArgumentSetRelayOutput;
                byte[] sendByte = new byte[3];

                sendByte[0] = 0x2A;
                sendByte[1] = BitConverter.GetBytes(outputArg.Switch)[0];
                sendByte[2] = BitConverter.GetBytes(outputArg.Switch)[1];

                _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByte, _portNumber, PlaceType.Wired, _amsNetId);
            }
        }

        /// <summary>
        /// Send ADS command to set Adc offset
        /// </summary>
        /// <param name="operationArg">The Received Command to process</param>
        private void SetOffsetAdjust(MlgOperationArgumentBase operationArg)
        {
            if (operationArg != null && operationArg is MlgOperationArgumentSetOffsetAdjust)
            {
                var arg = operationArg as MlgOperationArgumentSetOffsetAdjust;
                // OffsetChanged is raised after this block even when the place is not registered
                // and nothing was sent. Its empty default handler means the call needs no null
                // check.
                if (WiredPlaces.ContainsKey(arg.Place))
                {
                    byte[] sendByte;
                    // Each offset takes 9 bytes after the 0x66 command byte: the hardware channel,
                    // the first 4 bytes of VoltageOffset, then TempOffset truncated to int as 4
                    // bytes, both in host byte order. For example, two offsets give 2 * 9 + 1 = 19
                    // bytes.
                    sendByte = new byte[arg.OffsetsToWrite.Count * 9 + 1];
                    sendByte[0] = 0x66;
                    int counter = 1;
                    arg.OffsetsToWrite.ForEach(o =>
                    {
                        // ChannelNumber is an index into the place's list and is translated to the
                        // hardware channel here. An index past the end of the list throws
                        // ArgumentOutOfRangeException.
                        sendByte[counter++] = (byte)WiredPlaces[arg.Place][o.ChannelNumber];
                        var voltageBytes = BitConverter.GetBytes(o.VoltageOffset);
                        sendByte[counter++] = voltageBytes[0];
                        sendByte[counter++] = voltageBytes[1];
                        sendByte[counter++] = voltageBytes[2];
                        sendByte[counter++] = voltageBytes[3];
                        var tempBytes = BitConverter.GetBytes((int)o.TempOffset);
                        sendByte[counter++] = tempBytes[0];
                        sendByte[counter++] = tempBytes[1];
                        sendByte[counter++] = tempBytes[2];
                        sendByte[counter++] = tempBytes[3];
                    });
                    _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByte, _portNumber, PlaceType.Wired, _amsNetId);
                }

                //We update the app and Client during a checkfun in UI so I do it also here
                OffsetChanged();
            }
        }

        /// <summary>
        /// Send ADS command to get Adc offset
        /// </summary>
        /// <param name="operationArg">The Received Command to process</param>
        private void GetOffsetAdjust(MlgOperationArgumentBase operationArg)
        {
            if (operationArg != null && operationArg is MlgOperationArgumentGetOffsetAdjust)
            {
                var arg = operationArg as MlgOperationArgumentGetOffsetAdjust;
                if (WiredPlaces.ContainsKey(arg.Place))
                {
                    byte[] sendByte;
                    // The request is 0x68 followed by one hardware channel byte per requested
                    // index. For example, indexes [0, 2] of the list [4, 6, 9] give { 0x68, 4, 9
                    // }.
                    sendByte = new byte[arg.RequestedChannels.Count + 1];
                    sendByte[0] = 0x68;
                    int byteCounter = 1;
                    arg.RequestedChannels.ForEach(c =>
                    {
                        // Convert.ToByte throws OverflowException for a channel number above 255,
                        // whereas the plain byte casts in the other commands keep only the low 8
                        // bits.
                        sendByte[byteCounter] = Convert.ToByte(WiredPlaces[arg.Place][c]);
                        byteCounter++;
                    });
                    byte[] result = _adsCommandWriter.SendCommand(0xF2C2, 0x21000001, sendByte, _portNumber, PlaceType.Wired, _amsNetId);
                    MlgOperationArgumentOffsetAdjustReceived received = new MlgOperationArgumentOffsetAdjustReceived();
                    received.ClientRequestor = arg.ClientRequester;
                    received.Place = arg.Place;
                    received.ReturnedOffsets = new List<MlgOperationArgumentOffsetAdjustReceived.Offset>();

                    // The reply is parsed only when byte 2 equals 0x69. Otherwise an empty
                    // ReturnedOffsets list is still sent back, so the requester gets an answer
                    // either way.
                    if (result[2] == 0x69)
                    {
                        // Offset records start at byte 4 and are 9 bytes each: hardware channel,
                        // 4-byte voltage offset, 4-byte temperature offset. One record is read per
                        // requested channel, so a reply with fewer records makes the array
                        // indexing throw.
                        int offsetByte = 4;
                        arg.RequestedChannels.ForEach(c =>
                        {
                            MlgOperationArgumentOffsetAdjustReceived.Offset o = new MlgOperationArgumentOffsetAdjustReceived.Offset();
                            // Maps the hardware channel back to its index in the place's list; a
                            // channel that is not in the list gives -1.
                            o.ChannelNumber = WiredPlaces[arg.Place].IndexOf(result[offsetByte]);
                            offsetByte++;
                            o.VoltageOffset = BitConverter.ToInt32(new byte[] { result[offsetByte], result[offsetByte + 1], result[offsetByte + 2], result[offsetByte + 3] }, 0);
                            offsetByte += 4;
                            o.TempOffset = BitConverter.ToInt32(new byte[] { result[offsetByte], result[offsetByte + 1], result[offsetByte + 2], result[offsetByte + 3] }, 0);
                            offsetByte += 4;
                            received.ReturnedOffsets.Add(o);
                        });
                    }
                    MlgClientManager.Instance.Execute(received);
                }
            }
        }
        #endregion Helper Methods
    }
}
