/*
 * Converts a batch of parsed PLC records into generic Sample objects.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Ads.SampleBufferParsers.Converter
{
    interface ISampleConverter<in T>
    {
        Service.General.Sample.Sample[] Convert(T[] sourceSamples);
    }
}
