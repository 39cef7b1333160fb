/*
 * One JSON entry holding a feature's enum name and its enabled flag.
 */
namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures.Serialization
{
    public class StoredFeature
    {
        public string FeatureName { get; set; }
        public bool Enabled { get; set; }
    }
}
