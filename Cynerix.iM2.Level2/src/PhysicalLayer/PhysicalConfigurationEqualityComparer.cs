/*
 * Treats physical configurations as equal when their IDs match, so they can key a dictionary by
 * ID.
 */
using System.Collections.Generic;
using Cynerix.iM2.Level2.Entities;

namespace Cynerix.iM2.Level2.PhysicalLayer
{
    public class PhysicalConfigurationEqualityComparer : IEqualityComparer<PhysicalConfiguration>
    {
        bool IEqualityComparer<PhysicalConfiguration>.Equals(PhysicalConfiguration x, PhysicalConfiguration y)
        {
            // An ID of 0 matches nothing, not even the same object, so such a key is never found
            // again.
            if (x.ID == 0 || y.ID == 0)
            {
                return false;
            }
            return x.ID == y.ID;
        }

        int IEqualityComparer<PhysicalConfiguration>.GetHashCode(PhysicalConfiguration obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
