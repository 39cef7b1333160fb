using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Fault
{
    /// <summary>
    /// Detail of the FaultException&lt;ServiceFault&gt; every contract operation declares: the reason
    /// text and the kind of failure.
    /// </summary>
    [DataContract]
    public class ServiceFault : IFaultDetail
    {
        public ServiceFault(string message, ServiceFaultType faultType)
        {
            FaultReasonDescription = message;
            FaultType = faultType;
            FaultSubCodeName = faultType.ToString();
        }

        [DataMember]
        public string FaultReasonDescription { get; set; }

        [DataMember]
        public string FaultSubCodeName { get; set; }

        [DataMember]
        public ServiceFaultType FaultType { get; set; }
    }
}
