/*
 * Event data delivering one Sample for a place; the one-argument form uses place 0 and the sample
 * is fixed at construction.
 */
namespace Cynerix.iM2.Instrument.Common
{
    public class InstrumentSampleEventArgs : InstrumentEventArgs
    {
        public InstrumentSampleEventArgs( Sample sample ) : this( sample, 0 )
        {
        }

        public InstrumentSampleEventArgs( Sample sample, int placeID ) : base( placeID )
        {
            Sample = sample;
        }

        public Sample Sample
        {
            get;
            private set;
        }
    }
}
