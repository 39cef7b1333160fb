/*
 * Data common to both frame directions: the message bytes and the settable process data.
 */
using Cynerix.iM2.Hardware.Anybus.DataHandling;
using Cynerix.iM2.Hardware.Anybus.Utils;

namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.Contracts
{
    internal interface ITelegramFrame
    {
        byte[] Message { get; }
        byte[] ProcessData { get; set; }
    }
}
