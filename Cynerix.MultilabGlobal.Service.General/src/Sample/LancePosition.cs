namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    using Cynerix.MultilabGlobal.Service.General.State;
    using System;

    /// <summary>
    /// Describes a position of the lance at a certain time
    /// </summary>
    public class LancePosition
    {
        /// <summary>
        /// Mark for no value
        /// </summary>
        public const int NoEvaluation = -99999;

        /// <summary>
        /// Mark for Error
        /// </summary>
        public const int Error = -99998;

        /// <summary>
        /// Gets or sets the timestamp
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the lance position in mm
        /// </summary>
        public double Position { get; set; }

        /// <summary>
        /// Gets or sets the state of the position
        /// </summary>
        public LancePositionState State { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LancePosition"/> class.
        /// </summary>
        /// <param name="timeStamp">The timestamp</param>
        /// <param name="position">The lance position in mm</param>
        public LancePosition(DateTime timeStamp, double position)
        {
            this.Timestamp = timeStamp;
            this.Position = position;

            // Exact equality with the marker values decides the state. Any other value, including
            // other negative numbers, counts as valid.
            if (position == LancePosition.NoEvaluation)
            {
                this.State = LancePositionState.NoEvaluation;
                return;
            }

            if (position == LancePosition.Error)
            {
                this.State = LancePositionState.Error;
                return;
            }

            this.State = LancePositionState.IsValid;
        }

        /// <summary>
        /// Applies the same classification as the constructor, for positions that have no
        /// LancePosition instance.
        /// </summary>
        public static LancePositionState CalculateLancePositionState(double position)
        {
            if (position == LancePosition.NoEvaluation)
            {
                return LancePositionState.NoEvaluation;
            }

            if (position == LancePosition.Error)
            {
                return LancePositionState.Error;
            }

            return LancePositionState.IsValid;
        }
    }
}
