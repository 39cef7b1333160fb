using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by CommandName.EnableDDL.
    /// 
    ///   <example>
    ///     This sample shows how to call EnableDDL operation
    ///     <code>
    ///         MlgOperationArgumentEnableDDL argument = new MlgOperationArgumentEnableDDL();
    ///         argument.Place = Place.Places.Place1;
    ///         argument.EnableDDL = true;
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.EnableDDL, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    /// </summary>
    public class MlgOperationArgumentEnableDDL : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// True enables DDL at the inherited place, false disables it.
        /// </summary>
        public bool EnableDDL { get; set; }
    }
}
