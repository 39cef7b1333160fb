namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// Backed by byte, so each value converts to one byte with a cast.
    /// </summary>
    public enum ResultState : byte
    {
        Valid = 0,
        Invalid = 1,
        Error = 2,
    }
}
