/*
 * Property-change event data narrowed to a channel: the two-argument form defaults both place and
 * channel to 0, and ChannelId is fixed at construction.
 */
namespace Cynerix.iM2.Instrument.Common
{
    public class ChannelPropertyEventArgs : InstrumentPropertyEventArgs
    {
        public ChannelPropertyEventArgs(string key, object value) : this( key, value, 0, 0 )
        {
        }

        public ChannelPropertyEventArgs( string key, object value, int placeID, int channelID ) : base ( key, value, placeID )
        {
            ChannelId = channelID;
        }

        public int ChannelId
        {
            get;
            private set;
        }
    }
}
