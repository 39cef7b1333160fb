/*
 * Turns PLC channel notifications on one ADS port into merged instrument samples, and turns four
 * PLC flags into bath-level results and external events for one place. InitializeSource must run
 * first: it stores the destination and port, reads the CJC temperature and calibration offsets,
 * registers one notification per configured channel plus the four flags, and then attaches a
 * single general handler. Ams_AdsNotification receives every notification and dispatches it by
 * handle. Channel samples are temperature-converted, queued per channel and merged by timestamp
 * into one InstrumentSample for the destination. CleanUpSource undoes the subscriptions and
 * registrations.
 */
using Cynerix.iM2.Utils;
using Cynerix.iM2.Utils.TempConversion;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Instrument.Component;
using Cynerix.MultilabGlobal.Service.Instrument.DataInputSource;
using Cynerix.MultilabGlobal.Service.Instrument.Instrument;
using Cynerix.MultilabGlobal.Service.Instrument.Logging;
using Cynerix.iM2.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using HM = Cynerix.MultilabGlobal.Service.General;

namespace Cynerix.MultilabGlobal.Service.Instrument.DataInputSource
{
    public class PlcDataInputSource : IDataInputSource<HM.Instrument.InstrumentSample>
    {
        /// <summary>
        /// Assigned only here, so IsActive always reports true.
        /// </summary>
        private bool _isActive = true;
        #region private attributes

        /// <summary>
        /// Handles returned by AddDeviceNotification for the channel variables. Ams_AdsNotification
        /// uses them to recognise sample notifications, and CleanUpSource removes them.
        /// </summary>
        private readonly List<int> _beckhoffEventhandlerIdentifiers = new List<int>();
        /// <summary>
        /// Each of the four flag handles stays -1 until its listener method stores the handle
        /// returned by AddDeviceNotification.
        /// </summary>
        private int _bathLevelIdentifier = -1;
        private int _bathLevelEmfRealTimeIdentifier = -1;
        private int _bathLevelEmfPostCalcIdentifier = -1;
        private int _bathLevelEmfEmfOnlyIdentifier = -1;

        /// <summary>
        /// Receives each merged InstrumentSample synchronously from MergeSamples.
        /// </summary>
        private Action<HM.Instrument.InstrumentSample> _destinationAction;
        /// <summary>
        /// Per-channel FIFO queues keyed by channel number. MergeSamples only looks at element 0 of
        /// each queue, and the key count is the number of channels that must all supply a sample.
        /// </summary>
        private SerializableDictionary<int, List<HM.Beckhoff.BeckhoffSample>> _samples =
            new SerializableDictionary<int, List<HM.Beckhoff.BeckhoffSample>>();
        /// <summary>
        /// Per-channel count of the first samples discarded at start; counting stops at 3.
        /// </summary>
        private SerializableDictionary<int, int> _numberOfDeletedSamples = new SerializableDictionary<int, int>();
        private Places _currentPlace;
        private int _portNumber = -1;
        private TempConverter _tempConverter = new TempConverter();
        /// <summary>
        /// Last seen state of the bath-level flag, so that only a change in either direction
        /// triggers processing.
        /// </summary>
        private volatile bool _bathLevelFound = false;
        /// <summary>
        /// Cold-junction temperature in degrees C, taken as the raw integer divided by 1000. It is
        /// re-read every 10 merged samples.
        /// </summary>
        private double _cjcDegreesC = -1;
        /// <summary>
        /// Two entries: index 0 and index 1 hold the offsets for the place's first and second
        /// channel. An entry is NaN when the PLC reply was not recognised.
        /// </summary>
        private double[] _tempOffset; //offsets for channels
        /// <summary>
        /// Merged samples emitted since the last CJC refresh.
        /// </summary>
        private int _cjcCounter = 0;
        /// <summary>
        /// Countdown of channel notifications before subscribing to OffsetChanged. It is set to -1
        /// after subscribing, so the subscription happens once.
        /// </summary>
        private int _tempOffsetDelay = 20;
        /// <summary>
        /// Last states of the three EMF flags. Events fire only on a false-to-true transition.
        /// </summary>
        private bool _bathLevelEmfRealTimeFound = false;
        private bool _bathLevelEmfPostCalcFound = false;
        private bool _bathLevelEmfEmfOnlyFound = false;
        #endregion

