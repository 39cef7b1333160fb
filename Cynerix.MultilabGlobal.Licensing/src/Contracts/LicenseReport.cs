/*
 * Pairs a decoded license with its validation status; License stays null unless the file was read
 * successfully.
 */
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Licensing.Contracts
{
    [DataContract]
    public class LicenseReport
    {
        [DataMember]
        public License License { get; set; }

        [DataMember]
        public LicenseStatus Status { get; set; }
    }
}
