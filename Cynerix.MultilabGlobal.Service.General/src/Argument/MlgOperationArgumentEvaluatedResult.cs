using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using System;
using System.Dynamic;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The completion flags are separate booleans and are not derived from EvaluatedResult.
    /// </summary>
    public class MlgOperationArgumentEvaluatedResult : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// This contains the results from the DataEvaluation for each channel.
        /// </summary>
        public EvaluatedResult EvaluatedResult { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether eval 0 is completed
        /// </summary>
        public Boolean Evaluation0Completed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether eval 1 is completed
        /// </summary>
        public Boolean Evaluation1Completed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whetereval 2 is completed
        /// </summary>
        public Boolean Evaluation2Completed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether eval 3 is completed
        /// </summary>
        public Boolean Evaluation3Completed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether no evaluation was found
        /// </summary>
        public Boolean NoEvaluationFound { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ChekMate measurement was detected
        /// </summary>
        public Boolean CheckMateMeasurementDetected { get; set; }
    }
}
