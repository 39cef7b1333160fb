/*
 * Argument carrying ApplicationInfo for a place; the KnownType attributes register ApplicationInfo
 * and Places so that data contract serialization can handle instances of this class.
 */
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    [KnownType(typeof(ApplicationInfo))]
    [KnownType(typeof(Places))]
    public class MlgOperationArgumentApplicationInfo : MlgOperationArgumentPlaceBase
    {
        /// <summary>
        /// Gets or sets the application information
        /// </summary>
        public ApplicationInfo ApplicationInformation { get; set; }
    }
}
