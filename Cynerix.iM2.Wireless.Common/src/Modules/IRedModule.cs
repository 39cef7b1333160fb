namespace Cynerix.iM2.Wireless.Common.Modules
{
    /// <summary>
    /// Represents a red (converter) module.
    /// </summary>
    public interface IRedModule : IColorModule
    {
    }
}
