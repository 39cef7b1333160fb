using System;
using System.Net;
using Cynerix.MultilabGlobal.Service.General.DataEntities;

namespace Cynerix.MultilabGlobal.Service.General.LAN
{
    /// <summary>
    /// Address settings of the LAN adapter and of the realtime (EtherCAT) adapter. Addresses are kept
    /// as the numbers System.Net.IPAddress(long) takes; the blocks are their four bytes in address
    /// order.
    /// </summary>
    public class LANSettings : DataEntityBase
    {
        private long _ipAddress;
        private long _subnet;
        private long? _gateway;
        private long _realtimeipAddress;
        private long _realtimesubnet;
        private long? _realtimegateway;

        public bool LanIsAvailableThroughEtherCATAdapter { get; set; }

        public string LanAdapterName { get; set; }

        public bool UseDHCP { get; set; }

        public long IPAddress
        {
            get { return _ipAddress; }
            // The block setters go through here, so changing any block raises the notice for
            // "IPAddress", not for the block.
            set { _ipAddress = value; OnPropertyChanged("IPAddress"); }
        }

        public long Subnet
        {
            get { return _subnet; }
            set { _subnet = value; OnPropertyChanged("Subnet"); }
        }

        /// <summary>
        /// Null when the adapter has no default gateway.
        /// </summary>
        public long? Gateway
        {
            get { return _gateway; }
            set { _gateway = value; OnPropertyChanged("Gateway"); }
        }

        public byte FirstAddressBlock
        {
            get { return Block(IPAddress, 0); }
            set { IPAddress = WithBlock(IPAddress, 0, value); }
        }

        public byte SecondAddressBlock
        {
            get { return Block(IPAddress, 1); }
            set { IPAddress = WithBlock(IPAddress, 1, value); }
        }

        public byte ThirdAddressBlock
        {
            get { return Block(IPAddress, 2); }
            set { IPAddress = WithBlock(IPAddress, 2, value); }
        }

        public byte LastAddressBlock
        {
            get { return Block(IPAddress, 3); }
            set { IPAddress = WithBlock(IPAddress, 3, value); }
        }

        public byte FirstSubnetBlock
        {
            get { return Block(Subnet, 0); }
            set { Subnet = WithBlock(Subnet, 0, value); }
        }

        public byte SecondSubnetBlock
        {
            get { return Block(Subnet, 1); }
            set { Subnet = WithBlock(Subnet, 1, value); }
        }

        public byte ThirdSubnetBlock
        {
            get { return Block(Subnet, 2); }
            set { Subnet = WithBlock(Subnet, 2, value); }
        }

        public byte LastSubnetBlock
        {
            get { return Block(Subnet, 3); }
            set { Subnet = WithBlock(Subnet, 3, value); }
        }

        public byte? FirstGatewayBlock
        {
            get { return NullableBlock(Gateway, 0); }
            set { Gateway = WithBlock(Gateway, 0, value ?? 0); }
        }

        public byte? SecondGatewayBlock
        {
            get { return NullableBlock(Gateway, 1); }
            set { Gateway = WithBlock(Gateway, 1, value ?? 0); }
        }

        public byte? ThirdGatewayBlock
        {
            get { return NullableBlock(Gateway, 2); }
            set { Gateway = WithBlock(Gateway, 2, value ?? 0); }
        }

        public byte? LastGatewayBlock
        {
            get { return NullableBlock(Gateway, 3); }
            set { Gateway = WithBlock(Gateway, 3, value ?? 0); }
        }

        public string RealtimeAdapterName { get; set; }

        public bool RealtimeUseDHCP { get; set; }

        /// <summary>
        /// Same layout and rules as IPAddress, Subnet and Gateway.
        /// </summary>
        public long RealtimeIPAddress
        {
            get { return _realtimeipAddress; }
            set { _realtimeipAddress = value; OnPropertyChanged("RealtimeIPAddress"); }
        }

