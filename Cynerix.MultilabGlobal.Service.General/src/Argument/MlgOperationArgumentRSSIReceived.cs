/*
 * Argument reporting a signal strength percentage for a place.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentRSSIReceived : MlgOperationArgumentPlaceBase
    {
        public double StrenghtPercentage { get; set; }
    }
}
