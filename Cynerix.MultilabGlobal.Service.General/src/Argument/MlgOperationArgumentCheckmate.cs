namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The measurement at Place is a checkmate measurement for HeatNumber.
    /// </summary>
    public class MlgOperationArgumentCheckmate : MlgOperationArgumentPlaceBase
    {
        public MlgOperationArgumentCheckmate()
        {
        }

        public MlgOperationArgumentCheckmate(Place.Places place)
            : base(place)
        {
        }

        public string HeatNumber { get; set; }
    }
}
