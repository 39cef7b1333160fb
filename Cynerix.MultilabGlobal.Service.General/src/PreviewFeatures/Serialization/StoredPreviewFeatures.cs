/*
 * Root JSON object of the preview features file, wrapping all stored entries.
 */
namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures.Serialization
{
    public class StoredPreviewFeatures
    {
        public StoredFeature[] Features { get; set; }
    }
}
