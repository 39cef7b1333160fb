namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    using Cynerix.MultilabGlobal.Service.General.Enums;

    /// <summary>
    /// Only the hash of the pin travels in this argument, together with its security level.
    /// </summary>
    public class MlgOperationArgumentPinChanged : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the level code
        /// </summary>
        public LevelCodes SecurityLevelCode { get; set; }

        /// <summary>
        /// Gets or sets the pin code
        /// </summary>
        public string PinCodeHash { get; set; }
    }
}
