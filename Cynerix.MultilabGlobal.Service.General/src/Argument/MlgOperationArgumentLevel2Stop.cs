namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Stops all Level2 output.
    /// </summary>
    public class MlgOperationArgumentLevel2Stop : MlgOperationArgumentBase
    {
    }
}
