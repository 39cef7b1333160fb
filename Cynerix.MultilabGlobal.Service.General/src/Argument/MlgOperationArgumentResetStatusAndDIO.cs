namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Resets the status word and the digital outputs.
    /// </summary>
    public class MlgOperationArgumentResetStatusAndDIO : MlgOperationArgumentBase
    {
    }
}
