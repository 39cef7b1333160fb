using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// One line of the Level2 communication log (sent, received, connected...) of a channel, for the troubleshooting view.
    /// </summary>
    public class MlgOperationArgumentLevel2ActionLog : MlgOperationArgumentBase
    {
        public MlgOperationArgumentLevel2ActionLog()
        {
        }

        public MlgOperationArgumentLevel2ActionLog(CommunicationType communicationType, string log, string source = null)
        {
            CommunicationType = communicationType;
            Log = log;
            Source = source;
        }

        public CommunicationType CommunicationType { get; set; }

        public string Log { get; set; }

        /// <summary>The connection or port the line is about, when there is one.</summary>
        public string Source { get; set; }
    }
}
