/*
 * Declares the Profibus M30 setup steps: validating a ProfibusConfiguration and configuring node
 * address, buffer mode, ident number and configuration data; exception information comes back as
 * text.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M30
{
    /// <summary>
    /// Provides the configuration steps of Profibus M30 modules.
    /// </summary>
    internal interface IProfibusM30Module
    {
        void ValidateConfiguration(ProfibusConfiguration configuration, BufferMode mode);

        void ConfigureNodeAddress(ProfibusConfiguration configuration);

        /// <summary>
        /// Takes a BufferMode, whose only named values are 0, 5, 6 and 7.
        /// </summary>
        void ConfigureBufferMode(BufferMode mode);

        void ConfigureIdentNumber(ushort identificationNumber);

        string GetNetworkObjectExceptionInformation();

        void ConfigureConfigurationData(ProfibusConfiguration currentConfiguration);
    }
}
