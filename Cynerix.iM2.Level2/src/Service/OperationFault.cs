using System.Runtime.Serialization;

namespace Cynerix.iM2.Communication.Eventing.Common.FaultHandling
{
    /// <summary>
    /// The fault detail a service operation returns when it fails.
    /// </summary>
    [DataContract]
    public class OperationFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
