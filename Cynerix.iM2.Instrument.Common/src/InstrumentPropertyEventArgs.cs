/*
 * Event data for a changed property, pairing a string key with an untyped value and a place id
 * that defaults to 0; none of them can change after construction.
 */
namespace Cynerix.iM2.Instrument.Common
{
    public class InstrumentPropertyEventArgs : InstrumentEventArgs
    {
        public InstrumentPropertyEventArgs(string key, object value) : this(key, value, 0)
        {
        }

        public InstrumentPropertyEventArgs(string key,object value, int placeID) : base(placeID)
        {
            Key = key;
            Value = value;
        }

        public string Key
        {
            get;
            private set;
        }

        public object Value
        {
            get;
            private set;
        }
    }
}
