/*
 * Request argument that names only the place whose battery status is wanted.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentBatteryStatusRequested : MlgOperationArgumentBase
    {
        public Place.Places Place { get; set; }
    }
}
