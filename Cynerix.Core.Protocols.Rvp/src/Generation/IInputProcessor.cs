using System;
using Cynerix.Core.Protocols.Rvp.Commands;

namespace Cynerix.Core.Protocols.Rvp.Generation
{
    /// <summary>
    /// IDisposable, so callers are expected to dispose it when done.
    /// </summary>
    internal interface IInputProcessor : IDisposable
    {
        ICommandFactory CommandFactory { get; }

        void Attach();

        void ClearBuffer();
    }
}
