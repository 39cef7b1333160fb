/*
 * Turns application events into cloud messages and passes them to a UDP or TCP send strategy
 * chosen from the stored cloud settings. OperationHandler receives the registered operation
 * arguments. Saved or explicitly requested measurements and new heat numbers each queue a send job
 * on the shared Consumer, and a settings change queues Configure. Configure reloads _settings,
 * rebuilds _sendStrategy and restarts a one-minute timer that queues system-health messages. Every
 * job reads _settings and _sendStrategy when it runs, so a send made before Configure, or while
 * cloud is disabled or unreachable by address, is skipped or discarded. Dispose cancels the token
 * given to the queued jobs and releases the strategy, the timer and the Consumer.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Cynerix.Core.Threading;
using Cynerix.IoT.CloudMessages;
using Cynerix.IoT.CloudMessages.NewtonsoftSerialization;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.InternalClients.Cloud.Strategies;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Cloud;
using Cynerix.MultilabGlobal.Service.General.Cloud.Configuration;
using Cynerix.MultilabGlobal.Service.General.Cloud.Configuration.Mapping;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Timer = System.Timers.Timer;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Cloud
{
    public class MlgClientCloudCommunication : MlgClientInternal
    {
        /// <summary>
        /// _disposing is set on entry to Dispose and is never cleared, so together with _disposed
        /// it makes every later Dispose call return at once.
        /// </summary>
        private bool _disposed;
        private bool _disposing;

        /// <summary>
        /// Runs configuration, the measurement and heat-number sends, and both hops of the health
        /// send. Each call passes _cts.Token, except the outer timer hop, which passes
        /// CancellationToken.None.
        /// </summary>
        private readonly Consumer _consumer;
        private readonly CloudRegistryHelper _cloudRegistryHelper;

        /// <summary>
        /// Null until Configure has run once. It is replaced on every settings-changed event, and
        /// send jobs read it when they run, not when they were queued.
        /// </summary>
        private CloudCommunicationSettings _settings;
        /// <summary>
        /// Null when cloud is disabled, when the gateway address does not parse, or before
        /// Configure has run. Send then discards messages rather than queuing them anywhere.
        /// </summary>
        private IStrategy _sendStrategy;
        /// <summary>
        /// Disposed at the start of every Configure and recreated only when that reload succeeds,
        /// so at most one health timer created here is alive.
        /// </summary>
        private Timer _systemHealthTimer;
        /// <summary>
        /// Cancelled and disposed only in Dispose.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// No strategy or timer exists after construction; Configure creates them when it runs on a
        /// settings-changed event.
        /// </summary>
        public MlgClientCloudCommunication()
        {
            _cts = new CancellationTokenSource();
            _cloudRegistryHelper = new CloudRegistryHelper();
            _consumer = new Consumer("MlgClientCloudCommunication consumer");
        }

        /// <summary>
        /// Hooks OperationHandler into the operation stream and registers the four argument types
        /// it reacts to. Dispose removes the same handler.
        /// </summary>
        protected override void FillDelegate()
        {
            base.FillDelegate();
            this.MlgClientOperationsAll += OperationHandler;
            this.RegisterInterest(typeof(MlgOperationArgumentMeasurementSaved));
            this.RegisterInterest(typeof(MlgOperationArgumentCloudSettingsChanged));
            this.RegisterInterest(typeof(MlgOperationArgumentPublishNewHeatNumberToCloud));
            this.RegisterInterest(typeof(MlgOperationArgumentSendCloudMeasurement));
        }

        /// <summary>
        /// Dispatches by argument type. Each branch only calls a method that hands its work to the
        /// Consumer, and no result is awaited here.
        /// </summary>
        private void OperationHandler(MlgOperationArgumentBase arg)
        {
            // A saved-measurement event without MeasurementData is ignored. The send-measurement
            // event carries only an id and leads to the same send path.
            if (arg is MlgOperationArgumentMeasurementSaved mOps && mOps.MeasurementData != null)
            {
                SendMeasurement(mOps.MeasurementData.MeasurementId);
            }
            if (arg is MlgOperationArgumentSendCloudMeasurement mOpsScm)
            {
                SendMeasurement(mOpsScm.MeasurementId);
            }
            if (arg is MlgOperationArgumentPublishNewHeatNumberToCloud mOpsHeatNumber)
            {
                SendHeatNumber(mOpsHeatNumber);
            }
            else if (arg is MlgOperationArgumentCloudSettingsChanged)
            {
                Configure();
            }
        }

        /// <summary>
        /// Rebuilds the send path inside a Consumer job. The old timer and strategy are torn down
        /// first, so a reload that finds cloud disabled or an unusable gateway address leaves no
        /// strategy and no health timer running.
        /// </summary>
        private void Configure()
        {
            _consumer.ExecuteAsync(c =>
            {
                _systemHealthTimer?.Dispose();
                // _settings must be assigned before GetIpEndpoint, because that method reads the
                // field rather than taking a parameter.
                _settings = CloudCommunicationSettings.RetrieveSettings();

                var ipEndpoint = GetIpEndpoint();

                (_sendStrategy as IDisposable)?.Dispose();
                // Cleared before the enabled check, so while cloud is off Send discards messages
                // instead of using a strategy built for the previous settings.
                _sendStrategy = null;

                if (_settings == null || !_settings.IsEnabled || ipEndpoint == null)
                {
                    return;
                }

                switch (_settings.Protocol)
                {
                    case CloudCommunicationProtocol.Udp:
                        _sendStrategy = new UdpStrategy(ipEndpoint);
                        break;
                    case CloudCommunicationProtocol.Tcp:
                        _sendStrategy = new TcpStrategy(ipEndpoint);
                        break;
                    // Any protocol other than Udp or Tcp throws inside the Consumer job, after the
                    // old strategy and timer were already released.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Interval is 60000 ms. System.Timers.Timer repeats by default, so a health send
                // is queued once a minute until the next Configure or Dispose disposes the timer.
                _systemHealthTimer = new Timer(TimeSpan.FromMinutes(1).TotalMilliseconds);
                // Elapsed fires on a thread-pool thread, so the handler only queues a job. That
                // job calls SendSystemHealth, which queues the actual send as a second Consumer
                // job.
                _systemHealthTimer.Elapsed += (_, _) => _consumer.ExecuteAsync(_ =>
                {
                    SendSystemHealth();
                }, CancellationToken.None);
                _systemHealthTimer.Start();
            }, _cts.Token);
        }

        /// <summary>
        /// Returns null if settings are missing or disabled, or if GatewayAddress is not literal
        /// IPv4 or IPv6 text. IPAddress.TryParse resolves no host names. Only the address case is
        /// logged.
        /// </summary>
        private IPEndPoint GetIpEndpoint()
        {
            if (_settings == null || !_settings.IsEnabled)
            {
                return null;
            }

            if (!IPAddress.TryParse(_settings.GatewayAddress, out var ipAddress))
            {
                MlgLogger.Instance.WriteLogEntryAssync($"Cloud - unable to send due to configuration (invalid IpAddress '{_settings.GatewayAddress}')", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);
                return null;
            }
            return new IPEndPoint(ipAddress, _settings.GatewayPort);
        }

        /// <summary>
        /// Loads the stored measurement and picks a cloud mapping for its application type. It
        /// builds one legacy Measurement message plus one MeasurementTraceData message per channel
        /// envelope and sends them all in a single Send call. Any exception is logged and never
        /// escapes the job.
        /// </summary>
        private void SendMeasurement(int measurementId)
        {
            _consumer.ExecuteAsync(async t =>
            {
                // _settings is null until the first settings-changed event has been handled, so
                // a measurement that arrives first is skipped. The same applies to the
                // heat-number check.
                if (_settings == null || !_settings.IsEnabled)
                {
                    return;
                }

                // Started before the data lookups, so the logged time covers gathering, conversion
                // and sending.
                var stopWatch = Stopwatch.StartNew();
                MlgLogger.Instance.WriteLogEntryAssync($"Cloud - MeasurementId={measurementId}: start processing", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);

                MlgLogger.Instance.WriteLogEntryAssync($"Cloud - MeasurementId={measurementId}: gathering all data", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                try
                {
                    var measurement = Measurement.GetFullMeasurementById(measurementId);

                    var settings = Measurement.RetrieveSettingInformation(measurement.MeasurementId);

                    // Candidates are tried in array order, and the first whose ApplicableTo
                    // accepts the application type id is used; if two mappings accept the same id,
                    // the earlier one wins. Each candidate gets the measurement's temperature
                    // mode, cast from its numeric id to TemperatureModeEnum.
                    var cloudMeasurementTypeMapping =
                        new ICloudMeasurementTypeMapping[]
                        {
                            new CeloxMapping((TemperatureModeEnum)measurement.TempMode.TemperatureModeId),
                            new TapTipMapping((TemperatureModeEnum)measurement.TempMode.TemperatureModeId),
                            new CeloxSlagMapping((TemperatureModeEnum)measurement.TempMode.TemperatureModeId),
                            new SteelSlagLevelMapping((TemperatureModeEnum)measurement.TempMode.TemperatureModeId),
                            new CarbonMapping((TemperatureModeEnum)measurement.TempMode.TemperatureModeId)
                        }.FirstOrDefault(m => m.ApplicableTo(settings.ApplicationType.ApplicationTypeId));
                    // With no mapping, the application type has no cloud format: the measurement
                    // is logged as unsupported and nothing is sent.
                    if (cloudMeasurementTypeMapping == null)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(
                            $"Cloud - MeasurementId={measurementId}: not supported to send to cloud (ApplicationType {settings.ApplicationType.ApplicationTypeId}- {settings.ApplicationType.Description})",
                            CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);
                        return;
                    }

                    // The heat is looked up by place and heat number. When none is stored, a Heat
                    // is built from the measurement itself, with the measurement time as its start
                    // and a freshly generated EnvisionMeasurementGroupId.
                    var existingHeat = Heat.RetrieveHeatInformation(measurement.MeasurementPlace, measurement.HeatNumber);
                    var cloudDeviceId = _cloudRegistryHelper.GetCloudDeviceId();
                    var instrumentEntity = SystemConfigurator.Instance.GetCurrentInstrument();
                    var cloudStationId = _cloudRegistryHelper.GetCloudStationId(measurement.MeasurementPlace);
                    existingHeat ??= new Heat
                    {
                        HeatNumber = measurement.HeatNumber,
                        Place = measurement.MeasurementPlace,
                        StartDateTime = measurement.Timestamp,
                        StartDateTimeUtc = measurement.Timestamp.ToUniversalTime(),
                        EnvisionMeasurementGroupId = Guid.NewGuid()
                    };
                    // StationName comes from the measurement's setting information, while
                    // DeviceName comes from the cloud settings. The instrument type is fixed text,
                    // matching DeviceType in CreateCloudMessage.
                    var metaData = new CloudMeasurementModelBuilder.Metadata
                    {
                        DeviceId = cloudDeviceId,
                        Heat = existingHeat,
                        CustomerName = instrumentEntity.Customer,
                        City = instrumentEntity.City,
                        Location = instrumentEntity.Location,
                        InstrumentType = "IM2 SensorLab",
                        StationName = settings.StationName,
                        DeviceName = _settings.DeviceName,
                        StationId = cloudStationId
                    };

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - MeasurementId={measurementId}: converting to cloud model", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    var messageBuilder = new CloudMeasurementModelBuilder(measurement, cloudMeasurementTypeMapping);

                    // The same metadata feeds both the summary payload and the trace-data
                    // envelopes.
                    var measurementLegacy = messageBuilder.GetMeasurementData(metaData);

                    var measurementEnvelopes = messageBuilder
                        .GetChannelDataModel(metaData);

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - MeasurementId={measurementId}: sending measurement", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    // The summary message goes first, and the trace-data messages follow in the
                    // order GetChannelDataModel returns them. TcpStrategy writes such a batch as
                    // one buffer and queues it as one entry.
                    var messagesMeasurement = new[]
                    {
                        CreateCloudMessage(cloudDeviceId, measurementLegacy, "Measurement")
                    }
                    .ToList();
                    foreach (var envelope in measurementEnvelopes)
                    {
                        messagesMeasurement.Add(CreateCloudMessage(cloudDeviceId, envelope, "MeasurementTraceData"));
                    }
                    await Send(MessageType.Measurement, $"MeasurementId={measurement.MeasurementId}", messagesMeasurement.ToArray(), t);

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - MeasurementId={measurementId}: processed in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);
                }
                catch (Exception ex)
                {
                    // Failures are logged under the critical category, but with
                    // TraceEventType.Information and the elapsed time.
                    MlgLogger.Instance.WriteLogEntryAssync(ex, $"Cloud - MeasurementId={measurementId}: FAILED in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClientCritical,
                        TraceEventType.Information, PriorityFilter.CloudMessages);
                }
            }, _cts.Token);
        }

        /// <summary>
        /// Sends one HeatnumberUpdate2 message built from the argument's heat and the cloud ids for
        /// its place. Like SendMeasurement, it returns early when settings are missing or disabled
        /// and logs any exception instead of rethrowing.
        /// </summary>
        private void SendHeatNumber(MlgOperationArgumentPublishNewHeatNumberToCloud arg)
        {
            _consumer.ExecuteAsync(async t =>
            {
                if (_settings == null || !_settings.IsEnabled)
                {
                    return;
                }

                var stopWatch = Stopwatch.StartNew();
                MlgLogger.Instance.WriteLogEntryAssync($"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}: start processing", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);

                MlgLogger.Instance.WriteLogEntryAssync($"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                try
                {
                    var cloudDeviceId = _cloudRegistryHelper.GetCloudDeviceId();
                    var cloudStationId = _cloudRegistryHelper.GetCloudStationId(arg.Heat.Place);

                    var metadata = new CloudHeatNumberModelBuilder.Metadata { DeviceId = cloudDeviceId, StationId = cloudStationId };

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}: converting to cloud model", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    var model = CloudHeatNumberModelBuilder.CreateHeatNumberUpdate(arg.Heat, metadata);

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}: sending message", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    var message = CreateCloudMessage(cloudDeviceId, model, "HeatnumberUpdate2");
                    await Send(MessageType.HeatNumberUpdate, $"Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}", new[] { message }, t);

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}: processed in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, $"Cloud - HeatNumber Place={arg.Heat.Place} Heat={arg.Heat.HeatNumber}: FAILED in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClientCritical,
                        TraceEventType.Information, PriorityFilter.CloudMessages);
                }
            }, _cts.Token);
        }

        /// <summary>
        /// Builds a system-health payload for the device id and sends it as one message with an
        /// empty logical name. TcpStrategy never queues this message type, so a failed health send
        /// is not retried.
        /// </summary>
        private void SendSystemHealth()
        {
            _consumer.ExecuteAsync(async t =>
            {
                // Only IsEnabled is tested. This method is called only from the health timer,
                // which Configure creates after loading settings that are non-null and enabled.
                if (!_settings.IsEnabled)
                {
                    return;
                }

                var stopWatch = Stopwatch.StartNew();
                MlgLogger.Instance.WriteLogEntryAssync("Cloud - DeviceSystemHealth: start processing", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);

                MlgLogger.Instance.WriteLogEntryAssync("Cloud - DeviceSystemHealth: gathering all data", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                try
                {
                    var cloudDeviceId = _cloudRegistryHelper.GetCloudDeviceId();

                    MlgLogger.Instance.WriteLogEntryAssync("Cloud - DeviceSystemHealth: converting to cloud model", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    var systemHealth = CloudSystemHealthModelBuilder.CreateSystemHealthUpdate(cloudDeviceId);

                    MlgLogger.Instance.WriteLogEntryAssync("Cloud - DeviceSystemHealth: sending message", CategorySource.ExternalClient, TraceEventType.Verbose, PriorityFilter.CloudMessages);
                    var message = CreateCloudMessage(cloudDeviceId, systemHealth, "SystemHealth");
                    await Send(MessageType.SystemHealth, string.Empty, new[] { message }, t);

                    MlgLogger.Instance.WriteLogEntryAssync($"Cloud - DeviceSystemHealth: processed in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClient, TraceEventType.Information, PriorityFilter.CloudMessages);
                }
                catch (Exception ex)
                {
                    MlgLogger.Instance.WriteLogEntryAssync(ex, $"Cloud - DeviceSystemHealth: FAILED in {stopWatch.ElapsedMilliseconds}ms", CategorySource.ExternalClientCritical,
                        TraceEventType.Information, PriorityFilter.CloudMessages);
                }
            }, _cts.Token);
        }

        /// <summary>
        /// Wraps a payload in a version-2 header. DeviceName is read from _settings when the
        /// message is built, so callers run only after their settings check.
        /// </summary>
        private HeaderV2 CreateCloudMessage(Guid deviceId, object payload, string payloadType) =>
            new HeaderV2("NotSet") { DeviceType = "IM2 SensorLab", HeaderVersion = 2, DeviceId = deviceId, DeviceName = _settings.DeviceName, PayloadType = payloadType, Payload = payload };

        /// <summary>
        /// With no strategy, the messages are discarded and a completed task is returned, so
        /// callers still log the message as processed.
        /// </summary>
        private Task Send(MessageType messageType, string logicalName, HeaderV2[] messages, CancellationToken cancellationToken)
        {
            return _sendStrategy == null
                ? Task.CompletedTask
                : _sendStrategy.Send(messages, messageType, logicalName, cancellationToken);
        }

        /// <summary>
        /// Idempotent: calls made during or after disposal return immediately.
        /// </summary>
        public override void Dispose()
        {
            if (_disposed || _disposing)
            {
                return;
            }

            _disposing = true;
            {
                // The token is cancelled first, so the queued jobs that hold it are signalled
                // before the objects they use are disposed.
                _cts.Cancel();
                _cts.Dispose();

                // Unsubscribing stops new operation arguments from queuing further work.
                this.MlgClientOperationsAll -= OperationHandler;

                // Disposing a TcpStrategy clears its backlog, so unsent measurement and
                // heat-number batches are dropped on shutdown.
                var strategy = _sendStrategy as IDisposable;
                strategy?.Dispose();
                _systemHealthTimer?.Dispose();
                _consumer?.Dispose();

                _disposed = true;
            }
        }
    }
}
