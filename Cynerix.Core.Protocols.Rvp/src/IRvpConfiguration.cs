namespace Cynerix.Core.Protocols.Rvp
{
    public interface IRvpConfiguration
    {
        /// <summary>
        /// Only the version is exposed at this level.
        /// </summary>
        RvpVersion RvpVersion { get; }
    }
}
