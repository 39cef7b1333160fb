namespace Cynerix.MultilabGlobal.Service.General.Application
{
    using Cynerix.MultilabGlobal.Service.General.DataEntities;
    using Cynerix.MultilabGlobal.Service.General.Result;

    /// <summary>
    /// Contains information about a scoreboard result.
    /// </summary>
    public class ScoreboardResultInfo
    {
        /// <summary>
        /// Gets or sets the Id of the area where this result should be displayed.
        /// </summary>
        public int AreaId { get; set; }

        /// <summary>
        /// Gets or sets the display sequence of this result.
        /// </summary>
        public int DisplaySequence { get; set; }

        /// <summary>
        /// Gets or sets the result object containing the information from the measurement.
        /// </summary>
        public ResultBase Result { get; set; }

        /// <summary>
        /// Gets or sets the results color.
        /// </summary>
        public ScoreboardResultColor Color { get; set; }

        /// <summary>
        /// Gets or sets the evaluation id.
        /// </summary>
        public int EvaluationId { get; set; }

        /// <summary>
        /// Gets or sets the amount of decimals to show.
        /// </summary>
        public int NumberOfDecimals { get; set; }
    }
}
