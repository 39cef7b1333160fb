using System;

namespace Cynerix.iM2.Hardware.Anybus.Structural
{
    /// <summary>
    /// Declares the duty of a module-specific configuration process.
    /// </summary>
    internal interface IModuleStrategy
    {
        /// <summary>
        /// Executes the module-specific configuration.
        /// </summary>
        void Setup();

        /// <summary>
        /// Validates the active configuration against potentially new instructions.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the configuration is invalid.</exception>
        void ValidateConfiguration();

        /// <summary>
        /// Processes outgoing process data using the <see cref="IMapping"/> object.
        /// </summary>
        /// <param name="outgoingData">The process data that should be transmitted to the bus system.</param>
        /// <returns>The transformed form of the process data.</returns>
        byte[] ProcessOutgoingData(byte[] outgoingData);

        /// <summary>
        /// Processes the incoming process data using the <see cref="IMapping"/> object.
        /// </summary>
        /// <param name="incomingData">The received process data that should be processed.</param>
        /// <returns>The transformed form of the process data.</returns>
        byte[] ProcessIncomingData(byte[] incomingData);

        /// <summary>
        /// Gets the exception-state information of the anybus module.
        /// </summary>
        /// <returns>Exception-state information as <see cref="string"/>.</returns>
        string GetExceptionStateInformation();
    }
}
