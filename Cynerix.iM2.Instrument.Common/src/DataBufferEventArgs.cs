/*
 * Event data carrying a raw byte buffer and the object that produced it; both stay settable after
 * construction.
 */
using System;
using System.Runtime.Serialization;
namespace Cynerix.iM2.Instrument.Common
{
    /// <summary>
    /// Registers the ADS subclass so data-contract and XML serializers can handle instances
    /// declared as this base type.
    /// </summary>
    [KnownType(typeof(Cynerix.iM2.Instrument.Common.Ads.AdsInputBufferEventArgs))]
    [System.Xml.Serialization.XmlInclude(typeof(Cynerix.iM2.Instrument.Common.Ads.AdsInputBufferEventArgs))]
    public class DataBufferEventArgs : EventArgs
    {
        public DataBufferEventArgs() : this(null, new byte[0])
        {
        }

        public DataBufferEventArgs( object sender, byte[] dataBuffer )
        {
            Sender = sender;
            DataBuffer = dataBuffer;
        }

        public byte[] DataBuffer { get; set; }

        public object Sender { get; set; }
    }
}
