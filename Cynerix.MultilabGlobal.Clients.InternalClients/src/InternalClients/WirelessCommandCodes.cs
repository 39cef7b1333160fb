/*
 * Integer codes for two wireless commands: set ADC and set burnout.
 */
namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public enum WirelessCommandCodes : int
    {
        CMD_SET_ADC = 0x0010,
        CMD_SET_BURNOUT = 0x0026,
    }
}
