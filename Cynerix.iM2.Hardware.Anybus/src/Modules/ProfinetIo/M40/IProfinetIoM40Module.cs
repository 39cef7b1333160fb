/*
 * Declares the Profinet IO M40 setup steps: validating a ProfinetIoConfiguration, preparing
 * objects, and configuring DHCP, IP address and subnet mask. It also reads back the MAC addresses
 * of ports 1 and 2 and the network object exception information.
 */
using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40
{
    /// <summary>
    /// Provides the configuration steps of Profinet IO M40 modules.
    /// </summary>
    internal interface IProfinetIoM40Module
    {
        void ValidateConfiguration(ProfinetIoConfiguration configuration);

        void PrepareObjects();

        void ConfigureDhcp(ProfinetIoConfiguration configuration);

        void ConfigureIpAddress(ProfinetIoConfiguration configuration);

        void ConfigureSubnetMask(ProfinetIoConfiguration configuration);

        byte[] GetMacAddressPort1();

        byte[] GetMacAddressPort2();

        string GetNetworkObjectExceptionInformation();
    }
}
