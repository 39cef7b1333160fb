namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp
{
    /// <summary>
    /// Provides access to EtherNet/IP configuration instances.
    /// </summary>
    internal interface IEthernetIpInstance : IInstanceBase
    {
        /// <summary>
        /// Instance numbers for producing and consuming are kept on the host side.
        /// </summary>
        ushort ProducingInstanceNumber { get; set; }

        ushort ConsumingInstanceNumber { get; set; }
    }
}
