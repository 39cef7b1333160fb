using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Utilities;
using Cynerix.Core.Protocols.Rvp.WorkflowBuildingBlocks;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    /// <summary>
    /// Overloads differ only by parameter types; the later two take an IPhysicalProxy, such as the
    /// one returned by the first.
    /// </summary>
    internal interface IElementsFactory
    {
        AutoEventDispatcher CreateDispatchBridge();

        IPhysicalProxy Create(IPhysicalRvp physical, IInteractionLevelManager interactionLevelManager);

        ICommandExecutorProcessor Create(IPhysicalProxy physical);

        IDataTransmissionProxy Create(IPhysicalProxy physicalProxy, IAutoEventDispatcher eventDispatcher, INativeCommandsLibrary nativeCommandsLibrary);
    }
}
