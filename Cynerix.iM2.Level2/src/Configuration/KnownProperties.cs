/*
 * Names of the properties that register blocks look up in level-2 data; lookups use ToString() of
 * a member, so renaming one changes its lookup key.
 */
namespace Cynerix.iM2.Level2.Configuration
{
    public enum KnownProperties
    {
        PlaceError,
        PlaceHeatNumber,
        PlaceName,
        PlaceProbeType,
        PlaceStatus,
        PlaceMeasurementTimeStamp,
        ChannelInfo,
        ChannelResistance,
        PlaceBathLevelEmfInfo,
        StatusBlockInt16,
        QuikTapRowNumber,
        QuikTapRowCounter,
        QuikTapNrOfDropsPerHeat,
        QuikTapStatusBlock,
        QubeBattery,
        QubeRssi,
        StatusByte,
    }
}
