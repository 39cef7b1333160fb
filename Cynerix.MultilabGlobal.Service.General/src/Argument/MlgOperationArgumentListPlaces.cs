/*
 * Carries the places as one string, which is not parsed here.
 */
namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentListPlaces : MlgOperationArgumentBase
    {
        public string ListPlaces { get; set; }
    }
}
