/*
 * Cloud transport choice; None is 0, so Udp is 1 and Tcp 2.
 */
namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public enum CloudCommunicationProtocol
    {
        None = 0,
        Udp,
        Tcp
    }
}
