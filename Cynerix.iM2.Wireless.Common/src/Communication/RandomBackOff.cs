namespace Cynerix.iM2.Wireless.Common.Communication
{
    /// <summary>
    /// The available options for the random back off time.
    /// </summary>
    public enum RandomBackOff : byte
    {
        /// <summary>
        /// A random back off time of 1 packet time.
        /// </summary>
        PacketTimes1 = 0,
        /// <summary>
        /// A random back off time of 2 packet times.
        /// </summary>
        PacketTimes2 = 1,
        /// <summary>
        /// A random back off time of 4 packet times.
        /// </summary>
        PacketTimes4 = 3,
        /// <summary>
        /// A random back off time of 8 packet times.
        /// </summary>
        PacketTimes8 = 7,
        /// <summary>
        /// A random back off time of 16 packet times.
        /// </summary>
        PacketTimes16 = 15,
        /// <summary>
        /// A random back off time of 32 packet times.
        /// </summary>
        PacketTimes32 = 31,
        /// <summary>
        /// A random back off time of 64 packet times.
        /// </summary>
        PacketTimes64 = 63,
        /// <summary>
        /// A random back off time of 128 packet times.
        /// </summary>
        PacketTimes128 = 127,
        /// <summary>
        /// A random back off time of 256 packet times.
        /// </summary>
        PacketTimes256 = 255
    }
}
