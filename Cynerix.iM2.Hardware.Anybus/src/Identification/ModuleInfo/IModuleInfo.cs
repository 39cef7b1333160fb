/*
 * Contract for a module info object rendered as a string.
 */
namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
    internal interface IModuleInfo
    {
        string GetInfo();
    }
}
