using Cynerix.Core.Protocols.Rvp.Commands;
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal interface IInteractionLevelManager
    {
        bool IsSupported(IRvpSerializableCommand commandToSend);
    }

    /// <summary>
    /// Adds the state-changing calls; code that only filters commands can hold the narrower
    /// interface.
    /// </summary>
    internal interface IOperatableInteractionLevelManager : IInteractionLevelManager
    {
        void Initialize();

        void AssignLevel(InteractionLevel level);
    }
}
