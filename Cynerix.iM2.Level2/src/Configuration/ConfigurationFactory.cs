/*
 * Maps a ProtocolId to a new, protocol-specific SerialConfiguration instance. Each call returns a
 * fresh object. Any protocol outside the four handled cases throws NotSupportedException instead
 * of returning null.
 */
using System;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.PhysicalLayer.Protocols;

namespace Cynerix.iM2.Level2.Configuration
{
    public static class ConfigurationFactory
    {
        public static SerialConfiguration CreateSerial(ProtocolId protocolId)
        {
            SerialConfiguration configuration = null;
            switch (protocolId)
            {
                case ProtocolId.NoProtocol:
                    configuration = new SerialNoProtocolConfiguration();
                    break;
                case ProtocolId.StxEtx:
                    configuration = new SerialStxEtxProtocolConfiguration();
                    break;
                case ProtocolId.StxBccEtx:
                    configuration = new SerialStxBccEtxProtocolConfiguration();
                    break;
                case ProtocolId.StxEtxBcc:
                    configuration = new SerialStxEtxBccProtocolConfiguration();
                    break;
                default:
                    // The message is built from the enum value's text, so an unhandled member
                    // called X reads "X is not yet supported".
                    throw new NotSupportedException(protocolId + " is not yet supported");
            }

            return configuration;
        }
    }
}
