/*
 * Base event data for instrument events, identifying the place by an integer id that defaults to 0
 * and is fixed at construction.
 */
namespace Cynerix.iM2.Instrument.Common
{
    using System;

    public class InstrumentEventArgs : EventArgs
    {
        public InstrumentEventArgs() : this(0)
        {
        }

        public InstrumentEventArgs( int placeID )
        {
            PlaceID = placeID;
        }
        public int PlaceID
        {
            get;
            private set;
        }
    }
}
