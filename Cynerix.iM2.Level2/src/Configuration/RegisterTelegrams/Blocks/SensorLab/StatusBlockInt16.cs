/*
 * Supplies the StatusBlockInt16 property from level-2 data as a register block whose declared type
 * is UInt16. When the property is valid, its value is returned. Otherwise the block returns its
 * DataState, and it never requests a reset.
 */
using Cynerix.iM2.Level2.DataLayer;
using Cynerix.iM2.Level2.Utils;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class StatusBlockInt16 : RegisterTelegramPlaceBlock
    {
        public StatusBlockInt16 () : base()
        {
            ChangeType(System.TypeCode.UInt16);
        }
        protected override object GetTrackedItem (Data level2Data)
        {
            object rowCounter;
            DataState rowCounterState = level2Data.TryGetProperty(KnownProperties.StatusBlockInt16.ToString(), out rowCounter);
            if(rowCounterState == DataState.Valid)
            {
                return rowCounter;
            }
            // The value reaches here only as Unused or Invalid, and it is returned as the
            // DataState itself rather than a number.
            return rowCounterState;
        }

        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.StatusBlockInt16;
            }
        }
    }
}
