/*
 * Ethernet role: client is 0, the default, server is 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum EthernetMode
    {
        Client = 0,
        Server = 1
    }
}
