namespace Cynerix.iM2.Hardware.Anybus.Communication.TelegramFrame.HandshakeRegister.Contracts
{
    /// <summary>
    /// Adds the module state to the shared register fields.
    /// </summary>
    internal interface IStatusHandshakeRegister : IHandshakeRegister
    {
        /// <summary>
        /// Gets the current state reported by the module
        /// </summary>
        AnybusState AnybusCurrentState { get; }
    }
}
