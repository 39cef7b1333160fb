/*
 * Maps an application type to its cloud channel mappings, result items, and a measurement type
 * looked up by display name.
 */
namespace Cynerix.MultilabGlobal.Service.General.Cloud.Configuration
{
    public interface ICloudMeasurementTypeMapping
    {
        int ApplicationTypeId { get; }

        CloudChannelMapping[] Channels { get; }

        MappingItem[] Results { get; }

        string GetMeasurementType( string applicationDisplayName );
    }
}
