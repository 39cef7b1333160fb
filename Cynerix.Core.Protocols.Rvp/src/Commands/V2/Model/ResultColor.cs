namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// Same members and values as the service's ScoreboardResultColor, which callers cast to this.
    /// </summary>
    public enum ResultColor : byte
    {
        Black = 0,
        Blue,
        Green,
        Cyan,
        Red,
        Magenta,
        Yellow,
        White,
    }
}
