namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Sets the relay outputs of the place's wired terminal, one bit per relay.
    /// </summary>
    public class MlgOperationArgumentSetRelayOutput : MlgOperationArgumentPlaceBase
    {
        public int Switch { get; set; }
    }
}