        /// <summary>
        /// The handler registrations come before the general handler is attached. This way the
        /// handle fields and queues are filled in before Ams_AdsNotification starts dispatching.
        /// </summary>
        public void InitializeSource(HM.DataEntities.DataSourceConfiguration configuration,
            Action<HM.Instrument.InstrumentSample> destinationAction)
        {
            #region clear

            _destinationAction = destinationAction;
            _portNumber = configuration.PlaceConfiguration.DataSource.PlaceInputPreset.PortNumber;
            _currentPlace = configuration.PlaceConfiguration.PlaceEnumValue;

            #endregion

            // Reads an integer from port 301 and divides it by 1000.0, so a raw 23450 becomes
            // 23.45 °C.
            _cjcDegreesC = (int)AdsManager.ReadAny(301, 0xF020, 12, typeof(int)) / 1000.0;
            // Offsets are read once here and later replaced by PlcDataInputSource_OffsetChanged.
            _tempOffset = GetTempOffset();

            foreach (HM.DataEntities.DataEntityBase dataEntityBase in configuration.DetailConfiguration)
            {
                // Each detail entry is cast directly; an entry of any other type throws
                // InvalidCastException.
                HM.DataEntities.PlcChannelConfig channelInfo = (HM.DataEntities.PlcChannelConfig)dataEntityBase;

                CreateEventHandler(channelInfo);
                // The queue and the discard counter must exist for every channel before its
                // samples arrive, because both are looked up by channel number.
                _samples.Add(channelInfo.ChannelNumber, new List<HM.Beckhoff.BeckhoffSample>());
                _numberOfDeletedSamples.Add(channelInfo.ChannelNumber, 0);

            }

            BathLevelConfigurator.LinkPlaceChannels(configuration);
            ListenToBathLevel();
            ListenToBathLevelEmfRealTime();
            // Attached last, so that one delegate handles notifications for every handle
            // registered above.
            AddAdsNotification();
        }

        /// <summary>
        /// Re-reads both calibration offsets. It is subscribed from Ams_AdsNotification only after
        /// the startup countdown in _tempOffsetDelay reaches zero.
        /// </summary>
        void PlcDataInputSource_OffsetChanged()
        {
            _tempOffset = GetTempOffset();
        }

        /// <summary>
        /// Unsubscribes the offset handler, disables DDL for the current place, then removes every
        /// channel handle and the four flag handles on the same port.
        /// </summary>
        public void CleanUpSource()
        {
            Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.Factory.GetWiredClient(_portNumber).OffsetChanged -=
                PlcDataInputSource_OffsetChanged;
            //disable DDL
            MlgOperationArgumentDisableDDL arg = new MlgOperationArgumentDisableDDL { Place = CurrentPlace };
            // Sent before the notification handles are removed.
            MlgClientManager.Instance.Execute(arg);

            foreach (int eventhandlerIdentifier in _beckhoffEventhandlerIdentifiers)
            {
                // Each channel handle registered in CreateEventHandler is released here.
                AdsManager.RemoveVariableHandle(_portNumber, eventhandlerIdentifier);
            }

            //own eventhandler for bath level
            AdsManager.RemoveVariableHandle(_portNumber, _bathLevelIdentifier);
            //own eventhandler for emf
            AdsManager.RemoveVariableHandle(_portNumber, _bathLevelEmfRealTimeIdentifier);
            // The post-calculation and EMF-only handles are registered in
            // ListenToBathLevelEmfRealTime and released together with the real-time handle.
            AdsManager.RemoveVariableHandle(_portNumber, _bathLevelEmfPostCalcIdentifier);
            AdsManager.RemoveVariableHandle(_portNumber, _bathLevelEmfEmfOnlyIdentifier);
        }

        #region private methods

        private void ListenToBathLevel()
        {
            // The flag array is indexed by the numeric place value. For example, a place whose int
            // value is 1 gives ".OUT_Bath_Level_Temp_Found[1]".
            var name = string.Format(".OUT_Bath_Level_Temp_Found[{0}]", (int)_currentPlace);

            // The handle is kept so that Ams_AdsNotification can route this flag's changes and
            // CleanUpSource can remove it.
            _bathLevelIdentifier = AdsManager.AddDeviceNotification(_portNumber, name,
                8,
                TransferMode.OnChange,
                4,
                0,
                null);
        }

