namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// The lamps (and horn) of a place. The configuration names the lamps GreenLamp, YellowLamp and
    /// RedLamp, the senders Green, Yellow and Red: both names share one value.
    /// </summary>
    public enum SignalizationType : byte
    {
        Green = 0,
        Yellow = 1,
        Red = 2,
        Blue = 3,
        Horn = 4,

        GreenLamp = Green,
        YellowLamp = Yellow,
        RedLamp = Red,
    }
}
