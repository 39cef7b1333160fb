namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The output settings are about to be sent again.
    /// </summary>
    public class MlgOperationArgumentSettingsConfiguring : MlgOperationArgumentBase
    {
    }
}
