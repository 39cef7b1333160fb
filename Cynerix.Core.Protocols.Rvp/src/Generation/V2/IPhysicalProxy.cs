using System.Threading.Tasks;
using Cynerix.Core.Protocols.Rvp.Commands;

namespace Cynerix.Core.Protocols.Rvp.Generation.V2
{
    internal interface IPhysicalProxy
    {
        IPhysicalRvp Connection { get; }

        bool LogSamples { get; set; }

        /// <summary>
        /// Returns a Task; send failures surface only when it is awaited.
        /// </summary>
        Task Send(IRvpSerializableCommand command);
    }
}
