namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    public partial class RvpConnection<T>
    {
        /// <summary>
        /// The connection owns its physical link: the driver goes first, then the link is stopped and released.
        /// </summary>
        public void Dispose()
        {
            Physical.ConnectionLost -= Physical_ConnectionLost;
            _rvpDriver?.Dispose();
            Physical.Stop();
            Physical.Dispose();
        }
    }
}
