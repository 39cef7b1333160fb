/*
 * Contract for configurations tied to a preset: a settable id, a read-only name, and untyped
 * cloning.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{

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

        object Clone();
    }
}
