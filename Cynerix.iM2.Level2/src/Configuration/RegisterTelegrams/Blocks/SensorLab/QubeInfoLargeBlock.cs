/*
 * Packs the battery and RSSI properties from level-2 data into one 32-bit register value, or
 * returns a DataState when either property is missing or invalid. The constructor sets the block
 * type to UInt32, and ShouldReset never asks for a reset.
 */
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.DataLayer;
using System;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class QubeInfoLargeBlock : RegisterTelegramPlaceBlock
    {
        public QubeInfoLargeBlock () : base()
        {
            ChangeType(TypeCode.UInt32);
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

            // On a little-endian host, battery and RSSI fill the two high bytes: battery 80 with
            // RSSI 200 gives 0xC8500000.
            return BitConverter.ToUInt32(new byte[] { 0, 0, batteryValue, rssiValue }, 0);
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.QubeInfoLarge;
            }
        }
        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }
    }
}
