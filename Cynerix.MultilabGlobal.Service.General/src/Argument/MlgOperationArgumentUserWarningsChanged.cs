using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The list holds UserWarning items; the known type lets the serializer accept them.
    /// </summary>
    [KnownType(typeof(UserWarning))]
    public class MlgOperationArgumentUserWarningsChanged : MlgOperationArgumentBase
    {
        /// <summary>
        /// contains types of user warnings that occured
        /// </summary>
        public List<UserWarning> UserWarnings { get; set; }
    }
}
