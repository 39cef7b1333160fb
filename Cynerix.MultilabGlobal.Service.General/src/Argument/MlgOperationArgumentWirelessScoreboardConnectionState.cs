using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A wireless scoreboard is connected.
    /// </summary>
    public class MlgOperationArgumentWirelessScoreboardConnectionState : MlgOperationArgumentBase
    {
        public string PanId { get; set; }

        public string ConnectionIdentifier { get; set; }

        /// <summary>
        /// This is a plain DateTime, and nothing here fixes whether it is local or UTC.
        /// </summary>
        public DateTime ConnectedSince { get; set; }
    }
}
