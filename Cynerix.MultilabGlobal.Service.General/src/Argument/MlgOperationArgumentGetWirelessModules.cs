using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Asks for the wireless module connected to the place; the handler fills ConnectedModule (null when none).
    /// </summary>
    public class MlgOperationArgumentGetWirelessModules : MlgOperationArgumentPlaceBase
    {
        public WirelessModule ConnectedModule { get; set; }
    }
}
