/*
 * Request argument naming the place whose RSSI is wanted.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentRSSIRequested : MlgOperationArgumentBase
    {
        public Cynerix.MultilabGlobal.Service.General.Place.Places Place { get; set; }
    }
}
