using Cynerix.iM2.Wireless.Common.Communication;


namespace Cynerix.iM2.Wireless.Common.Parameters
{
    /// <summary>
    /// Timing settings for cast modules, both in milliseconds.
    /// </summary>
    public sealed class CastModuleParameters
    {
        /// <summary>
        /// Time without receiving signal from module before connection is considered lost (in msec).
        /// </summary>
        public double TimeConnectionLost { get; private set; }

        /// <summary>
        /// Time before failing a set of command messages (in msec).
        /// </summary>
        public int RequestTimeout { get; private set; }

        /// <summary>
        /// Defaults are 30 s until the connection is lost and 2 s per request.
        /// </summary>
        public CastModuleParameters(double timeConnectionLost = 30000, int requestTimeout = 2000)
        {
            TimeConnectionLost = timeConnectionLost;
            RequestTimeout = requestTimeout;
        }
    }
}
