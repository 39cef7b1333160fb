using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Argument is used by operation TelegramApplicationType.
    ///
    /// <para>
    /// Input Parameter: Place and CurrentApllicationType
    /// </para>
    ///
    ///   <example>
    ///     This sample shows how to call the TelegramApplicationType operation
    ///     <code>
    ///         MlgOperationArgumentTelegramApplicationType argument = new MlgOperationArgumentTelegramApplicationType();
    ///         argument.Place = Place.Places.Place1;
    ///         argument.CurrentApplicationType = TelegramApplicationType.ApplicationProgrammMode;
    ///         MlgOperationEventOccurred operationEvent = new MlgOperationEventOccurred(null, CommandName.TelegramApplicationType, argument);
    ///         StartProcessing startProcessing = new StartProcessing();
    ///         startProcessing.EventEnqueue(operationEvent);
    ///     </code>
    ///   </example>
    /// </summary>
    [KnownType(typeof(TelegramApplicationType))]
    public class MlgOperationArgumentTelegramApplicationType : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Application type requested for the telegram at the place inherited from the base.
        /// </summary>
        public TelegramApplicationType CurrentApplicationType { get; set; }
    }
}
