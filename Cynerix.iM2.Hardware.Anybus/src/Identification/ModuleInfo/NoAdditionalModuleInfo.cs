/*
 * Placeholder info for modules without extra details; reports an empty string.
 */
namespace Cynerix.iM2.Hardware.Anybus.Identification.ModuleInfo
{
  internal struct NoAdditionalModuleInfo : IModuleInfo
  {
    public string GetInfo() { return string.Empty; }
  }
}
