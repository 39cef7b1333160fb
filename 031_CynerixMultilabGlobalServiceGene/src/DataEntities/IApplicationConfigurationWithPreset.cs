namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    using Cynerix.MultilabGlobal.Service.General.DataAccessObjects.Config;
    using Cynerix.MultilabGlobal.Service.General.DataAccessObjects.Core;

    public interface IApplicationConfigurationWithPreset
    {
        int PresetId
        {
            get;
            set;
        }

        string PresetName
        {
            get;
        }

        /// <summary>
        /// Returns object, so callers cast the clone back to the type they need.
        /// </summary>
        object Clone();
    }
}
