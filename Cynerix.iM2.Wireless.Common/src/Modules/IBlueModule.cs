namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a blue (ppf) module.
    /// </summary>
    public interface IBlueModule : IColorModule
    {
    }
}
