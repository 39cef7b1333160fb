namespace Cynerix.MultilabGlobal.Service.General.PreviewFeatures
{
    /// <summary>
    /// The name and description of a preview feature, which is off until enabled.
    /// </summary>
    public class FeatureDefinition
    {
        public Features Feature { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public PreviewFeature ToFeature()
        {
            return new PreviewFeature { Feature = Feature, Name = Name, Description = Description };
        }
    }
}
