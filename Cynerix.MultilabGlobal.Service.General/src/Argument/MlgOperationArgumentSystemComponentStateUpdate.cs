/*
 * Argument carrying one ActualSystemComponent, exposed as a public field and registered for data
 * contract serialization.
 */
using Cynerix.MultilabGlobal.Service.General.SystemManagement;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    [KnownType(typeof(ActualSystemComponent))]
    public class MlgOperationArgumentSystemComponentStateUpdate : MlgOperationArgumentBase
    {
        public ActualSystemComponent Component;
    }
}
