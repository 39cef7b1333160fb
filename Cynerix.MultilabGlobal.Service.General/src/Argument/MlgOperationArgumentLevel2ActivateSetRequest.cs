namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Level2 asks to activate the settings preset PresetName.
    /// </summary>
    public class MlgOperationArgumentLevel2ActivateSetRequest : MlgOperationArgumentBase
    {
        public string PresetName { get; set; }
    }
}
