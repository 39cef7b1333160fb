/*
 * Turns one completed measurement into cloud payload models, in two forms: a full summary with
 * per-channel evaluations and measurement-wide calculations, and one payload per channel that
 * carries only that channel's raw samples. The constructor keeps only the channels that have a
 * cloud mapping and fixes the measurement, channel and setup ids, so every payload built by one
 * builder instance shares those ids. Both public methods route channels through
 * CreateMeasurementChannel, and a ChannelData flag selects which part each one fills. All
 * timestamps are derived from the measurement start converted to UTC, with sample indexes added as
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.IoT.CloudMessages.Common;
using Cynerix.IoT.CloudMessages.MeasurementData;
using Cynerix.MultilabGlobal.Service.General.Cloud.Configuration;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Module;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Measurement = Cynerix.MultilabGlobal.Service.General.DataEntities.Measurement;
using CloudChannel = Cynerix.IoT.CloudMessages.MeasurementData.Channel;
using CloudMeasurement = Cynerix.IoT.CloudMessages.MeasurementData.Measurement;

namespace Cynerix.MultilabGlobal.Service.General.Cloud
{
    using Channel = Cynerix.MultilabGlobal.Service.General.DataEntities.Channel;

    public class CloudMeasurementModelBuilder
    {
        /// <summary>
        /// Caller-supplied context copied into the payload fields. Heat must be set, because both
        /// public methods dereference it for the group id.
        /// </summary>
        public class Metadata
        {
            public Heat Heat { get; set; }
            public Guid DeviceId { get; set; }
            public string InstrumentType { get; set; }
            public string CustomerName { get; set; }
            public string City { get; set; }
            public string Location { get; set; }
            public Guid StationId { get; set; }
            public string StationName { get; set; }
            public string DeviceName { get; set; }
        }

        /// <summary>
        /// Marked as flags so values can be combined, and CreateMeasurementChannel tests each bit
        /// with HasFlag. The public methods each pass a single value: Evaluations for the summary
        /// and Samples for the per-channel data.
        /// </summary>
        [Flags]
        private enum ChannelData
        {
            Evaluations = 1,
            Samples = 2
        }

        private readonly Measurement _measurement;
        private readonly ICloudMeasurementTypeMapping _cloudMapping;
        private readonly CachedChannelInfo[] _channels;
        /// <summary>
        /// Created once per builder and reused by both public methods, so the summary and the
        /// per-sample payloads built here carry the same measurement id.
        /// </summary>
        private readonly Guid _measurementId;

        public CloudMeasurementModelBuilder(Measurement measurement, ICloudMeasurementTypeMapping cloudMapping)
        {
            _measurement = measurement;
            _cloudMapping = cloudMapping;
            _measurementId = Guid.NewGuid();

            // A channel is dropped here when GetMapping returns null, so later code only sees
            // mapped channels. Each channel kept gets its own fresh channel id and setup id.
            _channels = measurement.Channels.Select(c =>
                {
                    var mapping = _cloudMapping.GetMapping(c);

                    if (mapping == null)
                    {
                        return null;
                    }

                    return new CachedChannelInfo(c, mapping);
                })
                .Where(c => c != null)
                .ToArray();
        }

        /// <summary>
        /// Pairs a channel with its mapping and holds the channel and setup ids that were generated
        /// once at construction. Repeated payloads for the same channel therefore reuse the same
        /// ids.
        /// </summary>
        private class CachedChannelInfo
        {
            public CachedChannelInfo(Channel channel, CloudChannelMapping mapping)
            {
                Channel = channel;
                Mapping = mapping;

                ChannelId = Guid.NewGuid();
                ChannelSetupId = Guid.NewGuid();
            }

            public Guid ChannelSetupId { get; }
            public Guid ChannelId { get; }
            public Channel Channel { get; }
            public CloudChannelMapping Mapping { get; }
        }

        /// <summary>
        /// Creates the full measurement model that is send, when a measurement has been completed.
        /// </summary>
        public PayloadMeasurement GetMeasurementData(Metadata metadata)
        {
            // Only evaluations are requested here, so the summary channels carry no sample data.
            // Channels that CreateMeasurementChannel rejects (null) are left out.
            var channels = _channels.Select(c => CreateMeasurementChannel(c, _measurement.Timestamp, ChannelData.Evaluations))
                .Where(d => d != null).ToArray();
                
            var calculations = CreateMeasurementCalculations();

            // "ApplicationType" is removed before "Application", so a name like "XApplicationType"
            // becomes "X" instead of leaving "Type" behind. A null display name gives an empty
            // string.
            var name = _measurement.ApplicationDisplayName?.Replace("ApplicationType", "").Replace("Application", "") ?? "";

            var commType = GetCommunicationType(_measurement.DataSourceType);

            return new PayloadMeasurement
            {
                HeatNumber = _measurement.HeatNumber, 
                StartDateTime = _measurement.Timestamp.ToUniversalTime(), 
                CustomerCity = metadata.City ?? "",
                CustomerLocation = metadata.Location ?? "",
                CustomerName = metadata.CustomerName ?? "",
                MeasurementGroups = new[]
                {
                   new MeasurementGroup
                   {
                       // Uses the group id from metadata.Heat. A null Heat would throw a
                       // NullReferenceException here.
                       Id = metadata.Heat.EnvisionMeasurementGroupId,
                       DeviceId = metadata.DeviceId, 
                       DeviceType = metadata.InstrumentType,
                       DeviceName = metadata.DeviceName,
                       StationType = metadata.InstrumentType,
                       StationName = metadata.StationName,
                       StationId = metadata.StationId,
                       Measurements = new[]
                       {
                           new CloudMeasurement
                           {
                               // The outcome is Success only when the error code is NO_ERROR. The
                               // error code's enum name fills both ErrorCode and ErrorText.
                               Id = _measurementId,
                               Name = name,
                               Outcome = _measurement.MeasurementErrorCode == ErrorCode.NO_ERROR ? OutcomeType.Success : OutcomeType.Failed,
                               StartDateTime = _measurement.Timestamp.ToUniversalTime(),
                               EndDateTime = CalculateEndMeasurementTime(),
                               Channels = channels,
                               ErrorCode = _measurement.MeasurementErrorCode.ToString(),
                               ErrorText = _measurement.MeasurementErrorCode.ToString(),
                               Type = _cloudMapping.GetMeasurementType(_measurement.ApplicationDisplayName),
                               CommType = commType,
                               CalculationSetup = !calculations.Any() ? null : new[] { new CalculationSetup { Id = Guid.NewGuid(), ChangedDateTime = _measurement.Timestamp.ToUniversalTime(), Data = calculations.ToArray() } },
                           }
                       }
                   } 
                }
            };
        }

        /// <summary>
        /// Model that is sent when each measurement point is taken.
        /// </summary>
        public IEnumerable<PayloadMeasurement> GetChannelDataModel(Metadata metadata)
        {
            // Builds one payload per mapped channel, and each payload carries only that channel's
            // samples. ToArray runs the whole projection at once, so the new setup objects are
            // built on this call.
            var commType = GetCommunicationType(_measurement.DataSourceType);

            return _channels.Select(c => new PayloadMeasurement
                {
                    HeatNumber = metadata.Heat.HeatNumber, 
                    MeasurementGroups = new[]
                    {
                        new MeasurementGroup
                        {
                            Id = metadata.Heat.EnvisionMeasurementGroupId,
                            DeviceId = metadata.DeviceId,
                            StationId = metadata.StationId,
                            Measurements = new[]
                            {
                                new CloudMeasurement
                                {
                                    Id = _measurementId,
                                    StartDateTime = _measurement.Timestamp.ToUniversalTime(),
                                    CommType = commType,
                                    Channels = new []
                                    {
                                        CreateMeasurementChannel(c, _measurement.Timestamp.ToUniversalTime(), ChannelData.Samples)
                                    }.Where(d => d != null).ToArray()
                                }
                            }
                        } 
                    }
                })
                .ToArray();
        }

        /// <summary>
        /// Default and Wired map to Wired, and the four Qube sources plus WirelessSteel map to
        /// Wireless. Any other DataSourceType throws ArgumentOutOfRangeException, which aborts
        /// payload building.
        /// </summary>
        private CommunicationType GetCommunicationType(DataSourceType dataSourceType)
        {
            switch (dataSourceType)
            {
                case DataSourceType.Default:
                case DataSourceType.Wired:
                    return CommunicationType.Wired;
                case DataSourceType.QubeT:
                case DataSourceType.QubeO:
                case DataSourceType.QubeL:
                case DataSourceType.QubeE:
                case DataSourceType.WirelessSteel:
                    return CommunicationType.Wireless;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Returns null when the mapping is missing or the channel has no samples and no evaluated
        /// results. A channel that has only results a caller did not request still comes back, with
        /// its id and name but no setups.
        /// </summary>
        private CloudChannel CreateMeasurementChannel(CachedChannelInfo cachedChannelInfo, DateTime measurementTimestamp, ChannelData toInclude)
        {
            EvaluationSetup evaluationModel = null;

            var channel = cachedChannelInfo.Channel;

            var mapping = cachedChannelInfo.Mapping;

            if (mapping == null)
            {
                return null;
            }

            if (!channel.Samples.Any() && !channel.EvaluatedResults.Any())
            {
                return null;
            }

            var measurementChannel = new CloudChannel
            {
                Id = cachedChannelInfo.ChannelId,
                Name = mapping.ChannelName
            };

            ChannelSetup setupModel = null;

            // Samples are added only when the Samples flag is set and the channel has at least one
            // sample. Each sample's index is turned into an absolute UTC time.
            if (toInclude.HasFlag(ChannelData.Samples) && channel.Samples.Any())
            {
                var channelDataModel = channel.Samples.Select(s => new Cynerix.IoT.CloudMessages.MeasurementData.ChannelData
                {
                    Timestamp = SampleIndexToDateTime(s.SampleIndex), 
                    Value = s.Value.Value
                }).ToArray();

                // Reuses the channel's cached setup id, so repeated sample payloads for the same
                // channel refer to the same setup. An empty or null mapped unit is sent as no
                // unit.
                setupModel = new ChannelSetup
                {
                    Id = cachedChannelInfo.ChannelSetupId, 
                    ChangedDateTime = measurementTimestamp.ToUniversalTime(),
                    Unit = string.IsNullOrEmpty(mapping.Unit) ? null : new Cynerix.IoT.CloudMessages.Common.Unit{ ShortName = mapping.Unit},
                    Precision = mapping.Precision,
                    Data = channelDataModel
                };
            }

            if (toInclude.HasFlag(ChannelData.Evaluations))
            {
                var results = CreateMeasurementEvaluations(channel);

                // An EvaluationSetup is created only when at least one evaluation remains after
                // invalid and NaN results are filtered out. It gets a new id on every call.
                if (results.Any())
                {
                    evaluationModel = new Cynerix.IoT.CloudMessages.MeasurementData.EvaluationSetup
                    {
                        Id = Guid.NewGuid(),
                        ChangedDateTime = measurementTimestamp.ToUniversalTime(),
                        Data = results.ToArray()
                    };
                }
            }

            if (setupModel != null)
            {
                // CloudChannel is a record, so each with expression returns a modified copy, and
                // the result has to be reassigned.
                measurementChannel = measurementChannel with {ChannelSetup = new[] {setupModel}};              
            }

            if (evaluationModel != null)
            {
                measurementChannel = measurementChannel with {EvaluationSetup = new[] {evaluationModel}};
            }

            return measurementChannel;
        }

        /// <summary>
        /// Collects measurement-level calculations in two passes. The first covers each mapping
        /// whose target is Calculation, from either an evaluated or a calculated source. The second
        /// adds user-defined calculated results that no mapping picked up, sent under their own
        /// names.
        /// </summary>
        private CalculationData[] CreateMeasurementCalculations()
        {
            var calculationMappings = _cloudMapping.Results.Where(c => c.TargetType == MappingType.Calculation).ToArray();

            var calculations = new List<CalculationData>();

            var inUseUserCalculations = new List<CalculatedResult>();

            foreach (var calculationMapping in calculationMappings)
            {
                ResultBase result;
                // Any SourceType other than Evaluation or Calculation throws and aborts the whole
                // summary.
                switch (calculationMapping.SourceType)
                {
                    case MappingType.Evaluation:
                        result = GetEvaluatedResultForMapping(calculationMapping);
                        break;
                    case MappingType.Calculation:
                        result = GetCalculatedResultForMapping(calculationMapping);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (result != null)
                {
                    calculations.Add(CreateMeasurementCalculation(result, calculationMapping));

                    if (result is CalculatedResult calculatedResult)
                    {
                        // A result is recorded as used even if CreateMeasurementCalculation
                        // rejected it as invalid, so it is not sent again in the user-defined
                        // pass.
                        inUseUserCalculations.Add(calculatedResult);
                    }
                }
            }

            // Except uses the default equality of CalculatedResult. Only results whose evaluation
            // family is UserDefined are added here.
            var unUsedCalculateUserCalculations = _measurement.CalulatedResults.Except(inUseUserCalculations)
                .Where(c => c.EvaluationType.Family == Enums.EvaluationFamily.UserDefined)
                    .Select(CreateUserDefinedCalculation).ToArray();

            calculations.AddRange(unUsedCalculateUserCalculations);

            // Nulls come from invalid or NaN results in either pass, and this removes them.
            return calculations.ToArray().Where(c => c != null).ToArray();

            EvaluatedResult GetEvaluatedResultForMapping(MappingItem mapping)
            {
                // Searches the evaluated results of every channel, including unmapped ones, and
                // takes the first Valid result whose Name or DisplayName matches
                // case-insensitively.
                return _measurement.Channels.SelectMany(c => c.EvaluatedResults)
                    .FirstOrDefault(e => (e.Name.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase) ||
                                            e.DisplayName.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase)) && 
                                            e.State == ResultState.Valid);
            }

            CalculatedResult GetCalculatedResultForMapping(MappingItem mapping)
            {
                // Unlike the evaluated lookup, this does not filter on state. Invalid matches are
                // rejected later in CreateMeasurementCalculation.
                return _measurement.CalulatedResults.FirstOrDefault(m => m.Name.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase) ||
                                                                           m.DisplayName.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase));
            }
        }
        private CalculationData CreateMeasurementCalculation(ResultBase result, MappingItem mapping)
        {
            // The state and value are checked before the mapping, so an invalid result returns
            // null even when a mapping exists.
            if (result.State != ResultState.Valid || double.IsNaN(result.Value))
            {
                return null;
            }

            if (mapping == null)
            {
                // We didnt find a mapping, so don't send the calculation
                return null;
            }

            // The mapping's Create turns the raw value, unit abbreviation and decimal count into
            // the output value, unit and value type.
            var output = mapping.Create(new ConverterInputModel(result.Value, result.Unit.Abbreviation, result.NumberOfDecimals));
            return CreateMeasurementCalculationData(output, mapping.TargetName);
        }

        private CalculationData CreateUserDefinedCalculation(CalculatedResult result)
        {
            if (result.State != ResultState.Valid || double.IsNaN(result.Value))
            {
                return null;
            }

            // User-defined results have no mapping. The value and decimals pass through
            // NumericResultHelper, and the unit abbreviation is used directly as the short name.
            var info = NumericResultHelper.Create(result.Value, result.NumberOfDecimals);

            var unit = new Cynerix.IoT.CloudMessages.Common.Unit{ShortName = result.Unit.Abbreviation};

            var output = new ConverterOutputModel(info.Value, unit, info.NumberOfDecimals, info.ValueDataType);

            return CreateMeasurementCalculationData(output, result.Name);
        }

        private CalculationData CreateMeasurementCalculationData(ConverterOutputModel model, string name)
        {
            // Every calculation gets the same timestamp, the end of the measurement, whether it
            // came from a mapping or from a user-defined result.
            return new CalculationData
            {
                Timestamp = CalculateEndMeasurementTime(),
                Name = name,
                ValueType = model.ValueType,
                Value = model.Value,
                Unit = model.Unit,
                Precision = model.NumberOfDecimals,
            };
        }

        /// <summary>
        /// Builds the evaluations for one channel from mappings whose target is Evaluation.
        /// Calculated sources are looked up across the whole measurement, so the same calculated
        /// result can appear in the evaluations of every channel that reaches here.
        /// </summary>
        private EvaluationData[] CreateMeasurementEvaluations(Channel channel)
        {
            var evaluations = new List<EvaluationData>();

            var evaluationMappings = _cloudMapping.Results
                .Where(m => m.TargetType == MappingType.Evaluation)
                    .ToArray();

            foreach (var evaluationMapping in evaluationMappings)
            {
                ResultBase result;
                switch (evaluationMapping.SourceType)
                {
                    case MappingType.Evaluation:
                        result = GetEvaluatedResultForMapping(evaluationMapping);
                        break;
                    case MappingType.Calculation:
                        result = GetCalculatedResultForMapping(evaluationMapping);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
                if (result != null)
                {
                    evaluations.Add(CreateMeasurementEvaluation(result, evaluationMapping));
                }
            }

            return evaluations.ToArray().Where(e => e != null).ToArray();

            // Looks only at this channel's results and applies no Valid filter. Invalid results
            // are dropped in CreateMeasurementEvaluation.
            EvaluatedResult GetEvaluatedResultForMapping(MappingItem mapping)
            {
                return channel.EvaluatedResults.FirstOrDefault(e => e.Name.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase) ||
                                                              e.DisplayName.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase));
            }
            CalculatedResult GetCalculatedResultForMapping(MappingItem mapping)
            {
                return _measurement.CalulatedResults.FirstOrDefault(e => e.Name.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase) ||
                                                                  e.DisplayName.Equals(mapping.SourceName, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        private EvaluationData CreateMeasurementEvaluation(ResultBase r, MappingItem mapping)
        {
            // An EndIndex equal to int.MaxValue or int.MinValue counts as not usable, and the
            // end-of-measurement time is used instead.
            bool ValidIndex(double index)
            {
                if (Math.Abs(index - int.MaxValue) < double.Epsilon)
                {
                    return false;
                }

                if (Math.Abs(index - int.MinValue) < double.Epsilon)
                {
                    return false;
                }

                return true;
            }

            if (r.State != ResultState.Valid || double.IsNaN(r.Value))
            {
                return null;
            }

            DateTime timestamp;

            // Evaluated results are stamped at their end index. For example, with EndIndex 12.5
            // the timestamp is the UTC start plus 12.5 seconds. Calculated results always use the
            // measurement end time.
            if (r is EvaluatedResult)
            {
                timestamp = ValidIndex(((EvaluatedResult) r).EndIndex)
                    ? SampleIndexToDateTime(((EvaluatedResult) r).EndIndex)
                    : CalculateEndMeasurementTime();
            }
            else
            {
                timestamp = CalculateEndMeasurementTime();
            }

            var output = mapping.Create(new ConverterInputModel(r.Value, r.Unit.Abbreviation, r.NumberOfDecimals));

            return new EvaluationData
            {
                Name = mapping.TargetName,
                ValueType = output.ValueType,
                Value = output.Value, 
                Precision = output.NumberOfDecimals,
                Timestamp = timestamp,
                Unit = output.Unit,
            };
        }

        /// <summary>
        /// The index is treated as seconds from the UTC measurement start. For example, a 10:00:00
        /// start with index 3 gives 10:00:03.
        /// </summary>
        private DateTime SampleIndexToDateTime(double sampleTime)
        {
            var timestamp = _measurement.Timestamp.ToUniversalTime();

            return timestamp.AddSeconds(sampleTime);
        }

        /// <summary>
        /// Takes the last sample of the first channel in the measurement, whether or not that
        /// channel is mapped. With no channels or no samples it returns DateTime.MinValue.
        /// </summary>
        private DateTime CalculateEndMeasurementTime()
        {
            var sample = _measurement.Channels?.FirstOrDefault()?.Samples?.LastOrDefault();

            if (sample == null)
            {
                return DateTime.MinValue;
            }

            var timestampLastChannelSample = SampleIndexToDateTime(sample.SampleIndex);

            // The end is never earlier than the start. For example, a 10:00:00 start with a last
            // index of -2 gives 09:59:58, so 10:00:00 is returned instead.
            return timestampLastChannelSample < _measurement.Timestamp.ToUniversalTime()
                ? _measurement.Timestamp.ToUniversalTime()
                : timestampLastChannelSample;
        }
    }
}
