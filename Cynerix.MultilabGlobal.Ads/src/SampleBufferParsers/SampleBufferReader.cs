/*
 * Reads a PLC buffer variable over ADS and turns it into indexed samples. The record layout comes
 * from an ISampleParser and the conversion from an ISampleConverter. Parse fetches the variable by
 * name into a stream of the given length, then asks the parser for records until the stream is
 * consumed. ConvertAndIndexSamples passes those records to the converter and numbers the results
 * with evenly spaced indices.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.iM2.Logging;
using TwinCAT.Ads;
using Cynerix.MultilabGlobal.Ads.SampleBufferParsers.Converter;
using System.Diagnostics;
using System;

namespace Cynerix.MultilabGlobal.Ads.SampleBufferParsers
{
    class SampleBufferReader<T>
    {
        private readonly ISampleParser<T> _sampleParser;
        private readonly ISampleConverter<T> _sampleConverter;

        public SampleBufferReader(ISampleParser<T> sampleParser, ISampleConverter<T> sampleConverter)
        {
            _sampleParser = sampleParser;
            _sampleConverter = sampleConverter;
        }

        public List<T> Parse(int plcPort, string variableName, int adsStreamLength)
        {
            var samples = new List<T>();
            using (var adsStream = new AdsStream(adsStreamLength))
            {
                using (var reader = new AdsBinaryReader(adsStream))
                {
                    MlgLogger.Instance.WriteLogEntryAssync($"Creating variable handle on port {plcPort} for variable {variableName}",
                        CategorySource.Ads, TraceEventType.Information, PriorityFilter.LowestPriority);
                    var variable = AdsManager.CreateVariableHandle(plcPort, variableName);
                    // Uses the port's shared client from ClientFactory, which connects it on first
                    // use; the read fills the stream, so the stream is rewound before parsing.
                    ClientFactory.Instance.RetrieveClient(plcPort).Read(variable, adsStream);
                    adsStream.Position = 0;
                    try
                    {
                        // Loops while bytes remain, so adsStreamLength should be a multiple of the
                        // record size (52 bytes for BathLevelEmfSampleParser); a read past the end
                        // that raises EndOfStreamException is logged, and the records parsed
                        // before it are returned.
                        while (adsStream.Position < adsStream.Length)
                        {
                            var sample = _sampleParser.Parse(reader);
                            samples.Add(sample);
                        }
                    }
                    catch (EndOfStreamException ex)
                    {
                        MlgLogger.Instance.WriteLogEntryAssync(ex, "Error parsing samples from stream", 
                            TraceEventType.Error, PriorityFilter.HighestPriority);
                    }
                }
            }
            return samples;
        }

        public Service.General.Sample.Sample[] ConvertAndIndexSamples(T[] sourceSamples, decimal startIndex, decimal sampleInterval)
        {
            var convertedSamples = _sampleConverter.Convert(sourceSamples);
            // The counter is advanced before each assignment, so the first sample gets startIndex
            // + sampleInterval: start 100 with interval 0.5 gives 100.5, 101.0, 101.5. Decimal
            // keeps the repeated additions free of binary rounding drift until each value is cast
            // to double.
            var dCounter = startIndex;
            foreach (var s in convertedSamples)
            {
                dCounter += sampleInterval;
                s.SampleIndex = (double) dCounter;
            }
            return convertedSamples;
        }
    }
}
