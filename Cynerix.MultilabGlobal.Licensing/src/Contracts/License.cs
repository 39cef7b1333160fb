/*
 * Describes a license bound to one disk serial and a validity window, which LicenseGenerator
 * writes and reads as encrypted XML.
 */
using System;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Licensing.Contracts
{
    [DataContract]
    public class License
    {
        [IgnoreDataMember]
        public const string FileExtension = "lic";

        [DataMember]
        public string HardwareId { get; set; }

        [DataMember]
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// LicenseValidator compares date parts only and treats this whole day as already expired.
        /// </summary>
        [DataMember]
        public DateTime ExpiresOn { get; set; }
    }
}
