/*
 * Supplies the row-number property from level-2 data as a one-byte register block. When the
 * property is valid, its value is returned. Otherwise the block returns its DataState, and it
 * never requests a reset.
 */
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class QuikTapRowNumberBlock : RegisterTelegramPlaceBlock
    {
        public QuikTapRowNumberBlock () : base()
        {
            ChangeType(System.TypeCode.Byte);
        }

        protected override object GetTrackedItem (Data level2Data)
        {
            object rowNumber;
            DataState rowNumberState = level2Data.TryGetProperty(KnownProperties.QuikTapRowNumber.ToString(), out rowNumber);
            if(rowNumberState == DataState.Valid)
            {
                return rowNumber;
            }
            // The value reaches here only as Unused or Invalid, and it is returned as the
            // DataState itself rather than a number.
            return rowNumberState;
        }

        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.QuikTapRowNumber;
            }
        }
    }
}
