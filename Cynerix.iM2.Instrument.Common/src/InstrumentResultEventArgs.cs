/*
 * Event data delivering one Result for a place; the one-argument form uses place 0 and the result
 * cannot be swapped afterwards.
 */
namespace Cynerix.iM2.Instrument.Common
{
    public class InstrumentResultEventArgs : InstrumentEventArgs
    {
        public InstrumentResultEventArgs( Result result ) : this( result, 0 )
        {
        }

        public InstrumentResultEventArgs( Result result, int placeID ) : base( placeID )
        {
            Result = result;
        }

        public Result Result
        {
            get;
            private set;
        }
    }
}
