namespace Cynerix.iM2.Instrument
{
    /// <summary>
    /// Marker for one value of a <see cref="SampleWithValues{T}"/>.
    /// </summary>
    public interface ISampleValue
    {
    }
}
