namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The cloud communication settings were saved.
    /// </summary>
    public class MlgOperationArgumentCloudSettingsChanged : MlgOperationArgumentBase
    {
    }
}
