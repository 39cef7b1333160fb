namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// Off is 0, so a default-initialized value reads as Off.
    /// </summary>
    public enum SignalizationState : byte
    {
        Off = 0,
        On = 1,
    }
}
