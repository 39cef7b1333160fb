namespace Cynerix.iM2.Level2.Utils
{
    using System;
    using Cynerix.iM2.Level2.PhysicalLayer.Beckhoff;
    using System.Text;
    using System.Threading;
    using Cynerix.iM2.Logging;

    /// <summary>
    /// Represents a bus writer logger using which data can be logged using registered bus writers.
    /// </summary>
    public static class RegisterLogger
    {
        /// <summary>
        /// Counter shared across threads, read and updated only through Interlocked.
        /// </summary>
        private static long _outputSequenceId = 0;

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="logMessage">Message to be logged.</param>
        public static void Log(string logMessage)
        {
            SyncLogger.LogCategory(CategorySource.L2ReadRegister, logMessage);
        }
        /// <summary>
        /// Logs the ADS output written.
        /// </summary>
        /// <param name="bus">The bus in use.</param>
        /// <param name="data">The data.</param>
        /// <param name="dataOffset">The data offset.</param>
        public static void LogAdsBusOutputWritten(AdsBusBase bus, byte[] data, int dataOffset)
        {
            // After the increment reaches long.MaxValue, the counter is reset to 1 so it never
            // wraps to negative numbers; the id returned by the increment is still used for this
            // line.
            var outputSequenceId = Interlocked.Increment(ref _outputSequenceId);
            Interlocked.CompareExchange(ref _outputSequenceId, 1, long.MaxValue);

            // convert bytes to string
            var bytesString = "0x " + BitConverter.ToString(data);
            // Both hex and ASCII forms are logged, so text telegrams are readable and binary ones
            // are exact. Control bytes appear as they are in the log.
            var asciiString = Encoding.ASCII.GetString(data);

            // determine bus type
            var busType = bus.GetType().Name;

            // log to file
            Log(string.Format("TX;{0};{1};{2};{3};{4};{5};{6};{7}", outputSequenceId, busType, bus.AdsPort, bus.IndexGroup, bus.Offset, dataOffset, bytesString, asciiString));
        }
    }
}
