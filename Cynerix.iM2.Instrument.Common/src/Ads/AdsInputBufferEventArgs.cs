/*
 * Byte-buffer event data tagged with its source variable name; the parameterless constructor
 * yields a null sender, empty array and empty name.
 */
namespace Cynerix.iM2.Instrument.Common.Ads
{
    public class AdsInputBufferEventArgs : DataBufferEventArgs
    {
        public AdsInputBufferEventArgs() : this(null, new byte[0], string.Empty)
        {
        }

        public AdsInputBufferEventArgs(object sender, byte[] dataBuffer, string variableName) : base(sender, dataBuffer)
        {
            VariableName = variableName;
        }

        public string VariableName { get; set; }

    }
}
