using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Operation argument carrying the state of a wireless place
    /// </summary>
    public class MlgOperationArgumentWirelessModuleState : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the wireless place state.
        /// </summary>
        public WirelessPlaceState State { get; set; }
    }
}
