using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Lamp
{
    /// <summary>
    /// Wanted state of the signal lamps of one place. A lamp left out of an initializer stays
    /// UnChanged.
    /// </summary>
    public class Lamps
    {
        public OnOffState Green { get; set; } = OnOffState.UnChanged;

        public OnOffState Yellow { get; set; } = OnOffState.UnChanged;

        public OnOffState Red { get; set; } = OnOffState.UnChanged;

        public OnOffState Blue { get; set; } = OnOffState.UnChanged;

        public OnOffState HornOrBlueLamp { get; set; } = OnOffState.UnChanged;
    }
}
