/*
 * Marks a message as a response (0) or a command (1).
 */
namespace Cynerix.iM2.Hardware.Anybus.Message
{
    internal enum ObjectMessageType
    {
        Response = 0x0,
        Command = 0x1
    };
}
