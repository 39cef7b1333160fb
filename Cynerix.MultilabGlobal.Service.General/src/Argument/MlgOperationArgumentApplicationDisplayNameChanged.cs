namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// The application running at Place now shows ApplicationDisplayName.
    /// </summary>
    public class MlgOperationArgumentApplicationDisplayNameChanged : MlgOperationArgumentPlaceBase
    {
        public string ApplicationDisplayName { get; set; }
    }
}
