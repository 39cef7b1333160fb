namespace Cynerix.iM2.Hardware.Anybus.Modules.ModbusTcp.M40
{
    /// <summary>
    /// Instance numbers of the network configuration object of Modbus TCP M40 modules.
    /// </summary>
    internal enum NetworkConfigurationInstanceNumber : byte
    {
        /// <summary>
        /// Only instances from 3 upwards are listed, and numbers 1, 2, 18 and 19 are skipped; each
        /// value is sent to the module as the instance number, so the values must not be
        /// renumbered.
        /// </summary>
        IpAddress = 3,
        SubnetMask = 4,
        Gateway = 5,
        Dhcp = 6,
        EthernetCommunicationSettings1 = 7,
        EthernetCommunicationSettings2 = 8,
        Dns1 = 9,
        Dns2 = 10,
        HostName = 11,
        DomainName = 12,
        SmtpServer = 13,
        SmtpUser = 14,
        SmtpPassword = 15,
        MdiSettings1 = 16,
        MdiSettings2 = 17,
        ModbusConnectionTimeout = 20,
        ProcessActiveTimeout = 21,
        WordOrder = 22
    }
}
