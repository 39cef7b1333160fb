namespace Cynerix.Core.Protocols.Rvp.ConnectionManagement
{
    internal interface IConnectionMonitor
    {
        bool IsConnected { get; }

        void Subscribe(IPhysicalRvp physical);

        void Unsubscribe(IPhysicalRvp physical);
    }

    /// <summary>
    /// Told by the monitor when the link goes down or comes up.
    /// </summary>
    internal interface IPhysicalConnectionStatusHandler
    {
        void HandleConnectionLost();

        void HandleConnectionEstablished();
    }

    internal interface IOperatableConnectionStatusHandler
    {
        void NotifyConnectionLost();

        void NotifyConnectionEstablished();
    }
}
