/*
 * Serial framing protocols, with NoProtocol at 0 and 3964R variants at 3 and 4.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum Protocol
    {
        NoProtocol = 0,
        STX_BCC_ETX = 1,
        STX_ETX_BCC = 2,
        Serial_3964R = 3,
        Serial_3964R_RK512 = 4
    }
}
