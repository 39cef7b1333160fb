/*
 * Finds gaps between two sample timestamps and fills them with placeholder samples whose readings
 * are invalid and NaN. GenerateSamples rounds the timestamp difference to whole steps of
 * _timeStampSteps. For a forward gap, or for a counter that wrapped past int.MaxValue, it lazily
 * builds one InstrumentSample per missing step. CountMissedSamples calls it with one channel only
 * to count the gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Wireless.CommandParser.Argument;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public class LostSamplesHelper
    {
        /// <summary>
        /// Width of one sample step in timestamp units. Dividing by it gives a step index, and
        /// multiplying by it turns an index back into a timestamp.
        /// </summary>
        private static long _timeStampSteps = 100000;

        public static uint CountMissedSamples(Sample currentSample, Sample previousSample)
        {
            if (previousSample == null)
            {
                // With no previous sample there is nothing to compare against, so nothing counts
                // as missed.
                return 0;
            }

            return (uint) GenerateSamples(currentSample.Timestamp, previousSample.Timestamp, 1).Count();
        }

        public static long ParseTimeStamp(long timeStamp)
        {
            return timeStamp / _timeStampSteps;
        }

        public static IEnumerable<InstrumentSample> GenerateSamples(long currentTimestamp, long previousTimestamp,
            int nrOfChannels)
        {
            // A timestamp of -1 on either side yields no samples.
            if (currentTimestamp == -1 || previousTimestamp == -1)
            {
                return Enumerable.Empty<InstrumentSample>();
            }

            // Difference in whole steps, rounded. Example: current 500000 and previous 200000 give
            // 3, so steps 3 and 4 (timestamps 300000 and 400000) are generated.
            long dif = (long) Math.Round(((double) currentTimestamp - previousTimestamp) / _timeStampSteps, 0);

            //Check if the timestamps are equal
            if (dif == 0)
            {
                return Enumerable.Empty<InstrumentSample>();
            }

            //Check if there are samples inbetween
            if (dif > 1)
            {
                return CreateSamples(ParseTimeStamp(previousTimestamp) + 1, ParseTimeStamp(currentTimestamp) - 1, nrOfChannels);
            }

            //Check if there were samples inbetween, while the counter overflows
            if (dif < 1 && int.MaxValue - previousTimestamp + currentTimestamp < _timeStampSteps + 100)
            {
                // A difference below one step counts as a wrap only when the distance from
                // previous up to int.MaxValue, plus current, is under one step plus 100. The
                // missing steps are then those after previous up to int.MaxValue's step, followed
                // by those from step 0 up to just before current.
                return CreateSamples(ParseTimeStamp(previousTimestamp) + 1, ParseTimeStamp(int.MaxValue),
                    nrOfChannels).Union(CreateSamples(0, ParseTimeStamp(currentTimestamp) - 1, nrOfChannels));
            }

            // A difference of exactly one step, or a backward one that is not a wrap, means
            // nothing is missing.
            return Enumerable.Empty<InstrumentSample>();
        }

        private static IEnumerable<InstrumentSample> CreateSamples(long startTimeStamp, long endTimeStamp, int numberOfChannels)
        {
            // The range is inclusive; when start exceeds end, nothing is yielded. Because the
            // method is an iterator, the temperature mode is read only when the result is
            // enumerated.
            for (long i = startTimeStamp; i <= endTimeStamp; i++)
            {
                var newSample = new InstrumentSample
                {
                    Timestamp = (i * _timeStampSteps)
                };

                for (int nc = 0; nc < numberOfChannels; nc++)
                {
                    newSample.Values.Add(new InstrumentSampleValue()
                    {
                        IsValid = false,
                        Resistance = double.NaN,
                        Temperature = double.NaN,
                        Voltage = double.NaN,
                        TemperatureMode = SystemConfigurator.Instance.GetCurrentTemperatureMode()
                    });
                }

                yield return newSample;
            }
        }
    }
}
