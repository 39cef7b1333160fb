using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by CommandName.StopSearchingBathLevel.
    /// 
    ///   <example>
    ///     This sample shows how to call the stop searching bath level
    ///     <code>
    ///         MlgOperationArgumentStopSearchingBathLevel argument = new MlgOperationArgumentStopSearchingBathLevel();
    ///         argument.Place = Place.Places.Place1;
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.StopSearchingBathLevel, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    /// </summary>
    [KnownType(typeof(Place.Places))]
    public class MlgOperationArgumentStopSearchingBathLevel : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the place at which the stepping error occurred
        /// </summary>
        public Place.Places Place { get; set; }
    }
}
