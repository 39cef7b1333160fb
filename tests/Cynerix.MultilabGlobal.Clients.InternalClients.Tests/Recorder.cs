using System;
using System.Collections.Concurrent;
using System.Linq;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General.Argument;

/// <summary>
/// An in-service client on the client manager that keeps the arguments of the given types.
/// </summary>
public sealed class Recorder : MlgClientBase, IMlgClientInternal, IDisposable
{
    private readonly ConcurrentQueue<MlgOperationArgumentBase> _received = new ConcurrentQueue<MlgOperationArgumentBase>();

    /// <summary>
    /// Interests are registered before RegisterClient, because ClientInterests is handed to the
    /// manager at that point; this class never passes a later interest on.
    /// </summary>
    public Recorder(params Type[] interests)
    {
        foreach (Type interest in interests)
            RegisterInterest(interest);
        MlgClientManager.Instance.RegisterClient(this, UniqueClientGuid, ClientInterests);
    }

    /// <summary>
    /// Returns a copy of what has arrived so far, so poll with a new call to see later arrivals.
    /// </summary>
    public T[] Of<T>() => _received.OfType<T>().ToArray();

    protected override void InvokeOperations(MlgOperationArgumentBase operationArgument) => _received.Enqueue(operationArgument);

    /// <summary>
    /// Removes the client from the process-wide manager, so later tests' arguments are not recorded
    /// here.
    /// </summary>
    public void Dispose() => MlgClientManager.Instance.UnregisterClient(UniqueClientGuid);
}
