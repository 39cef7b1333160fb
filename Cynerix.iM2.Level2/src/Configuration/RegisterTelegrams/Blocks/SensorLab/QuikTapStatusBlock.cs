/*
 * Supplies the QuikTapStatusBlock property from level-2 data as a one-byte register block. When
 * the property is valid, its value is returned. Otherwise the block returns its DataState, and it
 * never requests a reset.
 */
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class QuikTapStatusBlock : RegisterTelegramPlaceBlock
    {
        public QuikTapStatusBlock () : base()
        {
            ChangeType(System.TypeCode.Byte);
        }

        protected override object GetTrackedItem (Data level2Data)
        {
            object statusValue;
            DataState statusState = level2Data.TryGetProperty(KnownProperties.QuikTapStatusBlock.ToString(), out statusValue);
            if(statusState == DataState.Valid)
            {
                return statusValue;
            }
            // The value reaches here only as Unused or Invalid, and it is returned as the
            // DataState itself rather than a number.
            return statusState;
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.QuikTapStatus;
            }
        }

        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }
    }
}
