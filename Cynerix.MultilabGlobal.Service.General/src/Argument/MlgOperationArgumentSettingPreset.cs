using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The setting presets after a preset was activated (IsActive marks the active one).
    /// </summary>
    public class MlgOperationArgumentSettingPreset : MlgOperationArgumentBase
    {
        public List<SettingPreset> PresetChanged { get; set; }
    }
}
