using Cynerix.MultilabGlobal.Service.General.HeatNumber;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A new next heat number for a place.
    /// </summary>
    public class MlgOperationArgumentHeatNumber : MlgOperationArgumentBase
    {
        public HeatNumberInfo HeatNumberInfo { get; set; }
    }
}
