using Cynerix.iM2.Hardware.Anybus.Configurations;

namespace Cynerix.iM2.Level2.PhysicalLayer.Hms
{
    /// <summary>
    /// Level2 over an Anybus EtherNet/IP adapter module.
    /// </summary>
    public class HmsEtherNetIP : HmsAnybusBase
    {
        public string IPAddress { get; set; }

        public string SubnetMask { get; set; }

        protected override IAnybusModuleConfiguration CreateModuleConfiguration()
        {
            return new EthernetIpConfiguration(System.Net.IPAddress.Parse(IPAddress), System.Net.IPAddress.Parse(SubnetMask), BufferSize, BufferSize);
        }
    }
}
