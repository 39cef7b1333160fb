namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// How the chart labels its X axis.
    /// </summary>
    public enum XAxisLabelFormat : byte
    {
        Value = 0,
        Time = 1,
    }
}
