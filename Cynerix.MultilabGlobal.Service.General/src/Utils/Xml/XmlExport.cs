/*
 * Converts a Measurement into the XML export model and writes it as an indented XML file when
 * automatic export is enabled. ConvertToXmlModel filters channels and results and builds the
 * model. Serialize takes that model, reads the export settings, builds a file name from instrument
 * and measurement data, and writes the file. Serialize catches and logs every exception, but
 * ConvertToXmlModel does not, so its failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.Utils.Xml.Model;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.Utils.Xml
{
    public class XmlExport
    {
        internal static XmlMeasurement ConvertToXmlModel(Measurement measurement)
        {
            // The station name comes from the configured place information for the measurement's
            // place, not from the measurement itself.
            var placename = SystemConfigurator.Instance.GetCurrentPlaceInformation(measurement.MeasurementPlace).PlaceName;
            var channels = new List<XmlChannel>();

            foreach (var channel in measurement.Channels)
            {
                if (channel.ChannelType == Channel.ChannelType.LancePosition)
                {
                    var lancePositionSampleValues = channel.Samples.Select(s => s.Value).OfType<LancePositionSampleValue>();

                    // All is true for an empty sequence, so a lance position channel with no
                    // LancePositionSampleValue samples is skipped as well. A single valid sample
                    // keeps the whole channel, including its invalid samples.
                    if (lancePositionSampleValues.All(s => s.State != State.LancePositionState.IsValid))
                    {
                        // Lance was not positioned correctly. Don't export.
                        continue;
                    }
                }

                // A sample whose Value is null is exported as NaN, so a channel with samples at
                // indexes 0 and 1, where the second is null, gives the values (0, x) and (1, NaN).
                var xmlChannelValues = channel.Samples.Select(channelSample => new XmlChannelValue
                                                                               {
                                                                                   Index = channelSample.SampleIndex,
                                                                                   Value = channelSample.Value?.Value ?? double.NaN
                                                                               })
                                              .ToArray();

                var xmlChannel = new XmlChannel
                                 {
                                     ChannelId = channel.ChannelNumber,
                                     Name = channel.ChannelType.ToString(),
                                     ChannelValues = xmlChannelValues,
                                 };

                channels.Add(xmlChannel);
            }

            // Results are taken from every channel in the measurement, including lance position
            // channels skipped above. This query is lazy, so GetQuality runs at the ToArray below,
            // and a quality it does not map throws out of this method.
            var results = measurement.Channels.SelectMany(c => c.EvaluatedResults)
                                     .Where(r => r.State == State.ResultState.Valid)
                                     .Select(r => new XmlResult
                                                  {
                                                      Name = r.Name,
                                                      Quality = GetQuality(r.Quality),
                                                      Unit = r.Unit.Abbreviation,
                                                      Value = r.Value,
                                                      Index = r.EndIndex
                                                  });

            // Calculated results are not filtered by state. Their Quality is the enum name
            // "Undefined" rather than GetQuality's "None", and their Index is always -1.
            var calculatedResults = measurement.CalulatedResults
                                               .Select(r => new XmlResult
                                                            {
                                                                Name = r.Name,
                                                                Quality = EvaluatedResultQuality.Undefined.ToString(),
                                                                Unit = r.Unit.Abbreviation,
                                                                Value = r.Value,
                                                                Index = -1
                                                            });

            var xmlMeasurement = new XmlMeasurement
                                 {
                                     MeasurementId = measurement.MeasurementId,
                                     Timestamp = measurement.Timestamp,
                                     HeatNumber = measurement.HeatNumber,
                                     ErrorCode = measurement.MeasurementErrorCode.ToString(),
                                     Probe = measurement.ProbeType.ToString(),
                                     Station = placename,
                                     Channels = channels.ToArray(),
                                     Results = results.Concat(calculatedResults)
                                                      .ToArray()
                                 };

            return xmlMeasurement;
        }

        internal static void Serialize(XmlMeasurement xmlMeasurement)
        {
            try
            {
                AutomaticXmlExportSettings exportSettings;
                // The settings are read while a DataManager instance exists, and it is disposed
                // right after the read.
                using (new DataManager())
                {
                    exportSettings = AutomaticXmlExportSettings.GetSettings();
                }

                if (!exportSettings.Enabled)
                {
                    // No need for exporting
                    return;
                }

                // A missing directory is logged and the export skipped. It is not created.
                if (!Directory.Exists(exportSettings.Directory))
                {
                    MlgLogger.Instance.WriteLogEntryAssync($"Unable to save diagnostic measurement data. Directory '{exportSettings.Directory}' doesn't exist",
                                                           CategorySource.SystemAdministration, TraceEventType.Error, PriorityFilter.Administration);
                    return;
                }

                // The directory exists. Continue with exporting.
                var instrumentEntity = SystemConfigurator.Instance.GetCurrentInstrument();

                var filenamePlaceholders = new FilenamePlaceholders
                                           {
                                               Customer = instrumentEntity.Customer,
                                               City = instrumentEntity.City,
                                               Location = instrumentEntity.Location,
                                               Timestamp = xmlMeasurement.Timestamp,
                                               Station = xmlMeasurement.Station,
                                               Heatnumber = xmlMeasurement.HeatNumber
                                           };

                var filenameRenderer = new FilenameRenderer();

                var fileSystemHelper = new FileSystemHelper();

                // The configured file name template is filled from the placeholders, and the
                // helper is then asked to replace characters that are invalid in file names with
                // '^' before the name is combined with the directory.
                var filename = filenameRenderer.RenderFilename(exportSettings.Filename, filenamePlaceholders);
                filename = fileSystemHelper.ReplaceInvalidFilenameCharacters(filename, '^');

                var path = Path.Combine(exportSettings.Directory, filename);
                var fileInfo = new FileInfo(path);
                // The FileInfo returned by AddSuffixToFilename, not the one built from path,
                // decides the file that is written.
                fileInfo = filenameRenderer.AddSuffixToFilename(fileInfo);

                var xmlSerializer = new XmlSerializer(xmlMeasurement.GetType());
                var xmlWriterSettings = new XmlWriterSettings
                                        {
                                            Indent = true
                                        };

                // FileMode.Create creates the file or truncates an existing file at that path.
                using (var fileStream = new FileStream(fileInfo.FullName, FileMode.Create))
                {
                    // The writer is disposed inside the stream's using block, so buffered XML is
                    // flushed before the file is closed.
                    using (var xmlWriter = XmlWriter.Create(fileStream, xmlWriterSettings))
                    {
                        xmlSerializer.Serialize(xmlWriter, xmlMeasurement);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, "Unable to save diagnostic measurement data",
                                                       CategorySource.SystemAdministration, TraceEventType.Error, PriorityFilter.Administration);
            }
        }

        /// <summary>
        /// Maps each quality to a short label, e.g. QualityTwo to "Q2" and Undefined to "None". Any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetQuality(EvaluatedResultQuality quality)
        {
            switch (quality)
            {
                case EvaluatedResultQuality.Undefined:
                    return "None";
                case EvaluatedResultQuality.QualityOne:
                    return "Q1";
                case EvaluatedResultQuality.QualityTwo:
                    return "Q2";
                case EvaluatedResultQuality.QualityThree:
                    return "Q3";
                case EvaluatedResultQuality.QualityFour:
                    return "Q4";
                default:
                    throw new ArgumentOutOfRangeException(nameof(quality), quality, null);
            }
        }
    }
}
