using Cynerix.iM2.Wireless.Common.Communication;


namespace Cynerix.iM2.Wireless.Common.Parameters
{
    /// <summary>
    /// Limits for dip modules: missed samples before out of field, reject timeout, and request
    /// timeout.
    /// </summary>
    public class DipModuleParameters
    {
        /// <summary>
        /// How many missed samples before the module is considered to be out of field.
        /// </summary>
        public byte MaxMissingSamples { get; private set; }

        public long RejectTimeout { get; private set; }

        /// <summary>
        /// Time before failing a set of command messages (in msec).
        /// </summary>
        public int RequestTimeout { get; private set; }

        /// <summary>
        /// Defaults are one missed sample, 5000 reject timeout and 2000 ms request timeout.
        /// </summary>
        public DipModuleParameters(byte maxMissingSamples = 1, long rejectTimeout = 5000, int requestTimeout = 2000)
        {
            MaxMissingSamples = maxMissingSamples;
            RejectTimeout = rejectTimeout;
            RequestTimeout = requestTimeout;
        }
    }
}
