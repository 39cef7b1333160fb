namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A wireless scoreboard disconnected.
    /// </summary>
    public class MlgOperationArgumentScoreboardDisconnected : MlgOperationArgumentBase
    {
        public string PanId { get; set; }

        /// <summary>
        /// Both identifiers are kept as given, and nothing here checks them.
        /// </summary>
        public string ConnectionIdentifier { get; set; }
    }
}
