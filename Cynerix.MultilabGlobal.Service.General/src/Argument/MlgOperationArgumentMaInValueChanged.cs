using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// A new reading of a place's mA input (the lance input).
    /// </summary>
    public class MlgOperationArgumentMaInValueChanged : MlgOperationArgumentPlaceBase
    {
        public mAInValue Value { get; set; }
    }
}
