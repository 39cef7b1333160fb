/*
 * On or off flag for cold junction compensation, as 1 or 0.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum ColdJunctionCompensationEnabled
    {
        Disabled = 0,
        Enabled = 1
    }
}
