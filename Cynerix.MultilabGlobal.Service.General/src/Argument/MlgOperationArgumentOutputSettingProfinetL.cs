namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The output settings of a ProfinetLN link: the Profinet settings under a message type of
    /// their own.
    /// </summary>
    public class MlgOperationArgumentOutputSettingProfinetL : MlgOperationArgumentOutputSettingProfinet
    {
    }
}