        /// <summary>
        /// Registers three separate flag variables, each indexed by the numeric place value. Each
        /// handle gets its own field and its own branch in Ams_AdsNotification.
        /// </summary>
        private void ListenToBathLevelEmfRealTime()
        {
            //real-time time hook
            var rtname = string.Format(".OUT_BATHLEVELEMF_REALTIME_FOUND[{0}]", (int)_currentPlace);
            // The handle for the real-time flag; its result is read from
            // .OUT_BATHLEVELEMF_REALTIME_RESULT when it turns true.
            _bathLevelEmfRealTimeIdentifier = AdsManager.AddDeviceNotification(
                _portNumber,
                rtname,
                8,
                TransferMode.OnChange,
                4,
                0,
                null);
            
            // Post-calculation flag, registered the same way; its result variable is
            // .OUT_BATHLEVELEMF_POSTCALC_RESULT.
            var poname = string.Format(".OUT_BATHLEVELEMF_POSTCALC_FOUND[{0}]", (int)_currentPlace);
            _bathLevelEmfPostCalcIdentifier = AdsManager.AddDeviceNotification(
                _portNumber,
                poname,
                8,
                TransferMode.OnChange,
                4,
                0,
                null);

            // EMF-only flag, registered the same way; its result variable is
            // .OUT_BATHLEVELEMF_EMFONLY_RESULT.
            var eoname = string.Format(".OUT_BATHLEVELEMF_EMFONLY_FOUND[{0}]", (int)_currentPlace);
            _bathLevelEmfEmfOnlyIdentifier = AdsManager.AddDeviceNotification(
                _portNumber,
                eoname,
                8,
                TransferMode.OnChange,
                4,
                0,
                null);
        }

        /// <summary>
        /// Registers the channel's PLC variable for on-change notifications at the channel's
        /// SampleSpeed. The payload is decoded later by GetWiredBeckhoffSample.
        /// </summary>
        private void CreateEventHandler(HM.DataEntities.PlcChannelConfig channelInfo)
        {
            int eventHandlerIdentifier = AdsManager.AddDeviceNotification(_portNumber,
                channelInfo.ChannelBeckhoffVariableName,
                185,
                TransferMode.OnChange,
                channelInfo.SampleSpeed,
                0,
                null);
            // Adding the handle here is what makes Ams_AdsNotification treat its notifications as
            // channel samples.
            _beckhoffEventhandlerIdentifiers.Add(eventHandlerIdentifier);
        }

        private void AddAdsNotification()
        {
            // One handler for all notifications on the port; routing happens inside
            // Ams_AdsNotification by comparing handles.
            AdsManager.NotificationHandler generalEventHandler = new AdsManager.NotificationHandler(Ams_AdsNotification);
            AdsManager.AdsNotification(_portNumber, generalEventHandler);
        }

        private DateTime? ReadTimestampFromVariable(string variableName)
        {
            // variableName is a format string: {0} is replaced by the numeric current place, and
            // 16 bytes are read from port 801 and converted to a DateTime.
            return AdsManager.ConvertToDateTime((byte[])AdsManager.ReadAny(801,
                String.Format(variableName, (int)CurrentPlace),
                typeof(byte[]),
                new int[] { 16 }));
        }

        private void AddSampleToQueue(HM.Beckhoff.BeckhoffSample sample)
        {
            // A sample whose four fields are all zero is logged and dropped. It does not count
            // toward the three startup discards.
            if ((sample.Timestamp == 0) &&
                (sample.Resistance == 0) &&
                (sample.Temperature == 0) &&
                (sample.Voltage == 0))
            {
                //log error
                MlgLogger.Instance.WriteLogEntryAssync(String.Format("PLC Sample arrived with no data: Timestamp {0}, Resistance {1}, Temp {2}, Voltage {3}", sample.Timestamp, sample.Resistance, sample.Temperature, sample.Voltage),
                    CategorySource.Application, TraceEventType.Warning, InstrumentPriorityFilter.DataInputSource);
                // Returning here keeps the empty sample out of both the queue and the discard
                // counter.
                return;
            }

            //delete samples until 3 are deleted, because the PMRL again have the "garbage" samples at starttime (to chage in wisi need)
            if (_numberOfDeletedSamples[sample.ChannelNumber] < 3)
            {
                // For example, a channel's first three real samples only raise this counter to 3;
                // the fourth is the first one queued.
                _numberOfDeletedSamples[sample.ChannelNumber]++;
            }
            else
            {
                // Queued in arrival order, so element 0 is the oldest sample that has not been
                // merged.
                _samples[sample.ChannelNumber].Add(sample);
            }
        }