        public long RealtimeSubnet
        {
            get { return _realtimesubnet; }
            set { _realtimesubnet = value; OnPropertyChanged("RealtimeSubnet"); }
        }

        /// <summary>
        /// Null when the adapter has no default gateway.
        /// </summary>
        public long? RealtimeGateway
        {
            get { return _realtimegateway; }
            set { _realtimegateway = value; OnPropertyChanged("RealtimeGateway"); }
        }

        public byte RealtimeFirstAddressBlock
        {
            get { return Block(RealtimeIPAddress, 0); }
            set { RealtimeIPAddress = WithBlock(RealtimeIPAddress, 0, value); }
        }

        public byte RealtimeSecondAddressBlock
        {
            get { return Block(RealtimeIPAddress, 1); }
            set { RealtimeIPAddress = WithBlock(RealtimeIPAddress, 1, value); }
        }

        public byte RealtimeThirdAddressBlock
        {
            get { return Block(RealtimeIPAddress, 2); }
            set { RealtimeIPAddress = WithBlock(RealtimeIPAddress, 2, value); }
        }

        public byte RealtimeLastAddressBlock
        {
            get { return Block(RealtimeIPAddress, 3); }
            set { RealtimeIPAddress = WithBlock(RealtimeIPAddress, 3, value); }
        }

        public byte RealtimeFirstSubnetBlock
        {
            get { return Block(RealtimeSubnet, 0); }
            set { RealtimeSubnet = WithBlock(RealtimeSubnet, 0, value); }
        }

        public byte RealtimeSecondSubnetBlock
        {
            get { return Block(RealtimeSubnet, 1); }
            set { RealtimeSubnet = WithBlock(RealtimeSubnet, 1, value); }
        }

        public byte RealtimeThirdSubnetBlock
        {
            get { return Block(RealtimeSubnet, 2); }
            set { RealtimeSubnet = WithBlock(RealtimeSubnet, 2, value); }
        }

        public byte RealtimeLastSubnetBlock
        {
            get { return Block(RealtimeSubnet, 3); }
            set { RealtimeSubnet = WithBlock(RealtimeSubnet, 3, value); }
        }

        public byte? RealtimeFirstGatewayBlock
        {
            get { return NullableBlock(RealtimeGateway, 0); }
            set { RealtimeGateway = WithBlock(RealtimeGateway, 0, value ?? 0); }
        }

        public byte? RealtimeSecondGatewayBlock
        {
            get { return NullableBlock(RealtimeGateway, 1); }
            set { RealtimeGateway = WithBlock(RealtimeGateway, 1, value ?? 0); }
        }

        public byte? RealtimeThirdGatewayBlock
        {
            get { return NullableBlock(RealtimeGateway, 2); }
            set { RealtimeGateway = WithBlock(RealtimeGateway, 2, value ?? 0); }
        }

        public byte? RealtimeLastGatewayBlock
        {
            get { return NullableBlock(RealtimeGateway, 3); }
            set { RealtimeGateway = WithBlock(RealtimeGateway, 3, value ?? 0); }
        }

        private static byte Block(long address, int index)
        {
            // An IPv4 address always has four bytes, so index 0 to 3 is valid.
            return new IPAddress(address).GetAddressBytes()[index];
        }

        private static byte? NullableBlock(long? address, int index)
        {
            return address.HasValue ? Block(address.Value, index) : (byte?)null;
        }

        private static long WithBlock(long? address, int index, byte value)
        {
            // A missing address counts as 0.0.0.0.
            byte[] bytes = new IPAddress(address ?? 0).GetAddressBytes();
            bytes[index] = value;
            // On a little-endian machine BitConverter reads bytes[0] as the lowest byte, the same
            // order IPAddress(long) used to split the value. The result lies within 0 to
            // 0xFFFFFFFF, so the getters can read it back.
            return BitConverter.ToUInt32(bytes, 0);
        }
    }
}
