namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Adds nothing to the shared output settings; the type itself marks Profinet output.
    /// </summary>
    public class MlgOperationArgumentOutputSettingProfinet : MlgOperationArgumentOutputSettings
    {
    }
}