        /// <summary>
        /// Pairs the oldest queued sample of every channel. If all of them share a timestamp, they
        /// become one InstrumentSample. Otherwise every queued sample older than the newest head is
        /// dropped and the merge is retried. The recursion ends because each retry removes at least
        /// the oldest head. Example: ch0 heads at 100, ch1 at 120, so ch0's 100 is dropped; if ch0
        /// next holds 120, both merge.
        /// </summary>
        private void MergeSamples()
        {

            // The query is lazy. Every later Count, GroupBy, Max or foreach re-reads the current
            // queue heads, so the removal loop below takes each channel's head as it reaches that
            // channel.
            IEnumerable<KeyValuePair<int, HM.Beckhoff.BeckhoffSample>> _availableSamples = _samples.Where(s =>
                s.Value.Count >= 1)
                .Select(s => new KeyValuePair<int, HM.Beckhoff.BeckhoffSample>(s.Key, s.Value[0]));

            // The counts are equal only when no channel queue is empty; otherwise nothing happens
            // until more samples arrive.
            if (_availableSamples.Count() == _samples.Count())
            {
                //samples are available for every ch
                //check, if all samples have the same timestamp
                if (_availableSamples.GroupBy(s => s.Value.Timestamp).Count() == 1)
                {
                    //create InstrumentSample and push into queue
                    HM.Instrument.InstrumentSample sample = CreateInstrumentSample(_availableSamples);

                    // Delivery is synchronous and happens before removal. If the destination
                    // throws, the merged samples stay queued.
                    _destinationAction.Invoke(sample);

                    //refresh CJC if necessary
                    _cjcCounter++;
                    // Re-reads the same CJC value as InitializeSource and notifies the
                    // application, then restarts the count.
                    if (_cjcCounter >= 10) //refresh CJC every 10 samples
                    {
                        _cjcDegreesC = (int)AdsManager.ReadAny(301, 0xF020, 12, typeof(int)) / 1000.0;

                        //send cjc temp to app temp control
                        MlgOperationArgumentCjcTemp cjcTempNotification = new MlgOperationArgumentCjcTemp
                        {
                            Place = _currentPlace,
                            UpdateInApplication = false
                        };
                        MlgClientManager.Instance.Execute(cjcTempNotification);

                        _cjcCounter = 0;
                    }

                    //delete merged item from source
                    foreach (KeyValuePair<int, HM.Beckhoff.BeckhoffSample> item in _availableSamples)
                    {
                        // Removes the exact head object that was merged for that channel.
                        _samples[item.Key].Remove(item.Value);
                    }
                }
                else
                {
                    //timestamp not equal
                    //delete old samples that are not merged into output
                    long mostRecentTimeStamp = _availableSamples.Max(x => x.Value.Timestamp);

                    foreach (int ch in _samples.Keys)
                    {
                        // ToList takes a snapshot, because removing from the list while
                        // enumerating Where over it would throw InvalidOperationException.
                        _samples[ch].Where(x => x.Timestamp < mostRecentTimeStamp).ToList()
                            .ForEach(x =>
                            {
                                _samples[ch].Remove(x);
                                // In this format, {2} is the channel and {1} is the most recent
                                // timestamp.
                                MlgLogger.Instance.WriteLogEntryAssync(String.Format("PLC Sample merging: No corresponding sample found for timestamp {0} on channel {2} (most recent timestamp is {1}). Sample deleted from queue.",
                                    x.Timestamp.ToString(), mostRecentTimeStamp.ToString(), ch.ToString()),
                                    CategorySource.Application, TraceEventType.Information, InstrumentPriorityFilter.DataInput);
                            });
                    }

                    // Retries with the heads that remain after the drop.
                    MergeSamples(); // try to merge older samples
                }
            }
        }

