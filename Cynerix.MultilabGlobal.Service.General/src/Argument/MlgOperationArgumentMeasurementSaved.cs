using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A measurement was saved to the database.
    /// </summary>
    public class MlgOperationArgumentMeasurementSaved : MlgOperationArgumentBase
    {
        public MeasurementInfoView MeasurementData { get; set; }
    }
}
