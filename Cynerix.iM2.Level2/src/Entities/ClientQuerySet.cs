/*
 * Gives one starting point per entity type for client queries: each static property returns a
 * fresh, empty ClientQuery with no filter, ordering or include paths. Callers chain Where,
 * OrderBy, Include and the other builder methods from there, then call AsClientQuery to get the
 * serialized form.
 */
namespace Cynerix.iM2.Level2.Entities
{
    /// <summary>
    /// Holds no state; it is only a catalogue of query roots, so the properties can be used
    /// anywhere without setup.
    /// </summary>
    public static class ClientQuerySet
    {
        /// <summary>
        /// A new instance per access matters because Include adds to an instance's list in place; a
        /// shared instance would carry one caller's include paths into the next caller's query.
        /// </summary>
        public static ClientQuery<AdsBusConfiguration> AdsBusConfigurations { get { return new ClientQuery<AdsBusConfiguration>(); } }
        public static ClientQuery<AdsEtherNetIpConfiguration> AdsEtherNetIpConfigurations { get { return new ClientQuery<AdsEtherNetIpConfiguration>(); } }
        public static ClientQuery<AdsModbusTcpConfiguration> AdsModbusTcpConfigurations { get { return new ClientQuery<AdsModbusTcpConfiguration>(); } }
        public static ClientQuery<AdsProfibusConfiguration> AdsProfibusConfigurations { get { return new ClientQuery<AdsProfibusConfiguration>(); } }
        public static ClientQuery<AdsProfinetConfiguration> AdsProfinetConfigurations { get { return new ClientQuery<AdsProfinetConfiguration>(); } }
        public static ClientQuery<BusConfiguration> BusConfigurations { get { return new ClientQuery<BusConfiguration>(); } }
        public static ClientQuery<ChannelConfiguration> ChannelConfigurations { get { return new ClientQuery<ChannelConfiguration>(); } }
        public static ClientQuery<HmsAnybusConfiguration> HmsAnybusConfigurations { get { return new ClientQuery<HmsAnybusConfiguration>(); } }
        public static ClientQuery<HmsEtherNetIpConfiguration> HmsEtherNetIpConfigurations { get { return new ClientQuery<HmsEtherNetIpConfiguration>(); } }
        public static ClientQuery<HmsProfibusConfiguration> HmsProfibusConfigurations { get { return new ClientQuery<HmsProfibusConfiguration>(); } }
        public static ClientQuery<PhysicalConfiguration> PhysicalConfigurations { get { return new ClientQuery<PhysicalConfiguration>(); } }
        /// <summary>
        /// Each getter also runs the serializer on the root expression, so every read of a property
        /// pays that cost; keep the result in a local when chaining several calls from it.
        /// </summary>
        public static ClientQuery<ReflectionTelegram> ReflectionTelegrams { get { return new ClientQuery<ReflectionTelegram>(); } }
        public static ClientQuery<RegisterTelegram> RegisterTelegrams { get { return new ClientQuery<RegisterTelegram>(); } }
        public static ClientQuery<SerialConfiguration> SerialConfigurations { get { return new ClientQuery<SerialConfiguration>(); } }
        public static ClientQuery<SerialNoProtocolConfiguration> SerialNoProtocolConfigurations { get { return new ClientQuery<SerialNoProtocolConfiguration>(); } }
        public static ClientQuery<SerialStxBccEtxProtocolConfiguration> SerialStxBccEtxProtocolConfigurations { get { return new ClientQuery<SerialStxBccEtxProtocolConfiguration>(); } }
        public static ClientQuery<SerialStxEtxBccProtocolConfiguration> SerialStxEtxBccProtocolConfigurations { get { return new ClientQuery<SerialStxEtxBccProtocolConfiguration>(); } }
        public static ClientQuery<SerialStxEtxProtocolConfiguration> SerialStxEtxProtocolConfigurations { get { return new ClientQuery<SerialStxEtxProtocolConfiguration>(); } }
        public static ClientQuery<TcpIpClientConfiguration> TcpIpClientConfigurations { get { return new ClientQuery<TcpIpClientConfiguration>(); } }
        public static ClientQuery<TcpIpConfiguration> TcpIpConfigurations { get { return new ClientQuery<TcpIpConfiguration>(); } }
        public static ClientQuery<TcpIpServerConfiguration> TcpIpServerConfigurations { get { return new ClientQuery<TcpIpServerConfiguration>(); } }
        /// <summary>
        /// Another entity type gets its query root by adding a property in the same form; the
        /// generic argument alone sets the query's element type.
        /// </summary>
        public static ClientQuery<Telegram> Telegrams { get { return new ClientQuery<Telegram>(); } }
        public static ClientQuery<TelegramConfiguration> TelegramConfigurations { get { return new ClientQuery<TelegramConfiguration>(); } }
        public static ClientQuery<ValueTelegram> ValueTelegrams { get { return new ClientQuery<ValueTelegram>(); } }
    }
}
