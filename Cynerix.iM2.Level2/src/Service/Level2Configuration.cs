/*
 * Holds the Level2 configuration exchanged with the service as three lists: telegrams, physical
 * configurations and channel configurations.
 */
namespace Cynerix.iM2.Level2.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Cynerix.iM2.Level2.Entities;

    /// <summary>
    /// IsReference keeps an object shared between lists as one instance after a round trip, and the
    /// KnownType entries let the listed subclasses travel where a base type is declared.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(TcpIpConfiguration))]
    [KnownType(typeof(SerialConfiguration))]
    [KnownType(typeof(TcpIpClientConfiguration))]
    [KnownType(typeof(TcpIpServerConfiguration))]
    [KnownType(typeof(SerialNoProtocolConfiguration))]
    [KnownType(typeof(SerialStxEtxProtocolConfiguration))]
    [KnownType(typeof(SerialStxBccEtxProtocolConfiguration))]
    [KnownType(typeof(ReflectionTelegram))]
    [KnownType(typeof(ValueTelegram))]
    [KnownType(typeof(PhysicalConfiguration))]
    [KnownType(typeof(Telegram))]
    public class Level2Configuration
    {
        [DataMember]
        public List<Telegram> Telegrams { get; set; }

        [DataMember]
        public List<PhysicalConfiguration> PhysicalConfigurations { get; set; }

        [DataMember]
        public List<ChannelConfiguration> ChannelConfigurations { get; set; }
    }
}
