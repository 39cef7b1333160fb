using Cynerix.iM2.Hardware.Anybus.Configurations;
using Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus;

namespace Cynerix.iM2.Level2.PhysicalLayer.Hms
{
    /// <summary>
    /// Level2 over an Anybus PROFIBUS DP slave module at NodeId; the module sets the ident number of its
    /// generation (IdentNumber) itself.
    /// </summary>
    public class HmsProfibus : HmsAnybusBase
    {
        public byte NodeId { get; set; }

        public ProfibusIdentNumber IdentNumber { get; set; }

        protected override IAnybusModuleConfiguration CreateModuleConfiguration()
        {
            return new ProfibusConfiguration(NodeId, BufferSize / 16, BufferSize / 16);
        }
    }
}
