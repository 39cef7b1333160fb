/*
 * Compares modules by MAC alone and hashes only the MAC, so hash-based collections treat modules
 * sharing a MAC as one entry.
 */
using System.Collections.Generic;
using Cynerix.iM2.Wireless.Common.Modules;


namespace Cynerix.iM2.Wireless.Common
{
    public class ModuleEqualityComparer : IEqualityComparer<IModule>
    {
        public bool Equals(IModule x, IModule y)
        {
            return x.MAC == y.MAC;
        }

        public int GetHashCode(IModule obj)
        {
            return obj.MAC.GetHashCode();
        }
    }
}
