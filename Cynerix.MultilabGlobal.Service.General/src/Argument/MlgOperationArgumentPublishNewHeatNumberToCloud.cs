using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A new heat number to publish to the cloud.
    /// </summary>
    public class MlgOperationArgumentPublishNewHeatNumberToCloud : MlgOperationArgumentBase
    {
        public Heat Heat { get; set; }
    }
}
