using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The instrument's wireless lock settings changed.
    /// </summary>
    public class MlgOperationArgumentWirelessSafety : MlgOperationArgumentBase
    {
        public InstrumentEntity InstrumentEntity { get; set; }
    }
}