        /// <summary>
        /// Called only with heads that share one timestamp, so the first one's timestamp stands for
        /// all of them. The sample gets one value per channel, in the dictionary's enumeration
        /// order.
        /// </summary>
        private HM.Instrument.InstrumentSample CreateInstrumentSample(
            IEnumerable<KeyValuePair<int, HM.Beckhoff.BeckhoffSample>> samples)
        {
            HM.Instrument.InstrumentSample sample = new HM.Instrument.InstrumentSample();
            sample.Timestamp = samples.FirstOrDefault().Value.Timestamp;
            // The lance position is read at merge time, not when the PLC took the samples.
            sample.LancePosition = LanceInputManager.GetCurrentPosition(_currentPlace);

            foreach (KeyValuePair<int, HM.Beckhoff.BeckhoffSample> s in samples)
            {
                HM.Instrument.InstrumentSampleValue value = new HM.Instrument.InstrumentSampleValue();

                // Validity is a chain of checks: the sample state must be Valid, then the sample's
                // own IsValid flag, then the settings check. Each later check only runs if the
                // earlier ones passed.
                value.IsValid = s.Value.State == TmpSampleState.Valid;
	            if (value.IsValid) value.IsValid = s.Value.IsValid;
                //replace the wisi statemachine constant about invalid sample detected
                if (value.IsValid) value.IsValid = SampleSettingsManager.IsSampleValid(this.CurrentPlace, s.Value.ChannelNumber, s.Value.Settings);

                // Copied unchanged, so the receiver sees the settings the sample was taken with.
                value.Settings = s.Value.Settings; //DDL is comparing measuring magnitude in its settings
                value.Resistance = s.Value.Resistance;
                value.Temperature = s.Value.Temperature;
                value.Voltage = s.Value.Voltage;
                // Voltage divided by 110, then scaled by 1000; for example, 0.055 gives 0.5.
                value.Current = s.Value.Voltage / 110 * /*convert to mA*/1000;
			    // The temperature mode is read again for every value.
			    value.TemperatureMode = SystemConfigurator.Instance.GetCurrentTemperatureMode();

                sample.Values.Add(value);
            }

            return sample;
        }

        #endregion

        public bool IsActive
        {
            get
            {
                // Always true, since _isActive is never reassigned.
                return _isActive;
            }
        }
        #region public properties

