/*
 * Decodes one fixed-layout record from an ADS byte stream into a TimeAwareSample: the sample time,
 * an integer timestamp, voltage, temperature and resistance for each of two channels, and a lance
 * position. Each record takes 52 bytes: 16 for the date, 4 for the timestamp, 24 for the six
 * channel integers and 8 for the double.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Beckhoff;
using TwinCAT.Ads;

namespace Cynerix.MultilabGlobal.Ads.SampleBufferParsers
{
    class BathLevelEmfSampleParser : ISampleParser<TimeAwareSample>
    {
        public TimeAwareSample Parse(AdsBinaryReader reader)
        {
            // Initializer order is read order; voltages are divided by 10^8 and temperatures by
            // 10^3, so a raw voltage of 150000000 gives 1.5 and a raw temperature of 1500 gives
            // 1.5.
            return new TimeAwareSample
            {
                SampleTime = ReadDateTime(reader),
                Timestamp = reader.ReadInt32(),
                VoltageChannel0 = reader.ReadInt32()/ Math.Pow(10, 8),
                TemperatureChannel0 = reader.ReadInt32()/ Math.Pow(10, 3) ,
                ResistanceChannel0 = reader.ReadInt32(),
                VoltageChannel1 = reader.ReadInt32()/ Math.Pow(10, 8),
                TemperatureChannel1 = reader.ReadInt32() / Math.Pow(10, 3),
                ResistanceChannel1 = reader.ReadInt32(),
                LancePosition = reader.ReadDouble(),

            };
        }

        private DateTime ReadDateTime(AdsBinaryReader reader)
        {
            Int16 Year = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 Month = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            // The day field spans four bytes, and its value is taken from the last two.
            Int16 Day = BitConverter.ToInt16(reader.ReadBytes(4), 2);
            Int16 Hour = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 Minute = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 Second = BitConverter.ToInt16(reader.ReadBytes(2), 0);
            Int16 Millisecond = BitConverter.ToInt16(reader.ReadBytes(2), 0);

            DateTime sampleTime = DateTime.MinValue;
            try
            {
                // Any out-of-range combination, such as month 0, makes the constructor throw and
                // yields DateTime.MinValue.
                sampleTime = new DateTime(Year, Month, Day, Hour, Minute, Second, Millisecond);
            }
            catch (Exception ex)
            {
                sampleTime = DateTime.MinValue;
            }

            return sampleTime;
        }
    }
}
