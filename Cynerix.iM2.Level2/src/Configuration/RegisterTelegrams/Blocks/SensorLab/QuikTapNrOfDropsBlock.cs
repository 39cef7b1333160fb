/*
 * Supplies the drops-per-heat property from level-2 data as an Int16 register block. When the
 * property is valid, its value is returned. Otherwise the block returns its DataState, and it
 * never requests a reset.
 */
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.DataLayer;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks.SensorLab
{
    public class QuikTapNrOfDropsBlock : RegisterTelegramPlaceBlock
    {
        public QuikTapNrOfDropsBlock () : base()
        {
            ChangeType(System.TypeCode.Int16);
        }
        protected override object GetTrackedItem (Data level2Data)
        {
            object dropCounter;
            DataState dropCounterState = level2Data.TryGetProperty(KnownProperties.QuikTapNrOfDropsPerHeat.ToString(), out dropCounter);
            if(dropCounterState == DataState.Valid)
            {
                return dropCounter;
            }
            // The value reaches here only as Unused or Invalid, and it is returned as the
            // DataState itself rather than a number.
            return dropCounterState;
        }

        protected override bool ShouldReset (Data level2Data)
        {
            return false;
        }

        public override RegisterTelegramBlockTypes TypeId
        {
            get
            {
                return RegisterTelegramBlockTypes.QuikTapNrOfDropsPerHeat;
            }
        }
    }
}
