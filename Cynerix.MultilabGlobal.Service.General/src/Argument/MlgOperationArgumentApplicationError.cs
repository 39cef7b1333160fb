/*
 * Argument reporting an ErrorCode for a place; the KnownType attributes register ErrorCode and
 * Places with the data contract serializer.
 */
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    [KnownType(typeof(ErrorCode))]
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentApplicationError : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the Errror
        /// </summary>
        public ErrorCode Error { get; set; }
    }
}
