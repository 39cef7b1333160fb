namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// All output settings have been sent.
    /// </summary>
    public class MlgOperationArgumentSettingsConfigured : MlgOperationArgumentBase
    {
    }
}
