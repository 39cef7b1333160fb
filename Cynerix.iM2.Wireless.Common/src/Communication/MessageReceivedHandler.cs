using System;

namespace Cynerix.iM2.Wireless.Common.Communication
{
    /// <summary>
    /// The employed message handler to receive wireless RF Rx messages.
    /// </summary>
    public delegate void MessageReceivedHandler(int rxRSSI, UInt32 mac, byte[] data);
    /// <summary>
    /// The employed message handler to receive wireless RF TX message status.
    /// </summary>
    public delegate void MessageTxStatusReceivedHandler(int rxRSSI, UInt32 mac, bool success);
}
