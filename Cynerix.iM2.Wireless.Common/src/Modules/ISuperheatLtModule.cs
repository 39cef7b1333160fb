namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a SuperheatLt module.
    /// </summary>
    public interface ISuperheatLtModule : IColorModule
    {
    }
}
