namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Whether the digital inputs are processed as DIVAR input.
    /// </summary>
    public class MlgOperationArgumentOutputSettingsDigitalIn : MlgOperationArgumentOutputSettings
    {
        public bool ProcessDivarInput { get; set; }
    }
}
