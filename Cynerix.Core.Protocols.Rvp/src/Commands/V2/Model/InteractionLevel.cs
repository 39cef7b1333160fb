namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// What the remote viewer can show: Normal has a chart, Slim has none.
    /// </summary>
    public enum InteractionLevel : byte
    {
        Normal = 0,
        Slim = 1,
    }
}
