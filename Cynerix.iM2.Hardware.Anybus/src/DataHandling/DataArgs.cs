/*
 * Event arguments that carry a raw byte array to handlers.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.DataHandling
{
    public class DataArgs : EventArgs
    {
        public byte[] Value { get; set; }
    }
}
