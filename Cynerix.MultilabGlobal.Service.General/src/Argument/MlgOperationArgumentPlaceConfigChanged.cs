/*
 * Argument carrying PlaceInformation for both places at once, with PlaceType registered as a known
 * type for data contract serialization.
 */
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    [KnownType(typeof(PlaceType))]
    public class MlgOperationArgumentPlaceConfigChanged : MlgOperationArgumentBase
    {
        public PlaceInformation Place1
        { get; set; }

        public PlaceInformation Place2
        { get; set; }
    }
}
