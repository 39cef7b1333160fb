/*
 * Packs the battery and RSSI properties from level-2 data into one 16-bit register value, or
 * returns a DataState when either property is missing or invalid. The constructor sets the block
 * type to UInt16, and ShouldReset never asks for a reset.
 */
using Cynerix.iM2.Level2.DataLayer;
using System;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class QubeInfoSmallBlock : RegisterTelegramPlaceBlock
    {
        public QubeInfoSmallBlock () : base()
        {
            ChangeType(TypeCode.UInt16);
        }

        protected override object GetTrackedItem (Data level2Data)
        {
            object battery;
            DataState batteryState = level2Data.TryGetProperty(KnownProperties.QubeBattery.ToString(), out battery);

            object rssi;
            DataState rssiState = level2Data.TryGetProperty(KnownProperties.QubeRssi.ToString(), out rssi);

            // If either property is missing, mark the block unused
            if(batteryState == DataState.Unused
                || rssiState == DataState.Unused)
            {
                // Unused is checked before Invalid, so Unused on one property and Invalid on the
                // other yields Unused.
                return DataState.Unused;
            }
            // If either property is invalid, mark the block invalid.
            if(batteryState == DataState.Invalid
                || rssiState == DataState.Invalid)
            {
                return DataState.Invalid;
            }
            // Convert.ToByte throws OverflowException for numbers outside 0 to 255.
            byte batteryValue = Convert.ToByte(battery);
            byte rssiValue = Convert.ToByte(rssi);

            // On a little-endian host, battery is the low byte and RSSI the high byte: battery 80
            // with RSSI 200 gives 0xC850, which is 51280.
            return BitConverter.ToUInt16(new byte[] { batteryValue, rssiValue }, 0);
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.QubeInfoSmall;
            }
        }
        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }
    }
}