        /// <summary>
        /// Changing the place affects offset channel selection, result and timestamp reads, and
        /// outgoing arguments. The notification variable names registered in InitializeSource keep
        /// their original index.
        /// </summary>
        public Places CurrentPlace
        {
            get { return _currentPlace; }
            set { _currentPlace = value; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Get the temperatur offset from the PLC
        /// </summary>
        /// <returns> Array with the offsets for the channels (offset[0] = Chanel 0, offset[1] = Chanel 1)</returns>
        public double[] GetTempOffset()
        {
            // Place value 0 uses channels 0 and 1; any other place uses channels 2 and 3. Raw
            // values are divided by 1000, so 250 becomes 0.25, and NaN stays NaN.
            var ts = new double[2];
            ts[0] = GetTempOffsetForChannel(CurrentPlace == 0 ? (byte)0 : (byte)2) / 1000.0;
            ts[1] = GetTempOffsetForChannel(CurrentPlace == 0 ? (byte)1 : (byte)3) / 1000.0;
            return ts;
        }


        /// <summary>
        /// Sends a two-byte request (command 104 plus the channel) through AdsCommandWriter. The
        /// session id and the 6-byte state id are read from port 301 first. The offset is returned
        /// as a raw integer, or NaN when the reply is not recognised.
        /// </summary>
        public double GetTempOffsetForChannel(byte chNr)
        {
            const ushort indexGroup = 0xF302;
            const uint indexOffset = 0x21000001;
            var inData = new byte[2];            // PLC_IO_COMMAND_GET_OFFSET
            inData[0] = 104;
            inData[1] = chNr;
            // Six bytes are read from offset 0, followed by a ushort at offset 6 of the same index
            // group.
            var stateId = (byte[])AdsManager.ReadAny(301, 0xF020, 0, typeof(byte[]), new int[] { 6 });
            var app_sid = (ushort)AdsManager.ReadAny(301, 0xF020, 6, typeof(ushort));
            var awc = new AdsCommandWriter(app_sid);

            var retvalue = awc.SendCommand(indexGroup, indexOffset, inData, app_sid,
                default(PlaceType), stateId, false);

            // Only a reply whose byte 2 equals 105 is decoded.
            if (retvalue[2] == 105)
            {
                var index = 5;
                BitConverter.ToInt32(new[] { retvalue[index], retvalue[index + 1], retvalue[index + 2], retvalue[index + 3] }, 0);
                // The value returned is the int in reply bytes 9 to 12, converted in the host byte
                // order by BitConverter.
                index += 4;
                return BitConverter.ToInt32(new[] { retvalue[index], retvalue[index + 1], retvalue[index + 2], retvalue[index + 3] }, 0);
            }

            // NaN passes through GetTempOffset, and Ams_AdsNotification then skips the correction
            // for that channel.
            return double.NaN;
        }
        #endregion

        /// <summary>
        /// Routes each notification by its handle: channel samples first, then the four flags.
        /// Notifications with any other handle are ignored.
        /// </summary>
        void Ams_AdsNotification(object sender, NotificationEventArgs e)
        {
            if (_beckhoffEventhandlerIdentifiers.Contains(e.NotificationHandle))
            {
                if (_tempOffsetDelay > 0) //to make an ads locking going away meanwhile waiting...
                {
                    // After 20 channel notifications, the OffsetChanged subscription is made.
                    // Setting the counter to -1 keeps this from ever running again.
                    _tempOffsetDelay--;
                    if (_tempOffsetDelay == 0)
                    {
                        Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.Factory.GetWiredClient(_portNumber).OffsetChanged +=
                            PlcDataInputSource_OffsetChanged;
                        _tempOffsetDelay = -1;
                    }
                }
                // Decodes the raw notification into a channel sample before any scaling.
                HM.Beckhoff.BeckhoffSample sample = AdsManager.GetWiredBeckhoffSample(e);
                // scaling, occur onnly for temperature channel, 
                ConfiguredSettings settings = SampleSettingsManager.GetSettings(_currentPlace, sample.ChannelNumber);
                // Conversion runs only for channels whose settings ask for it, and only when the
                // PLC did not already report overflow, underflow or missing CJC.
                if (settings.NeedsTempConversion
                    && sample.Temperature != DataAquisitionConstants.TemperatureOverflowValue
                    && sample.Temperature != DataAquisitionConstants.TemperatureUnderflowValue
                    && sample.Temperature != DataAquisitionConstants.TemperatureNoCJC)
                {

                    // The converter is shared, so it is reconfigured from each channel's settings
                    // before every conversion.
                    _tempConverter.CjCompensation = settings.CjEnabled;
                    _tempConverter.TempUnit = settings.TempUnit == HM.Enums.TemperatureModeEnum.Celsius ? TempUnit.Celsius : TempUnit.Fahrenheit;
                    _tempConverter.ThermoType = TemperatureScaleConverter.ConvertToThermoType(settings.ThermoCoupleType,
                                                                       settings.TemperatureScale);
                    // The voltage is multiplied by 1,000,000 before conversion, e.g. 0.0041
                    // becomes 4100. The stored CJC temperature is passed along.
                    sample.Temperature = _tempConverter.ConvertToTemp(sample.Voltage * 1000 * 1000, _cjcDegreesC);
                    // Results beyond ±1,000,000 become sentinels: double.MinValue becomes
                    // underflow, double.MaxValue becomes overflow, and anything else becomes
                    // underflow.
                    if (sample.Temperature > 1000000 || sample.Temperature < -1000000)
                    {
                        if (sample.Temperature == double.MinValue) sample.Temperature = DataAquisitionConstants.TemperatureUnderflowValue;
                        else if (sample.Temperature == double.MaxValue) sample.Temperature = DataAquisitionConstants.TemperatureOverflowValue;
                        else sample.Temperature = DataAquisitionConstants.TemperatureUnderflowValue;
                    }
                    else
                    {
                        // correction by calibration
                        var idx = sample.ChannelNumber;
                        // Channels 2 and 3 map to indices 0 and 1, matching GetTempOffset's
                        // layout; for example, channel 3 uses _tempOffset[1].
                        if (idx > 1) //correction fpr other place, orelse index out of range
                            idx = idx - 2;
                        var offset = _tempOffset[idx];
                        // A NaN offset leaves the converted temperature unchanged.
                        if (!Double.IsNaN(offset))
                            sample.Temperature += offset;
                    }
                }
                // The sample is queued first, so the merge attempt can include the sample that
                // just arrived.
                AddSampleToQueue(sample);
                // A merge therefore happens on arrival of the last channel sample carrying a
                // matching timestamp.
                MergeSamples();
            }
            else if (_bathLevelIdentifier == e.NotificationHandle)
            {
                // The bath-level branch acts on changes in both directions, and it stores the new
                // state even when processing fails.
                bool currentState = AdsManager.ReadBoolean(e);

                if (currentState != _bathLevelFound)
                {
                    MlgLogger.Instance.WriteLogEntryAssync("Received notification for BathLevel TMP", CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);

                    // The array index here is "0" for Place1 and "1" otherwise. The raw integer is
                    // divided by 1000, e.g. 1234 becomes 1.234.
                    double temp = (int)AdsManager.ReadAny(_portNumber, string.Format(".OUT_Bath_Level_Temp[{0}]", _currentPlace == Places.Place1 ? "0" : "1"), typeof(int)) / Math.Pow(10, 3);


                    // The stored temperature is null when the flag went false.
                    BathLevelHelper.SetValue(_currentPlace, currentState == false ? null : (double?)temp);

                    MlgOperationArgumentBathLevelDetected arg = new MlgOperationArgumentBathLevelDetected
                    {
                        Place = CurrentPlace,
                        Detected = currentState,
                        Temperature = temp,
                        TemperatureMode = SystemConfigurator.Instance.GetCurrentTemperatureMode().Unit.Abbreviation
                    };
                    // The raw temperature is sent even when the flag went false.
                    MlgClientManager.Instance.Execute(arg);

                    // A failure while reading the timestamp or raising the event is logged and
                    // does not stop the state update below.
                    try
                    {
                        //try to find time marker for the external event
                        //note: timestamp is recorded on the PLC before raising the notification event!
                        TimingInfo ti = AdsManager.ReadTimingInfo(_portNumber, string.Format(".OUT_Bath_Level_Timestamp[{0}]", (int)CurrentPlace));
                        MlgLogger.Instance.WriteLogEntryAssync(String.Format("Received notification for BathLevel Temp (Timestamp={0}|TimestampTicks={1}|SampleTime={2})", ti?.Timestamp, ti?.Timestamp.Ticks ?? 0, ti?.SampleTime),
                            CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);

                        // An external event is raised only when timing info was found.
                        if (ti != null)
                        {
                            ExternalEvent eventObj = new ExternalEvent()
                            {
                                EventType = HM.Enums.ExternalEventType.BathLevel,
                                Timestamp = ti.Timestamp,
                                CustomInformation = new System.Dynamic.ExpandoObject()
                            };
                            ((dynamic)eventObj.CustomInformation).SampleTime = ti.SampleTime;
                            Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.ExternalEventOccured(CurrentPlace, eventObj);
                        }
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Error while processing BathLevel Temperature notification", CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);
                    }
                }

                // Recorded unconditionally, so the same state does not trigger twice in a row.
                _bathLevelFound = currentState;
            }

            else if (_bathLevelEmfRealTimeIdentifier == e.NotificationHandle)
            {
                // Only a false-to-true change raises an event; a change back to false is just
                // recorded. If ReadTimingInfo returns null, ti.Timestamp throws, and the catch
                // logs it without raising an event.
                bool currentState = AdsManager.ReadBoolean(e);

                if (currentState != _bathLevelEmfRealTimeFound
                    && currentState == true)
                {
                    try
                    {
                        //try to find time marker for the external event
                        //note: timestamp is recorded on the PLC before raising the notification event!
                        TimingInfo ti = AdsManager.ReadTimingInfo(_portNumber, string.Format(".OUT_BATHLEVELEMF_REALTIME_RESULT[{0}]", (int)CurrentPlace));
                        MlgLogger.Instance.WriteLogEntryAssync(String.Format("Received notification for BathLevel EMF RealTime (Timestamp={0}|TimestampTicks={1}|SampleTime={2})", ti?.Timestamp, ti?.Timestamp.Ticks ?? 0, ti?.SampleTime),
                            CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);

                        ExternalEvent eventObj = new ExternalEvent()
                        {
                            EventType = HM.Enums.ExternalEventType.BathLevelEmfRealTime,
                            Timestamp = ti.Timestamp,
                            CustomInformation = new System.Dynamic.ExpandoObject()
                        };
                        ((dynamic)eventObj.CustomInformation).SampleTime = ti.SampleTime;
                        Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.ExternalEventOccured(CurrentPlace, eventObj);
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Error while processing EMF RealTime notification", CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);
                    }
                }
                // Stored after processing, so a later false resets the branch for the next rising
                // edge.
                _bathLevelEmfRealTimeFound = currentState;
            }
            else if (_bathLevelEmfPostCalcIdentifier == e.NotificationHandle)
            {
                // Same rising-edge handling as the real-time branch, reading the post-calculation
                // result variable.
                bool currentState = AdsManager.ReadBoolean(e);

                if (currentState != _bathLevelEmfPostCalcFound
                    && currentState == true)
                {
                    try
                    {
                        //try to find time marker for the external event
                        //note: timestamp is recorded on the PLC before raising the notification event!
                        TimingInfo ti = AdsManager.ReadTimingInfo(_portNumber, string.Format(".OUT_BATHLEVELEMF_POSTCALC_RESULT[{0}]", (int)CurrentPlace));
                        MlgLogger.Instance.WriteLogEntryAssync(String.Format("Received notification for BathLevel EMF PostCalculation (Timestamp={0}|TimestampTicks={1}|SampleTime={2})", ti?.Timestamp, ti?.Timestamp.Ticks ?? 0, ti?.SampleTime),
                            CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);

                        ExternalEvent eventObj = new ExternalEvent()
                        {
                            EventType = HM.Enums.ExternalEventType.BathLevelEmfPostCalc,
                            Timestamp = ti.Timestamp,
                            CustomInformation = new System.Dynamic.ExpandoObject()
                        };
                        ((dynamic)eventObj.CustomInformation).SampleTime = ti.SampleTime;
                        Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.ExternalEventOccured(CurrentPlace, eventObj);
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Error while processing EMF PostCalculation notification", CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);
                    }
                }
                // Stored after processing, so a later false resets the branch for the next rising
                // edge.
                _bathLevelEmfPostCalcFound = currentState;
            }
            else if (_bathLevelEmfEmfOnlyIdentifier == e.NotificationHandle)
            {
                // Same rising-edge handling, reading the EMF-only result variable.
                bool currentState = AdsManager.ReadBoolean(e);

                if (currentState != _bathLevelEmfEmfOnlyFound
                    && currentState == true)
                {
                    try
                    {
                        //try to find time marker for the external event
                        //note: timestamp is recorded on the PLC before raising the notification event!
                        TimingInfo ti = AdsManager.ReadTimingInfo(_portNumber, string.Format(".OUT_BATHLEVELEMF_EMFONLY_RESULT[{0}]", (int)CurrentPlace));
                        MlgLogger.Instance.WriteLogEntryAssync(String.Format("Received notification for BathLevel EMF (Emf only Q2) (Timestamp={0}|TimestampTicks={1}|SampleTime={2})", ti?.Timestamp, ti?.Timestamp.Ticks ?? 0, ti?.SampleTime),
                            CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);

                        ExternalEvent eventObj = new ExternalEvent()
                        {
                            EventType = HM.Enums.ExternalEventType.BathLevelEmf_EmfOnly,
                            Timestamp = ti.Timestamp,
                            CustomInformation = new System.Dynamic.ExpandoObject()
                        };
                        ((dynamic)eventObj.CustomInformation).SampleTime = ti.SampleTime;
                        Cynerix.MultilabGlobal.Service.Instrument.Instrument.Instrument.Instance.ExternalEventOccured(CurrentPlace, eventObj);
                    }
                    catch (Exception ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Error while processing 'EMF only' notification", CategorySource.Instrument, TraceEventType.Information, InstrumentPriorityFilter.Notification);
                    }
                }
                // Stored after processing, so a later false resets the branch for the next rising
                // edge.
                _bathLevelEmfEmfOnlyFound = currentState;

            }
        }
    }
}
