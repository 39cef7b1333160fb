/*
 * WCF service contract for getting the Level2Configuration and for sending an updated one. Both
 * operations are request-reply, and either may return an OperationFault.
 */
using Cynerix.iM2.Communication.Eventing.Common.FaultHandling;
using System.ServiceModel;

namespace Cynerix.iM2.Level2.Service
{
    [ServiceContract]
    public interface ILevel2Service
    {
        [OperationContract]
        [FaultContract(typeof(OperationFault))]
        Level2Configuration GetLevel2Configuration();

        [OperationContract(IsOneWay = false)]
        [FaultContract(typeof(OperationFault))]
        void Update(Level2Configuration config);
    }
}
