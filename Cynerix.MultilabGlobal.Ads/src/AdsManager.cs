/*
 * Wraps TwinCAT ADS access to Beckhoff PLCs behind static methods keyed by server port, and
 * optionally by an AMS net id, and parses the raw byte buffers the PLC returns into sample,
 * position and timing objects. Clients come from the ClientFactory singleton. Variable handles,
 * device notification handles and wrapped notification handlers are cached per port in three
 * static dictionaries, so that CloseClientConnection can delete or unsubscribe them before the
 * client is closed. Name-based reads and writes go through CreateVariableHandle, so a handle is
 * created once per port and name and then reused. Notification payloads are parsed by helpers that
 * rewind the event's DataStream to position 0 and read little-endian fields in a fixed order that
 * must match the PLC layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Ads.Constants;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Ads.SampleBufferParsers;
using Cynerix.MultilabGlobal.Ads.SampleBufferParsers.Converter;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.General.Utils;
using Cynerix.iM2.Logging;
using TwinCAT.Ads;

namespace Cynerix.MultilabGlobal.Ads
{
    /// <summary>
    /// All state is static and shared by every caller. The three dictionaries below are filled
    /// lazily on first use of a port. Entries leave only through RemoveVariableHandle,
    /// RemoveAdsNotification, CloseClientConnection or CloseAllBeckhoffCommunication.
    /// </summary>
    public static class AdsManager
    {
        /// <summary>
        /// Samples are coming at a cycle time of 5 ms - delay: 0 ms
        /// Cycle time config: 16 Instrument samples * 5ms * 185 gives currently
        /// a PLC buffer length of 14800 bytes 
        /// </summary>
        private const int BeckhoffSampleLength = 185;
        /// <summary>
        /// 5000 samples of 27 bytes each
        /// </summary>
        private const int DDLBufferLength = 5000;
        /// <summary>
        /// Maps a server port to a map from fully qualified variable name to the handle the PLC
        /// returned. CreateVariableHandle reads and fills it; RemoveVariableHandle and the close
        /// methods empty it.
        /// </summary>
        private static SerializableDictionary<int, SerializableDictionary<String, int>> _variableHandles = new SerializableDictionary<int, SerializableDictionary<string, int>>();
        /// <summary>
        /// Per port, every handle returned by either AddDeviceNotification overload, in
        /// registration order, so that CloseClientConnection can delete each one on the PLC.
        /// </summary>
        private static SerializableDictionary<int, Collection<int>> _deviceNotifications = new SerializableDictionary<int, Collection<int>>();
        /// <summary>
        /// Per port, every wrapper delegate created by AdsNotification. RemoveAdsNotification only
        /// unsubscribes a wrapper that is still listed here.
        /// </summary>
        private static SerializableDictionary<int, Collection<AdsNotificationEventHandler>> _notificationHandlers = new SerializableDictionary<int, Collection<AdsNotificationEventHandler>>();

        /// <summary>
        /// Signature callers pass to AdsNotification. It receives NotificationEventArgs built from
        /// the TwinCAT event data rather than the TwinCAT arguments themselves.
        /// </summary>
        public delegate void NotificationHandler(object sender, NotificationEventArgs e);

        /// <summary>
        /// Number of channel slots in a wireless PLC record. GetWirelessInstrumentSample reads this
        /// many values for each of voltage, temperature, resistance and settings.
        /// </summary>
        private const int _nrOfChannels = 4;

        /// <summary>
        /// Returns the client the ClientFactory singleton holds for this port. Every port-only
        /// method in this class reaches the PLC through here.
        /// </summary>
        public static TcAdsClient GetBeckhoffClientChannel(int serverPort)
        {
            return ClientFactory.Instance.RetrieveClient(serverPort);
        }

        /// <summary>
        /// Same as the port-only overload, but for the device whose AMS net id is given as raw
        /// bytes and converted with AmsNetId.
        /// </summary>
        public static TcAdsClient GetBeckhoffClientChannel(byte[] netId, int serverPort)
        {
            return ClientFactory.Instance.RetrieveClient(new AmsNetId(netId), serverPort);
        }
        

        /// <summary>
        /// Calls RetrieveClient only for its side effect and discards the client it returns.
        /// </summary>
        public static void CreateBeckhoffClientChannel(int serverPort)
        {
            ClientFactory.Instance.RetrieveClient(serverPort);
        }

        /// <summary>
        /// This method creates a variable handle for a Beckhoff buffer variable on the given serverPort
        /// All created variable handles are cached and reused.
        /// Caching is done per serverPort, i.e. the port on which the TcAdsServer is listening
        /// </summary>
        /// <param name="serverPort">
        /// The Port on which the variable handle is being registered.
        /// </param>
        /// <param name="variableName">
        /// Fully qualified name of the variable.
        /// </param>
        /// <returns></returns>
        public static Int32 CreateVariableHandle(int serverPort, String variableName)
        {
            // The first call for a port creates that port's empty name map, so the lookups below
            // never miss the outer key.
            if (!_variableHandles.ContainsKey(serverPort))
            {
                _variableHandles.Add(serverPort, new SerializableDictionary<string, int>());
            }

            // A cached handle is returned without contacting the PLC. The entry is dropped only by
            // RemoveVariableHandle or a close.
            if (_variableHandles[serverPort].ContainsKey(variableName))
            {
                return _variableHandles[serverPort][variableName];
            }

            // Reached only on a cache miss. If the PLC call throws, nothing is added to the cache
            // and the exception propagates to the caller.
            Int32 variableHandle = GetBeckhoffClientChannel(serverPort).CreateVariableHandle(variableName);
            _variableHandles[serverPort].Add(variableName, variableHandle);
            return variableHandle;
        }

        /// <summary>
        /// Registers a name-based device notification that fills a fresh stream of streamLength
        /// bytes. The handle is recorded under the port and returned.
        /// </summary>
        public static Int32 AddDeviceNotification(int serverPort, String variableName, int streamLength,
            TransferMode transferMode, Int32 cycleTime, Int32 maxDelay, Type returnType)
        {
            // Each registration gets its own stream, which is handed to the client for this
            // notification.
            AdsStream stream = new AdsStream(streamLength);
            Int32 notificationHandle = -1;
            // Maps the local TransferMode onto AdsTransMode. For any other value, no notification
            // is registered and the handle stays -1.
            switch (transferMode)
            {
                case TransferMode.Cyclic:
                    notificationHandle = GetBeckhoffClientChannel(serverPort).AddDeviceNotification(variableName, stream, AdsTransMode.Cyclic, cycleTime, maxDelay, returnType);
                    break;
                case TransferMode.OnChange:
                    notificationHandle = GetBeckhoffClientChannel(serverPort).AddDeviceNotification(variableName, stream, AdsTransMode.OnChange, cycleTime, maxDelay, returnType);
                    break;
            }

            if (!_deviceNotifications.ContainsKey(serverPort))
            {
                _deviceNotifications.Add(serverPort, new Collection<Int32>());
            }
            _deviceNotifications[serverPort].Add(notificationHandle);

            return notificationHandle;
        }

        /// <summary>
        /// Same as the name-based overload, but addresses the value by index group and offset;
        /// returnType defaults to null.
        /// </summary>
        public static Int32 AddDeviceNotification(int serverPort, long indexGroup, long indexOffset, int streamLength,
            TransferMode transferMode, Int32 cycleTime, Int32 maxDelay, Type returnType = null)
        {
            AdsStream stream = new AdsStream(streamLength);
            Int32 notificationHandle = -1;
            switch (transferMode)
            {
                case TransferMode.Cyclic:
                    notificationHandle = GetBeckhoffClientChannel(serverPort).AddDeviceNotification(indexGroup, indexOffset, stream, AdsTransMode.Cyclic, cycleTime, maxDelay, returnType);
                    break;
                case TransferMode.OnChange:
                    notificationHandle = GetBeckhoffClientChannel(serverPort).AddDeviceNotification(indexGroup, indexOffset, stream, AdsTransMode.OnChange, cycleTime, maxDelay, returnType);
                    break;
            }
            if (!_deviceNotifications.ContainsKey(serverPort))
            {
                _deviceNotifications.Add(serverPort, new Collection<int>());
            }
            _deviceNotifications[serverPort].Add(notificationHandle);

            return notificationHandle;
        }

        /// <summary>
        /// Subscribes a wrapper to the port client's AdsNotification event; the wrapper rebuilds
        /// the TwinCAT event data as NotificationEventArgs and forwards it to handler. The wrapper
        /// is returned because it, not handler, is what RemoveAdsNotification needs to unsubscribe.
        /// Calling this twice with the same handler subscribes two separate wrappers.
        /// </summary>
        public static AdsNotificationEventHandler AdsNotification(int serverPort, NotificationHandler handler)
        {
            AdsNotificationEventHandler onAdsNotification = (sender, e) =>
            {
                // The handler receives the same DataStream object the client filled. The parsing
                // helpers below rewind it before reading.
                handler.Invoke(sender, new NotificationEventArgs(e.TimeStamp, e.UserData, e.NotificationHandle, e.Length, e.DataStream));
            };
            GetBeckhoffClientChannel(serverPort).AdsNotification += onAdsNotification;

            if (!_notificationHandlers.ContainsKey(serverPort))
            {
                _notificationHandlers.Add(serverPort, new Collection<AdsNotificationEventHandler>());
            }
            // Recorded so that CloseClientConnection can unsubscribe every wrapper before the
            // client is closed.
            _notificationHandlers[serverPort].Add(onAdsNotification);
            return onAdsNotification;
        }

        /// <summary>
        /// Unsubscribes a wrapper that AdsNotification returned, unless the port's connection was closed since.
        /// </summary>
        public static void RemoveAdsNotification(int serverPort, AdsNotificationEventHandler onAdsNotification)
        {
            // Remove returns false for a wrapper that is not listed, such as one removed earlier
            // or one cleared by a close. In that case the client is not fetched at all.
            if (_notificationHandlers.ContainsKey(serverPort) && _notificationHandlers[serverPort].Remove(onAdsNotification))
            {
                GetBeckhoffClientChannel(serverPort).AdsNotification -= onAdsNotification;
            }
        }

        /// <summary>
        /// Tears down one port in a fixed order: delete the cached variable handles, then the
        /// device notifications, then unsubscribe the wrappers, and finally drop the cache entries
        /// and close the client. Each PLC call has its own try, so a failing handle is logged and
        /// the remaining ones are still attempted.
        /// </summary>
        public static void CloseClientConnection(int serverPort)
        {
            try
            {
                if (_variableHandles.ContainsKey(serverPort))
                {
                    foreach (Int32 variableHandle in _variableHandles[serverPort].Values)
                    {
                        try
                        {
                            GetBeckhoffClientChannel(serverPort).DeleteVariableHandle(variableHandle);
                        }
                        catch (Exception e)
                        {
                            MlgLogger.Instance.WriteLogEntryAssync(e,string.Format("Delete variable handle id {0} on port {1} failed.", variableHandle.ToString(), serverPort.ToString()), TraceEventType.Error);
                        }
                    }
                }

                if (_deviceNotifications.ContainsKey(serverPort))
                {
                    foreach (Int32 notificationHandle in _deviceNotifications[serverPort])
                    {
                        try
                        {
                            GetBeckhoffClientChannel(serverPort).DeleteDeviceNotification(notificationHandle);
                        }
                        catch (Exception e)
                        {
                            MlgLogger.Instance.WriteLogEntryAssync(e,string.Format("Delete device notification id {0} on port {1} failed.", notificationHandle.ToString(), serverPort.ToString()), TraceEventType.Error);
                        }
                    }
                }

                if (_notificationHandlers.ContainsKey(serverPort))
                {
                    foreach (AdsNotificationEventHandler eventHandler in _notificationHandlers[serverPort])
                    {
                        try
                        {
                            GetBeckhoffClientChannel(serverPort).AdsNotification -= eventHandler;
                        }
                        catch (Exception e)
                        {
                            MlgLogger.Instance.WriteLogEntryAssync(e,"Remove ads notification handler failed.", TraceEventType.Error);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Catches anything thrown outside the per-item tries, such as failing to fetch the
                // client, and only logs it.
                MlgLogger.Instance.WriteLogEntryAssync(e, "Ads manager close client connection exception:");
            }
            finally
            {
                // Runs even after an exception, so the caches for this port are always emptied and
                // the client is closed. Later calls for the port fill the caches again from
                // scratch.
                _variableHandles.Remove(serverPort);
                _deviceNotifications.Remove(serverPort);
                _notificationHandlers.Remove(serverPort);
                ClientFactory.Instance.CloseClient(serverPort);
            }
        }

        /// <summary>
        /// Closes every client through the factory first, then clears all three caches without
        /// deleting handles or notifications one by one.
        /// </summary>
        public static void CloseAllBeckhoffCommunication()
        {
            ClientFactory.Instance.CloseAllConnections();
            _deviceNotifications.Clear();
            _notificationHandlers.Clear();
            _variableHandles.Clear();
        }

        /// <summary>
        /// Looks up handleId in both the variable handle cache and the device notification list of
        /// the port, and deletes it from whichever holds it. A value present in both is deleted in
        /// both; a value in neither is ignored.
        /// </summary>
        public static void RemoveVariableHandle(int serverPort, int handleId)
        {
            if (_variableHandles.ContainsKey(serverPort) && _variableHandles[serverPort].ContainsValue(handleId))
            {
                // The handle is deleted on the PLC and dropped from the cache, so a later
                // CreateVariableHandle for the same name creates a new one.
                GetBeckhoffClientChannel(serverPort).DeleteVariableHandle(handleId);
                // Every name mapped to handleId is collected with ToList before removal, because a
                // dictionary cannot be modified while it is being enumerated.
                foreach (string name in _variableHandles[serverPort].Where(kv => kv.Value == handleId).Select(kv => kv.Key).ToList())
                {
                    _variableHandles[serverPort].Remove(name);
                }
            }
            if (_deviceNotifications.ContainsKey(serverPort) && _deviceNotifications[serverPort].Contains(handleId))
            {
                // Deleted on the PLC first. If that call throws, the handle stays in the list.
                GetBeckhoffClientChannel(serverPort).DeleteDeviceNotification(handleId);
                _deviceNotifications[serverPort].Remove(handleId);
            }
        }

        /// <summary>
        /// Rewinds the notification stream and returns its first length bytes. Fewer bytes come
        /// back if the stream is shorter than length.
        /// </summary>
        public static byte[] GetBytes(NotificationEventArgs eventArgs, Int32 length)
        {
            eventArgs.DataStream.Position = 0;
            return new AdsBinaryReader(eventArgs.DataStream).ReadBytes(length);
        }

        /// <summary>
        /// Parses one wired sample from a notification. Fields are read in the order channel,
        /// timestamp, resistance, temperature, voltage, state, a skipped bool and settings; all are
        /// Int32 except the last two. Temperature is scaled by 1/1000 and voltage by 1/10^8, so a
        /// raw voltage of 2500000 gives 0.025. The parsed values are logged at Information level
        /// before returning.
        /// </summary>
        public static BeckhoffSample GetWiredBeckhoffSample(NotificationEventArgs eventArgs)
        {
            eventArgs.DataStream.Position = 0;
            AdsBinaryReader binReader = new AdsBinaryReader(eventArgs.DataStream);

            BeckhoffSample instrumentSample = new BeckhoffSample();

            instrumentSample.ChannelNumber = binReader.ReadInt32();
            instrumentSample.Timestamp = binReader.ReadInt32();
            instrumentSample.Resistance = binReader.ReadInt32();
            instrumentSample.Temperature = binReader.ReadInt32() / Math.Pow(10, 3);
            instrumentSample.Voltage = binReader.ReadInt32() / Math.Pow(10, 8);
            instrumentSample.State = (Cynerix.MultilabGlobal.Service.General.State.TmpSampleState)binReader.ReadInt32();
            // IsValid is false only when voltage, temperature and resistance all equal their
            // scaled InstrumentSample invalid markers. A single differing value makes the sample
            // valid.
            instrumentSample.IsValid = instrumentSample.Voltage !=
                                       InstrumentSample.SampleInvalidForVoltage / Math.Pow(10, 8) ||
                                       instrumentSample.Temperature !=
                                       InstrumentSample.SampleInvalidForTemperature / Math.Pow(10, 3) ||
                                       instrumentSample.Resistance != InstrumentSample.SampleInvalidForResistance;
            // This bool is read only to advance the stream to Settings. Unlike in
            // GetWiredDDLSamples, validity here comes from the marker comparison above.
            binReader.ReadBoolean();
            instrumentSample.Settings = binReader.ReadUInt16();

            // Log a wired sample sample for reference
            var message = string.Format(
                "Wired Sample received;Timestamp;{0};Channel;{1};V;{2};T;{3};R;{4}",
                instrumentSample.Timestamp.ToString(),
                instrumentSample.ChannelNumber.ToString(),
                instrumentSample.Voltage.ToString(),
                instrumentSample.Temperature.ToString(),
                instrumentSample.Resistance.ToString());
            MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Wireless, TraceEventType.Information);

            return instrumentSample;
        }

        /// <summary>
        /// Rewinds the notification stream and parses a single lance position record from its
        /// start.
        /// </summary>
        public static LancePosition GetLancePosition(NotificationEventArgs args)
        {
            args.DataStream.Position = 0;
            return GetLancePosition(new AdsBinaryReader(args.DataStream));
        }

        /// <summary>
        /// Reads one 24-byte record: a 16-byte time made of Int16 fields, followed by an 8-byte
        /// double position. The time fields are year, month, a two-byte field that is skipped, day,
        /// hour, minute, second and millisecond, matching the offsets ConvertToDateTime uses.
        /// </summary>
        public static LancePosition GetLancePosition(BinaryReader reader)
        {

            Int16 year = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 month = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            // Reads four bytes and takes the Int16 at offset 2, which consumes the skipped field
            // and the day together.
            Int16 day = BitConverter.ToInt16(reader.ReadBytes(4), 2);
            Int16 hour = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 minute = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 second = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 millisecond = BitConverter.ToInt16(reader.ReadBytes(2), 0);

            DateTime lastUpdate = DateTime.MinValue;
            // A time the DateTime constructor rejects, such as month 0, becomes DateTime.MinValue
            // instead of throwing. The position is still read, so the stream stays aligned for the
            // next record.
            try
            {
                lastUpdate = new DateTime(year, month, day, hour, minute, second, millisecond);
            }
            catch
            {
                lastUpdate = DateTime.MinValue;
            }

            return new LancePosition(lastUpdate, reader.ReadDouble());
        }

        /// <summary>
        /// Reads the PLC buffer variable on Plc_Port_1 through the cached handle as 2000 lance
        /// position records. Each record's time is converted to ticks, and
        /// LancePositionInterpolation interpolates the position at timeStamp. Returns NaN when
        /// Interpolate gives null.
        /// </summary>
        public static Double GetLancePosition(string variableName, DateTime timeStamp)
        {
            List<LancePosition> samples = new List<LancePosition>();

            // Sized for 2000 records of 24 bytes each: 16 bytes of time plus an 8-byte double.
            AdsStream stream = new AdsStream(2000 * 24);
            Int32 handle = CreateVariableHandle(PortNumbers.Plc_Port_1, variableName);
            ClientFactory.Instance.RetrieveClient(PortNumbers.Plc_Port_1).Read(handle, stream);
            BinaryReader reader = new BinaryReader(stream);

            stream.Position = 0;
            // All 2000 records are parsed. Entries whose time failed to parse carry
            // DateTime.MinValue and go to the interpolation like any other entry.
            for (int i = 0; i < 2000; i++)
            {
                var lancePosition = GetLancePosition(reader);
                samples.Add(lancePosition);
            }


            LancePositionInfo[] infos =
                samples.Select(lp => new LancePositionInfo(lp.Timestamp.Ticks, lp.Position)).ToArray();

            LancePositionInterpolation interpolation = new LancePositionInterpolation(infos);
               LancePositionInfo result = interpolation.Interpolate(timeStamp);

            // When the configuration flag is set, writes the requested tick count, the result and
            // every buffer entry as semicolon-separated lines to a CSV file named after the
            // current time, to the second. Any failure is swallowed, so the diagnostics never
            // change the returned value.
            if (ConfigurationFile.readBool("LogDiagnosticLancePositionInterpolation", false))
            {
                try
                {
                    // result may be null here, which leaves the Result column empty.
                    var resultLines = new List<string>() { "Timestamp;Result", $"{timeStamp.Ticks};{result?.Position}", "" };

                    resultLines.Add("Plc buffer data");
                    resultLines.Add("Timestamp;LancePosition");
                    string[] infoLines = infos.Select(lp => $"{lp.Timestamp};{lp.Position}").ToArray();

                    resultLines.AddRange(infoLines);

                    string path = @"C:\Temp\InterpolationData\";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string filename = $"LancePositionData_{DateTime.Now:yyyyMMdd_HHmmss}.csv";
                    File.WriteAllLines(Path.Combine(path, filename), resultLines);
                }
                catch { /* nothing to do */ }
            }
            return result != null ? result.Position : double.NaN;
        }
        /// <summary>
        /// Returns all contained and valid samples in the given DDLSampleBuffer
        /// </summary>
        /// <see cref="Resources/Beckhoff/psfDataTypes.TcDUT"/>
        /// <returns>Array of valid samples</returns>
        public static List<Sample> GetWiredDDLSamples(Places place, double lastIndex)
        {
            // key is the decimal count of the 0.004 index step. It is used below to round each sum
            // so that repeated floating-point additions do not drift.
            int key = Service.General.Utils.Utils.CalculateNumberOfDecimals(0.004);

            List<Sample> returnList = new List<Sample>();
            List<BeckhoffSample> beckhoffSampleList = new List<BeckhoffSample>();

            // Each loop pass below consumes 27 bytes: six Int32, one bool and one UInt16, so the
            // stream holds exactly DDLBufferLength records.
            AdsStream stream = new AdsStream(27 * DDLBufferLength);
            BinaryReader reader = new BinaryReader(stream);
            
            var variableHandle = -1;
            // Places.Place1 reads the PLACE1 buffer; every other Places value reads the PLACE2
            // buffer.
            if (place == Places.Place1)
            {
                variableHandle = CreateVariableHandle(PortNumbers.Plc_Port_1, ".OUT_DDL_BUFFER_PLACE1");
            }
            else
            {
                variableHandle = CreateVariableHandle(PortNumbers.Plc_Port_1, ".OUT_DDL_BUFFER_PLACE2");
            }
            
            // Reads the whole buffer into the fixed-size stream, through the cached handle on
            // Plc_Port_1.
            ClientFactory.Instance.RetrieveClient(PortNumbers.Plc_Port_1).Read(variableHandle, stream);
            
            stream.Position = 0;
            try
            {
                // At most DDLBufferLength records are parsed. An EndOfStreamException ends parsing
                // early but keeps the records already read, so the pairing below runs on the
                // partial list.
                for (int i = 0; i < DDLBufferLength; i++)
                {
                    if (stream.Position >=  stream.Length)
                    {
                        break;
                    }
                    BeckhoffSample instrumentSample = new BeckhoffSample();
                    instrumentSample.ChannelNumber = reader.ReadInt32();
                    instrumentSample.Timestamp = reader.ReadInt32();
                    instrumentSample.Resistance = reader.ReadInt32();
                    instrumentSample.Temperature = reader.ReadInt32() / Math.Pow(10, 3);
                    instrumentSample.Voltage = reader.ReadInt32() / Math.Pow(10, 8);
                    instrumentSample.State = (Cynerix.MultilabGlobal.Service.General.State.TmpSampleState) reader.ReadInt32();
                    // Unlike in GetWiredBeckhoffSample, validity here is taken directly from the
                    // bool the PLC sends.
                    instrumentSample.IsValid = reader.ReadBoolean();
                    instrumentSample.Settings = reader.ReadUInt16();

                    beckhoffSampleList.Add(instrumentSample);
                }
            }
            catch (EndOfStreamException exp)
            {
                MlgLogger.Instance.WriteLogEntryAssync(exp, "Getting DDL samples", TraceEventType.Error, priorityFilter: PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
            }

            double curIndex = 0;
            int remainingDDLSamples = 0;
            // Channel 0 records drive the output, in buffer order. Each one is paired with the
            // first channel 1 record that has the same Timestamp, and each output Sample gets an
            // index advanced by a fixed step of 0.004.
            foreach (BeckhoffSample sample in beckhoffSampleList.FindAll(b => b.ChannelNumber == 0))
            {
                Sample s = new Sample() {Timestamp = sample.Timestamp};
                DdlSampleValue ddlSampleValue = (DdlSampleValue)SampleValue.NewInstance(ChannelType.Ddl);
                // For example, a channel 0 Voltage of 0.055 gives a Value of 0.5, while Voltage
                // and VoltageValue keep 0.055. The channel 1 companion keeps its raw voltage as
                // Value.
                ddlSampleValue.Value = (sample.Voltage / 110.0) * 1000;
                ddlSampleValue.Voltage = sample.Voltage;
                ddlSampleValue.VoltageValue = sample.Voltage;
                ddlSampleValue.ChannelIsValid = true;
                s.Values.Add(ddlSampleValue);


                BeckhoffSample matchingSampleFromChannelOne =
                    beckhoffSampleList.Find(b => b.ChannelNumber == 1 && b.Timestamp == sample.Timestamp);
                
                // List.Find returns a default element when nothing matches, and a Timestamp of 0
                // is taken to mean no match. So a channel 0 sample at timestamp 0 never gets a
                // companion.
                if (matchingSampleFromChannelOne.Timestamp != 0)
                {

                    DdlSampleValue ddlCompanion = (DdlSampleValue)SampleValue.NewInstance(ChannelType.Ddl);
                    ddlCompanion.Value = matchingSampleFromChannelOne.Voltage;
                    ddlCompanion.Voltage = matchingSampleFromChannelOne.Voltage;
                    ddlCompanion.VoltageValue = matchingSampleFromChannelOne.Voltage;
                    ddlCompanion.ChannelIsValid = true;

                    s.Values.Add(ddlCompanion);
                }

                // The index advances by 0.004 per channel 0 sample, plus one extra 0.004 once per
                // 24 samples. Trace: samples 1 to 24 get 0.004 to 0.096. At sample 25,
                // remainingDDLSamples is 24, so the index goes to 0.100 and then 0.104, and the
                // counter restarts at 1. Sample 49 takes the next extra step.
                curIndex = Math.Round((curIndex + 0.004), key);
                
                if (remainingDDLSamples == 24)
                {
                    curIndex = Math.Round((curIndex + 0.004), key);
                    remainingDDLSamples = 0;
                }
                remainingDDLSamples++;
                
                s.SampleIndex = curIndex;

                // The sample that reaches or passes lastIndex is not returned, so every returned
                // index is below lastIndex. A lastIndex at or below 0.004 gives an empty list.
                if (curIndex >= lastIndex)
                {
                    break;
                }

                // Parsing stops at the first channel 0 sample without a channel 1 companion; that
                // sample and every later one are dropped.
                if (s.Values.Count != 2)
                {
                    break;
                }

                returnList.Add(s);
            }

            return returnList;
        }


        /// <summary>
        /// Reads 2000 PLC structs from the bath level EMF buffer for the given place and parses and
        /// converts them with the bath level EMF parser and converter. It keeps only what
        /// TimeAwareSampleHelper.Filter returns for startTimestamp and endTimestamp.
        /// </summary>
        public static TimeAwareSample[] GetWiredBathLevelEmfSamples(Places place, long startTimestamp,
            long endTimestamp)
        {

            var bufferSize = TimeAwareSample.GetPlcStructSize() * 2000;
            // The array index in the variable name is the integer value of place, so the PLC array
            // must be indexed the same way as the Places enum.
            var bufferVariable = String.Format(".OUT_BATHLEVEL_EMF_BUFFER[{0}]", (int) place);

            var reader = new SampleBufferReader<TimeAwareSample>(new BathLevelEmfSampleParser(),
                new BathLevelEmfConverter());

            var samples = reader.Parse(PortNumbers.Plc_Port_1, bufferVariable, bufferSize)
                .ToArray();

            MlgLogger.Instance.WriteLogEntryAssync("Retrieving buffered samples", CategorySource.Beckhoff, TraceEventType.Information, PriorityFilter.Diagnostics);
            var filteredSamples = TimeAwareSampleHelper.Filter(samples, startTimestamp, endTimestamp);
            MlgLogger.Instance.WriteLogEntryAssync(String.Format("{0} samples retrieved", filteredSamples.Length), CategorySource.Beckhoff, TraceEventType.Information, PriorityFilter.Diagnostics);

            return filteredSamples;
        }

        /// <summary>
        /// Turns filtered samples into indexed Samples, starting from lastIndex with a 0.004 step.
        /// decimal holds 0.004 exactly, so the index arithmetic does not gather binary rounding
        /// error. How the index is applied to each sample is decided by ConvertAndIndexSamples.
        /// </summary>
        public static Sample[] IndexBathLevelEmfSamples(TimeAwareSample[] samples, double lastIndex)
        {
            const decimal indexInterval = 0.004m;
            decimal indexOffset = (decimal) lastIndex;

            var reader = new SampleBufferReader<TimeAwareSample>(new BathLevelEmfSampleParser(),
                new BathLevelEmfConverter());
            var indexedSamples = reader.ConvertAndIndexSamples(samples, indexOffset, indexInterval);
            MlgLogger.Instance.WriteLogEntryAssync(String.Format("{0} samples converted and indexed", indexedSamples.Length), CategorySource.Beckhoff, TraceEventType.Information, PriorityFilter.Diagnostics);
            return indexedSamples;
        }


        /// <summary>
        /// Parses one wireless record, 60 bytes in all: an Int32 timestamp, then four Int32
        /// voltages, four Int32 temperatures, four Int32 resistances and four UInt16 settings. All
        /// four channels are logged, but only the first two become InstrumentSampleValues.
        /// </summary>
        public static InstrumentSample GetWirelessInstrumentSample(NotificationEventArgs eventArgs)
        {
            eventArgs.DataStream.Position = 0;
            AdsBinaryReader binReader = new AdsBinaryReader(eventArgs.DataStream);

            var instrumentSample = new InstrumentSample();

            var timestamp = binReader.ReadInt32();

            double[] voltage = new double[_nrOfChannels];
            double[] tmp = new double[_nrOfChannels];
            double[] res = new double[_nrOfChannels];
            ushort[] setting = new ushort[_nrOfChannels];

            for (int i = 0; i < _nrOfChannels; i++)
            {
                // Scaled like the wired samples: voltage by 1/10^8 here, and temperature by 1/1000
                // below.
                voltage[i] = binReader.ReadInt32() / Math.Pow(10, 8);
            }
            for (int i = 0; i < _nrOfChannels; i++)
            {
                tmp[i] = binReader.ReadInt32() / Math.Pow(10, 3);
            }
            for (int i = 0; i < _nrOfChannels; i++)
            {
                res[i] = binReader.ReadInt32(); 
            }
            for (int i = 0; i < _nrOfChannels; i++)
            {
                setting[i] = binReader.ReadUInt16(); 
            }

            instrumentSample.Timestamp = timestamp;

            var message = String.Format(
                "Wireless Sample received;Timestamp;{0};V;{1};{2};{3};{4};T;{5};{6};{7};{8};R;{9};{10};{11};{12}",
                timestamp.ToString(),
                voltage[0].ToString(), voltage[1].ToString(), voltage[2].ToString(), voltage[3].ToString(),
                tmp[0].ToString(), tmp[1].ToString(), tmp[2].ToString(), tmp[3].ToString(),
                res[0].ToString(), res[1].ToString(), res[2].ToString(), res[3].ToString());

            // Log a complete wireless sample for reference
            MlgLogger.Instance.WriteLogEntryAssync(message, CategorySource.Wireless);

            // Only channels 0 and 1 become values. Channels 2 and 3 are read because later fields
            // follow them in the record, and they appear only in the log.
            for (int i = 0; i < 2; i++)
            {
                // Each value is valid unless all three readings match the invalid markers, as in
                // GetWiredBeckhoffSample. SystemConfigurator is queried for the temperature mode
                // once per value.
                instrumentSample.Values.Add(
                    new InstrumentSampleValue
                    {
                        Voltage = voltage[i],
                        Temperature = tmp[i],
                        Resistance = res[i],
                        IsValid =
                            voltage[i] != InstrumentSample.SampleInvalidForVoltage / Math.Pow(10, 8) ||
                            tmp[i] != InstrumentSample.SampleInvalidForTemperature / Math.Pow(10, 3) ||
                            res[i] != InstrumentSample.SampleInvalidForResistance,
                        Settings = setting[i],
                        TemperatureMode = Service.General.Utils.SystemConfigurator.Instance.GetCurrentTemperatureMode()
                    });
            }

            return instrumentSample;
        }

        /// <summary>
        /// The single-value readers below each rewind the notification stream and read one value
        /// from offset 0. A stream already read by another handler therefore still parses from the
        /// start.
        /// </summary>
        public static UInt64 ReadUInt64(NotificationEventArgs eventArgs)
        {
            eventArgs.DataStream.Position = 0;
            return new AdsBinaryReader(eventArgs.DataStream).ReadUInt64();
        }

        public static UInt32 ReadUInt32(NotificationEventArgs args)
        {
            args.DataStream.Position = 0;
            return new AdsBinaryReader(args.DataStream).ReadUInt32();
        }

        public static bool ReadBoolean(NotificationEventArgs args)
        {
            args.DataStream.Position = 0;
            return new AdsBinaryReader(args.DataStream).ReadBoolean();
        }

        public static int ReadInt32(NotificationEventArgs args)
        {
            args.DataStream.Position = 0;
            return new AdsBinaryReader(args.DataStream).ReadInt32();
        }

        public static ushort ReadUShort(NotificationEventArgs args)
        {
            args.DataStream.Position = 0;
            return new AdsBinaryReader(args.DataStream).ReadUInt16();
        }

        public static String ReadString(NotificationEventArgs eventArgs, int count)
        {
            eventArgs.DataStream.Position = 0;
            // Reads exactly count characters, so any trailing zero characters in the buffer are
            // kept in the returned string.
            return new string(new AdsBinaryReader(eventArgs.DataStream).ReadChars(count));
        }

        /// <summary>
        /// Index group and offset reads go straight to the client, without any variable handle.
        /// </summary>
        public static object ReadAny(int portNumber, long indexGroup, long offset, Type type)
        {
            return GetBeckhoffClientChannel(portNumber).ReadAny(indexGroup, offset, type);
        }

        public static object ReadAny(byte[] netId, int portNumber, long indexGroup, long offset, Type type)
        {
            return GetBeckhoffClientChannel(netId, portNumber).ReadAny(indexGroup, offset, type);
        }

        public static object ReadAny(byte[] netId, int portNumber, long indexGroup, long offset, Type type, int[] args)
        {
            return GetBeckhoffClientChannel(netId, portNumber).ReadAny(indexGroup, offset, type, args);
        }

        /// <summary>
        /// Reads length bytes at the index group and offset into a new stream and returns them
        /// through ReadPlcString.
        /// </summary>
        public static object ReadString(byte[] netId, int portNumber, long indexGroup, long offset, Type type,
            int length)
        {
            AdsStream stream = new AdsStream(length);
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            GetBeckhoffClientChannel(netId, portNumber).Read(indexGroup, offset, stream);
            return reader.ReadPlcString(length);
        }

        public static object ReadAny(int portNumber, long indexGroup, long offset, Type type, params int[] args)
        {
            return GetBeckhoffClientChannel(portNumber).ReadAny(indexGroup, offset, type, args);
        }

        /// <summary>
        /// Read any wrapper using variable handles
        /// </summary>
        /// <param name="portNumber">
        /// Server port at which the any value will be read
        /// </param>
        /// <param name="variableName">
        /// The name of the variable of which the value has to be fetched
        /// </param>
        /// <param name="type">
        /// the variable will be cast to this type in the cast
        /// all variables expected to be read are numeric so just using Int16, Int32, Int64 should probably suffice
        /// </param>
        /// <returns>
        /// Value of the variable
        /// </returns>
        public static object ReadAny(int portNumber, string variableName, Type type)
        {
            
            // The handle comes from the per-port cache, so only the first read of a name creates a
            // PLC handle.
            int handle = CreateVariableHandle(portNumber, variableName);
            return GetBeckhoffClientChannel(portNumber).ReadAny(handle, type);
        }

        /// <summary>
        /// Same cached-handle path, with args forwarded to the client's ReadAny.
        /// </summary>
        public static object ReadAny(int portNumber, string variableName, Type type, Int32[] args)
        {
            Int32 variableHandle = CreateVariableHandle(portNumber, variableName);
            return GetBeckhoffClientChannel(portNumber).ReadAny(variableHandle, type, args);
        }

        public static void WriteAny(int portNumber, long indexGroup, long offset, Object value)
        {
            GetBeckhoffClientChannel(portNumber).WriteAny(indexGroup, offset, value);
        }

        /// <summary>
        /// Writes a string through the cached handle; characters is forwarded to the client's
        /// WriteAny along with the value.
        /// </summary>
        public static void WriteAny(int portNumber, String variableName, string value, params int[] characters)
        {
            Int32 variableHandle = CreateVariableHandle(portNumber, variableName);
            GetBeckhoffClientChannel(portNumber).WriteAny(variableHandle, value, characters);
        }

        public static void WriteAny(byte[] netId, int portNumber, long indexGroup, long offset, Object value)
        {
            GetBeckhoffClientChannel(netId, portNumber).WriteAny(indexGroup, offset, value);
        }

        public static void WriteAny(byte[] netId, int portNumber, long indexGroup, long offset, Object value, Int32[] args)
        {
            GetBeckhoffClientChannel(netId, portNumber).WriteAny(indexGroup, offset, value, args);
        }

        /// <summary>
        /// Writes value through the cached handle for variableName, creating the handle on first
        /// use.
        /// </summary>
        public static void WriteAny(int portNumber, String variableName, Object value)
        {
            Int32 variableHandle = CreateVariableHandle(portNumber, variableName);
            GetBeckhoffClientChannel(portNumber).WriteAny(variableHandle, value);
        }

        /// <summary>
        /// Writes the ADS and the DevicesState of the System.
        /// This API allows you control the local computer as well as TwinCAT devices.
        /// Please note that certain states can only be set by the operating system and there may therefore not be allowed.
        /// The method throws an exception if the states assigned by you are not admissible.
        /// </summary>
        /// <param name="portNumber">Port address to write to</param>
        /// <param name="adsState">New AdsState</param>
        /// <param name="deviceState"> New DeviceState. 0 signifies that the DeviceState will not be changed.</param>
        public static void WriteControl(int portNumber, Int16 adsState, Int16 deviceState)
        {
            // The Int16 is widened to Int32 before the cast to AdsState; no range check is done
            // here.
            GetBeckhoffClientChannel(portNumber).WriteControl(new TwinCAT.Ads.StateInfo((TwinCAT.Ads.AdsState) (Int32) adsState, deviceState));
        }

        /// <summary>
        /// Writes the ADS and the DevicesState of the System.
        /// This API allows you control the local computer as well as TwinCAT devices.
        /// Please note that certain states can only be set by the operating system and there may therefore not be allowed.
        /// The method throws an exception if the states assigned by you are not admissible.
        /// </summary>
        /// <param name="portNumber">Port address to write to</param>
        /// <param name="adsState">New AdsState</param>
        /// <param name="deviceState"> New DeviceState. 0 signifies that the DeviceState will not be changed.</param>
        public static void WriteControl(int portNumber, Service.General.Enums.AdsState adsState, Int16 deviceState)
        {
            // Casts the enum to Int16 and reuses the overload above.
            WriteControl(portNumber, (Int16) adsState, deviceState);
        }

        /// <summary>
        /// This function reads the ADSstate and the device state from the target
        /// </summary>
        /// <param name="portNumber">Port address</param>
        /// <returns>StateInfo object containing adstate and devicestate</returns>
        public static StateInfo ReadState(int portNumber)
        {
            return new StateInfo(GetBeckhoffClientChannel(portNumber).ReadState());
        }

        /// <summary>
        /// This function reads the ADSstate and the device state from the target
        /// </summary>
        /// <param name="amsNetId">The net id of the parent bus</param>
        /// <param name="portNumber">Port address</param>
        /// <returns>StateInfo object containing adstate and devicestate</returns>
        public static StateInfo ReadState(byte[] amsNetId, int portNumber)
        {
            return new StateInfo(GetBeckhoffClientChannel(amsNetId, portNumber).ReadState());
        }
        
        /// <summary>
        /// Write BathLevelEMF Configuration to PLC
        /// </summary>
        /// <param name="portNumber"></param>
        /// <param name="variable"></param>
        /// <param name="riseDetectionTmpThreshold"></param>
        /// <param name="riseDetectionEmfThreshold"></param>
        /// <param name="riseDetectionTmpNrOfSamples"></param>
        /// <param name="riseDetectionEmfNrOfSamples"></param>
        /// <param name="tmpFilterLength"></param>
        /// <param name="emfFilterLength"></param>
        /// <param name="maxSamplesBetweenEvaluations"></param>
        public static void WriteBathLevelEmfStruct(int portNumber, String variable, 
            Int32 riseDetectionTmpThreshold, Int32 riseDetectionEmfThreshold,
            Int32 riseDetectionTmpNrOfSamples, Int32 riseDetectionEmfNrOfSamples,
            Int32 tmpFilterLength, Int32 emfFilterLength,
            Int32 maxSamplesBetweenEvaluations, Int32 riseDetectionEmfOnlyThreshold)
        {
            // The full configuration is logged before anything is written, so a failed write still
            // leaves the intended values in the log.
            var logConfig = String.Format("RiseDetectionTmpThreshold={0}|RiseDetectionEmfThreshold={1}|RiseDetectionTmpNrOfSamples={2}|RiseDetectionEmfNrOfSamples={3}|TmpFilterLength={4}|EmfFilterLength={5}|MaxSamplesBetweenEvaluations={6}|RiseDetectionEmfOnlyThreshold={7}",
                        riseDetectionTmpThreshold, riseDetectionEmfThreshold,
                        riseDetectionTmpNrOfSamples, riseDetectionEmfNrOfSamples,
                        tmpFilterLength, emfFilterLength,
                        maxSamplesBetweenEvaluations, riseDetectionEmfOnlyThreshold);

            MlgLogger.Instance.WriteLogEntryAssync("AdsManager.BathLevelEMF write configuration: " + logConfig, CategorySource.General, TraceEventType.Information, PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
            var client = GetBeckhoffClientChannel(portNumber);
            // Eight Int32 values, 32 bytes in all, are written in argument order. The PLC variable
            // receives these bytes as they are, so their order and widths must match its struct
            // layout.
            using (var stream = new AdsStream())
            {
                using (var writer = new AdsBinaryWriter(stream))
                {
                    writer.Write(riseDetectionTmpThreshold);
                    writer.Write(riseDetectionEmfThreshold);
                    writer.Write(riseDetectionTmpNrOfSamples);
                    writer.Write(riseDetectionEmfNrOfSamples);
                    writer.Write(tmpFilterLength);
                    writer.Write(emfFilterLength);
                    writer.Write(maxSamplesBetweenEvaluations);
                    writer.Write(riseDetectionEmfOnlyThreshold);

                    MlgLogger.Instance.WriteLogEntryAssync("AdsManager.BathLevelEMF retrieving VariableHandle for variable '"+variable+"'", CategorySource.General, TraceEventType.Information, PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
                    // This handle is created directly on the client and is not added to the
                    // variable handle cache, so CloseClientConnection does not delete it.
                    var handle = client.CreateVariableHandle(variable);
                    MlgLogger.Instance.WriteLogEntryAssync(String.Format("AdsManager.BathLevelEMF VariableHandle '{0}'", handle), CategorySource.General, TraceEventType.Information, PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
                    client.Write(handle, stream);
                    MlgLogger.Instance.WriteLogEntryAssync("AdsManager.BathLevelEMF Success", CategorySource.General, TraceEventType.Information, PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
                }
            }
        }

        /// <summary>
        /// Writes a one-byte bool followed by an Int32, five bytes in all. As in
        /// WriteBathLevelEmfStruct, it uses a fresh handle that is not cached.
        /// </summary>
        public static void WriteBathLevelEmfStructMinimumThreshold(int portNumber, String variable, bool isEnabled, Int32 emfMicroVolt)
        {
            var client = GetBeckhoffClientChannel(portNumber);
            using (var stream = new AdsStream())
            {
                using (var writer = new AdsBinaryWriter(stream))
                {
                    writer.Write(isEnabled);
                    writer.Write(emfMicroVolt);
                    
                    var handle = client.CreateVariableHandle(variable);
                    client.Write(handle, stream);
                }
            }
        }


        /// <summary>
        /// Reads 20 bytes: a 16-byte time, converted by ConvertToDateTime, followed by an Int32
        /// sample time. Returns null when the time does not form a valid DateTime or the buffer
        /// ends early; only the early-end case is logged.
        /// </summary>
        public static TimingInfo ReadTimingInfo(int plcPort, string variableName)
        {
            using (var stream = new AdsStream(20))
            {
                using (var reader = new AdsBinaryReader(stream))
                {
                    MlgLogger.Instance.WriteLogEntryAssync($"Creating variable handle on port {plcPort} for variable {variableName}", CategorySource.Beckhoff, TraceEventType.Information, PriorityFilter.Diagnostics);
                    var variableHandle = CreateVariableHandle(plcPort, variableName);
                    ClientFactory.Instance.RetrieveClient(plcPort).Read(variableHandle, stream);
                    // Rewinds after the read so that parsing starts at the first time field.
                    stream.Position = 0;
                    try
                    {
                        var timestamp = ConvertToDateTime(reader.ReadBytes(16));
                        if (timestamp == null) return null;
                        var sampleTime = reader.ReadInt32();
                        return new TimingInfo() { Timestamp = timestamp.Value, SampleTime = sampleTime };
                    }
                    catch (EndOfStreamException exp)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(exp, "Error parsing samples from stream", TraceEventType.Error, priorityFilter: PriorityFilter.Mix2Diagnostics | PriorityFilter.Mix3Diagnostics);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a DateTime from Int16 fields at offsets 0, 2, 6, 8, 10, 12 and 14, as year,
        /// month, day, hour, minute, second and millisecond, skipping the two bytes at offset 4.
        /// Any exception yields null instead, whether from an out-of-range field, a null array or
        /// an array shorter than 16 bytes.
        /// </summary>
        public static DateTime? ConvertToDateTime(byte[] bytes)
        {

            try
            {
                return new DateTime(
                                    BitConverter.ToInt16(bytes, 0),
                                    BitConverter.ToInt16(bytes, 2),
                                    BitConverter.ToInt16(bytes, 6),
                                    BitConverter.ToInt16(bytes, 8),
                                    BitConverter.ToInt16(bytes, 10),
                                    BitConverter.ToInt16(bytes, 12),
                                    BitConverter.ToInt16(bytes, 14));
            }
            catch
            {
                return null;
            }
        }
    }
}
