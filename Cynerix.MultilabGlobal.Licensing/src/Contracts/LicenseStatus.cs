/*
 * Lists the outcomes LicenseValidator assigns; NotAvailable is zero, so a new LicenseReport shows
 * it until a status is set.
 */
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Licensing.Contracts
{
    [DataContract]
    public enum LicenseStatus
    {
        [EnumMember] NotAvailable = 0,
        [EnumMember] Ok = 1,
        [EnumMember] Warning = 2,
        [EnumMember] Expired = 3,
        [EnumMember] NotStarted = 4,
        [EnumMember] DifferentHardwareId = 5,
        [EnumMember] InvalidFile = 6
    }
}
