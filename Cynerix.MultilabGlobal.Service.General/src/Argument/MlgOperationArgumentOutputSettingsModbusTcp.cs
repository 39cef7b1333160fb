namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Adds nothing to the shared output settings; the type itself marks Modbus TCP output.
    /// </summary>
    public class MlgOperationArgumentOutputSettingsModbusTcp : MlgOperationArgumentOutputSettings
    {
    }
}
