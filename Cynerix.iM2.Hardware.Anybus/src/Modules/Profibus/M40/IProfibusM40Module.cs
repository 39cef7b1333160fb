/*
 * Declares the Profibus M40 setup steps, which match the M30 ones except that there is no buffer
 * mode step and validation takes the configuration alone.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.Profibus.M40
{
    /// <summary>
    /// Provides the configuration steps of Profibus M40 modules.
    /// </summary>
    internal interface IProfibusM40Module
    {
        void ValidateConfiguration(ProfibusConfiguration configuration);

        void ConfigureNodeAddress(ProfibusConfiguration configuration);

        void ConfigureIdentNumber(ushort identificationNumber);

        void ConfigureConfigurationData(ProfibusConfiguration configuration);

        string GetNetworkObjectExceptionInformation();
    }
}
