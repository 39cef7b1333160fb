namespace Cynerix.Core.Protocols.Rvp
{
    /// <summary>
    /// Exposes output and configuration only, with no version-specific members.
    /// </summary>
    public interface IUniversalRvpDriver
    {
        IUniversalOutputProxy Output { get; }

        IRvpConfiguration RvpConfiguration { get; }
    }
}
