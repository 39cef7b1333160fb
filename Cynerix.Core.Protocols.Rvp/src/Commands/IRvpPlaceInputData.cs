namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// Data that belongs to one place.
    /// </summary>
    public interface IRvpPlaceInputData : IRvpInputData
    {
        byte PlaceId { get; }
    }
}
