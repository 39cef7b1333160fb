namespace Cynerix.iM2.Hardware.Anybus.Modules.ProfinetIo.M40
{
    /// <summary>
    /// Instance numbers of the network configuration object of Profinet IO M40 modules.
    /// </summary>
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        /// <summary>
        /// These numbers match the Modbus TCP M40 instances for the same settings, but instances 7,
        /// 8 and 16 to 22 do not exist here.
        /// </summary>
        IpAddress = 3,
        SubnetMask = 4,
        Gateway = 5,
        Dhcp = 6,
        Dns1 = 9,
        Dns2 = 10,
        HostName = 11,
        DomainName = 12,
        SmtpServer = 13,
        SmtpUser = 14,
        SmtpPassword = 15
    }
}
