using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The display settings of the activated settings set, for the instrument's displays.
    /// </summary>
    public class MlgOperationArgumentDisplaySetting : MlgOperationArgumentBase
    {
        public InstrumentDisplaySettings DisplaySetting { get; set; }
    }
}
