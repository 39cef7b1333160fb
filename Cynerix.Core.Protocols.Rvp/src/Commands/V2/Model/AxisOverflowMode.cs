namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// What the chart does once samples pass the end of the X axis.
    /// </summary>
    public enum AxisOverflowMode : byte
    {
        Stop = 0,
        Scroll = 1,
    }
}
