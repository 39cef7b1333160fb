/*
 * Ties the ADS bus settings to an AdsModbusTcp physical-layer object and leaves Accept empty, so
 * nothing is copied from another entity.
 */
using Cynerix.iM2.Level2.PhysicalLayer;
using Cynerix.iM2.Level2.PhysicalLayer.Beckhoff;

namespace Cynerix.iM2.Level2.Entities {
    public partial class AdsModbusTcpConfiguration : AdsBusConfiguration {

        #region Data members

        #endregion

        #region Navigation properties

        #endregion

        #region Public functions

        public override void Accept(object entity) {
        }

        public override PhysicalBase CreatePhysical() {
            // The buffer capacity and byte-swap flag are inherited; the five ADS values come from
            // AdsBusConfiguration.
            return new Cynerix.iM2.Level2.PhysicalLayer.Beckhoff.AdsModbusTcp(BufferCapacity, SwapLoByteHighByte, AdsPort, IndexGroup, Offset, OutputVar, InputVar);
        }

        #endregion
    }
}
