namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The QuikTap row, row counter and number of drops of the place; null where not known.
    /// </summary>
    public class MlgOperationArgumentQuikTapData : MlgOperationArgumentPlaceBase
    {
        public int? RowNumber { get; set; }

        public int? RowCounter { get; set; }

        public int? NumberOfDrops { get; set; }
    }
}
