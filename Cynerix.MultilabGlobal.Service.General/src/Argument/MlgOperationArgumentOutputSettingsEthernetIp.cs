namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Adds nothing to the shared output settings; the type itself marks EtherNet/IP output.
    /// </summary>
    public class MlgOperationArgumentOutputSettingsEthernetIp : MlgOperationArgumentOutputSettings
    {
    }
}
