using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Switches the red-lamp blinking of the place on or off.
    /// </summary>
    public class MlgOperationArgumentAutomationRedBlinking : MlgOperationArgumentPlaceBase
    {
        public OnOffState Blinking { get; set; }
    }
}
