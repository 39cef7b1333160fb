/*
 * Reads one record of type T from the reader's current position.
 */
using TwinCAT.Ads;

namespace Cynerix.MultilabGlobal.Ads.SampleBufferParsers
{
    interface ISampleParser<out T>
    {
        T Parse(AdsBinaryReader reader);
    }
}
