/*
 * Turns parsed TimeAwareSample records into generic Sample objects, one per input and in the same
 * order. Each output holds three values in a fixed order: a temperature value from channel 0, an
 * EMF value from channel 1 and the lance position. The state of the lance position is derived from
 * its final value. SampleIndex is left for SampleBufferReader.ConvertAndIndexSamples to set.
 */
using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Ads.SampleBufferParsers.Converter
{
    class BathLevelEmfConverter : ISampleConverter<TimeAwareSample>
    {
        public Service.General.Sample.Sample[] Convert(TimeAwareSample[] sourceSamples)
        {
            var retVal = new List<Service.General.Sample.Sample>();
            foreach (var sSample in sourceSamples)
            {
                // Only the integer timestamp is carried over; the parsed SampleTime is not used.
                var s = new Service.General.Sample.Sample {Timestamp = sSample.Timestamp};
                var t = (TmpSampleValue)SampleValue.NewInstance(ChannelType.Tmp);
                var e = (EmfSampleValue)SampleValue.NewInstance(ChannelType.Emf);
                var h = (LancePositionSampleValue)SampleValue.NewInstance(ChannelType.LancePosition);
                

                s.Values.Add(t);
                s.Values.Add(e);
                s.Values.Add(h);

                // The temperature value is marked valid without any check on the channel 0
                // readings.
                t.ChannelIsValid = true;
                t.Value = sSample.TemperatureChannel0;
                t.VoltageValue = sSample.VoltageChannel0;
                t.Voltage = sSample.VoltageChannel0;
                t.State = TmpSampleState.Valid;

                // A channel 1 voltage of 0.0015 gives an EMF Value of 1.5, while VoltageValue
                // keeps the unscaled 0.0015.
                e.ChannelIsValid = true;
                // The PLC's int.MaxValue marker, scaled by the parser like any voltage, is passed
                // on as int.MaxValue. Any other value is multiplied by 1000.
                e.Value = sSample.VoltageChannel1 == int.MaxValue / Math.Pow(10, 8) ? int.MaxValue : sSample.VoltageChannel1 * 1000;
                e.VoltageValue = sSample.VoltageChannel1;

                // The parser passes the lance position through unscaled, so the PLC's int.MaxValue
                // marker is compared directly and mapped to LancePosition.Error before the state
                // is computed.
                if (sSample.LancePosition == int.MaxValue) 
                {
                    h.Value = LancePosition.Error;
                }
                else
                {
                    h.Value = sSample.LancePosition;
                }
				h.State = LancePosition.CalculateLancePositionState(h.Value);

				retVal.Add(s);
            }
            return retVal.ToArray();
        }
    }
}
