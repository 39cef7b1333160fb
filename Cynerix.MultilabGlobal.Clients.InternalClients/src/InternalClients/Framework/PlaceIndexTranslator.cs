/*
 * Turns a Places value into its underlying integer, with no range check.
 */
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Framework
{
    public sealed class PlaceIndexTranslator
    {
        public int GetPlaceIndex(Places place)
        {
            return (int)place;
        }
    }
}
