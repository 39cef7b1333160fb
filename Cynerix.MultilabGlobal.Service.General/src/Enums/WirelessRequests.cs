/*
 * Wireless request kinds numbered 0 to 2, with Undefined first.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum WirelessRequests
    {
        WREQ_Undefined,
        WREQ_ListPlaces,
        WREQ_AssociateWirelessNodeToPlace,
    }
}
