/*
 * Builds a BindingsModel filled with fixed sample data. It sets the option lists (physical
 * configuration types, telegram parser types, register block types found by reflection, result
 * names and instrument operations), then adds five telegrams, nine physical configurations and
 * four channel configurations that link a telegram to a physical configuration by ID. All of this
 * happens in the constructor, and a static helper builds the register-based telegram. As a last
 * step every entity is marked Unchanged, so the model starts with no pending edits. MockSaveAction
 * supplies a save delegate that only waits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Instrument.Common;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
using Cynerix.iM2.Level2.Configuration.RegisterTelegrams.Blocks;
using Cynerix.iM2.Level2.DataLayer.Parsers;
using Cynerix.iM2.Level2.DataLayer.Parsers.FormattedValue;
using Cynerix.iM2.Level2.Entities;
using Cynerix.iM2.Level2.Utils;
using Cynerix.iM2.Level2.WPF.Common.Helpers;

namespace Cynerix.iM2.Level2.WPF
{
    /// <summary>
    /// Subclass whose only job is to preset the inherited collections with hard-coded entries; it
    /// adds no behaviour of its own beyond the constructor and two static helpers.
    /// </summary>
    public class BindingsModelDesigner : BindingsModel
    {
        /// <summary>
        /// The returned delegate ignores the model it is given and blocks the calling thread for
        /// 2000 ms, so a caller sees a two-second save that changes nothing.
        /// </summary>
        public static Action<BindingsModel> MockSaveAction()
        {
            return model => Thread.Sleep(2000);
        }

        /// <summary>
        /// The base constructor runs first, so every property assigned below replaces whatever the
        /// base set.
        /// </summary>
        public BindingsModelDesigner() : base()
        {
            // Nine physical configuration types in a fixed order, wrapped read-only so callers
            // cannot add or remove choices.
            PhysicalOptions = new ReadOnlyCollection<Type>(
                new List<Type>()
                    {
                        typeof(TcpIpClientConfiguration),
                        typeof(TcpIpServerConfiguration),
                        typeof(SerialConfiguration),
                        typeof(AdsEtherNetIpConfiguration),
                        typeof(AdsModbusTcpConfiguration),
                        typeof(AdsProfibusConfiguration),
                        typeof(AdsProfinetConfiguration),
                        typeof(HmsProfibusConfiguration),
                        typeof(HmsEtherNetIpConfiguration)
                    });
            // Three parser types are offered: basic value, formatted value and register.
            TelegramParserOptions = new ReadOnlyCollection<Type>(
                new List<Type>()
                    {
                        typeof(BasicValueTelegramParser),
                        typeof(FormattedValueTelegramParser),
                        typeof(RegisterTelegramParser)
                    });
            // Reflection collects every non-abstract type in the assembly that defines
            // RegisterTelegramBlock and is assignable to it, so new block classes in that assembly
            // appear without editing this list; their order follows Assembly.GetTypes.
            var t = typeof(RegisterTelegramBlock);
            RegisterTelegramBlockOptions =
                new ReadOnlyCollection<Type>(t.Assembly.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x)).ToList());
            // One parser instance acts as a shared prototype: the telegrams with IDs 2 and 3 both
            // reference it, so changing its Properties affects both.
            FormattedValueTelegramParserPrototype = new FormattedValueTelegramParser();
            // Eleven result names; each is used as a bracketed placeholder in the formatted
            // telegram values below.
            FormattedValueTelegramParserPrototype.Properties = new ReadOnlyCollection<string>(new List<string>()
                                                                    {
                                                                        "Temp",
                                                                        "Emf",
                                                                        "CO",
                                                                        "H2",
                                                                        "Cco",
                                                                        "Lt",
                                                                        "Slag",
                                                                        "SlagSteel",
                                                                        "SlagLevel",
                                                                        "Sh",
                                                                        "FeO"
                                                                    });
            // Reads the prototype's Properties, so it depends on the assignment just above having
            // run first.
            ResultBlockOptions = new ReadOnlyCollection<string>(FormattedValueTelegramParserPrototype.Properties);
            // Lists every value of the InstrumentOperation enum; OfType converts the untyped Array
            // that Enum.GetValues returns.
            InstrumentOperations =
                new ReadOnlyCollection<InstrumentOperation>(
                    Enum.GetValues(typeof (InstrumentOperation)).OfType<InstrumentOperation>().ToList());

            var lstTelegrams = new ObservableCollection<Telegram>();
            // Telegram 1 gets its own new parser instead of the prototype, and its Value holds a
            // placeholder for all eleven result names.
            lstTelegrams.Add(new ValueTelegram()
            {
                ID = 1,
                Name = "Printer",
                Value =
                    "Temp: [Temp]; Emf: [Emf]; CO: [CO]; H2: [H2]; Cco: [Cco]; Lt: [Lt]; Slag: [Slag]; SlagSteel: [SlagSteel]; SlagLevel: [SlagLevel]; Sh: [Sh]; FeO: [FeO]",
                Parser = new FormattedValueTelegramParser()
            });
            // Telegrams 2 and 3 reuse only a subset of the placeholders and share the prototype
            // parser.
            lstTelegrams.Add(new ValueTelegram()
            {
                ID = 2,
                Name = "Display Hal1",
                Value = "Temp: [Temp]",
                Parser = FormattedValueTelegramParserPrototype
            });
            lstTelegrams.Add(new ValueTelegram()
            {
                ID = 3,
                Name = "ControlRoom",
                Value = "Temp: [Temp]; Lt: [Lt]",
                Parser = FormattedValueTelegramParserPrototype
            });
            // No Parser is set here, so telegram 4 keeps whatever default ValueTelegram provides.
            lstTelegrams.Add(new ValueTelegram()
            {
                ID = 4,
                Name = "BasicTelegram",
                Value = "[Temp][Lt]"
            });
            // Telegram 5 is register based, built by CreateRegisterTelegram, and no channel binds
            // to it.
            lstTelegrams.Add(CreateRegisterTelegram(5, "RegisterBased"));
            Telegrams = lstTelegrams;
            // Nine configurations with IDs 1 to 9; only IDs 1 to 4 are used by the channel
            // bindings below.
            var physicalConfigurations = new ObservableCollection<PhysicalConfiguration>();
            physicalConfigurations.Add(new TcpIpClientConfiguration()
                                                                {ID = 1, Name = "Tcp Client 80", Port = 80, IP = "203.0.113.1"});
            physicalConfigurations.Add(new SerialNoProtocolConfiguration()
                                                                {ID = 2, Name = "Serial Com7", BaudRate = 9600, DataBits = 8, ParityEnum = Parity.Even, PortName = "COM7", AllowsInput = true, StopBitsEnum = StopBits.One});
            physicalConfigurations.Add(new TcpIpServerConfiguration
                                                                {ID = 3, Name = "Tcp Server 8080", Port = 8080, IP = "localhost", MaxConnections = 10, ReadBufferSize = 65535});
            physicalConfigurations.Add(new AdsEtherNetIpConfiguration
                                                                {ID = 4, Name = "EtherNetIP 301", AdsPort = 301, IndexGroup = 255, Offset = 8, BufferCapacity = 128, OutputVar="EtherNetIP_OutVar0", InputVar="EtherNetIP_InputVar0"});
            physicalConfigurations.Add(new AdsModbusTcpConfiguration
                                                                {ID = 5, Name = "ModbusTcp 302", AdsPort = 302, IndexGroup = 63, Offset = 8, BufferCapacity = 256, OutputVar = "ModbusTcp_OutVar0", InputVar = "ModbusTcp_InputVar0" });
            physicalConfigurations.Add(new AdsProfinetConfiguration
                                                                {ID = 6, Name = "Profinet 303", AdsPort = 303, IndexGroup = 10, Offset = 0, BufferCapacity = 64, OutputVar = "Profinet_OutVar0", InputVar = "Profinet_InputVar0" });
            physicalConfigurations.Add(new AdsProfibusConfiguration
                                                                {ID = 7, Name = "Profibus 304", AdsPort = 304, IndexGroup = 0, Offset = 0, BufferCapacity = 128, OutputVar = "Profibus_OutVar0", InputVar = "Profibus_InputVar0" });
            // Both Hms configurations name the same port, COM8.
            physicalConfigurations.Add(new HmsProfibusConfiguration { ID = 8, Name = "Profibus Hms", PortName = "COM8", NodeId = 1 });
            physicalConfigurations.Add(new HmsEtherNetIpConfiguration { ID = 9, Name = "EtherNet/IP Hms", PortName = "COM8", IPAddress = string.Empty, SubnetMask= string.Empty });
            PhysicalConfigurations = physicalConfigurations;
            // The Telegrams and PhysicalConfigurations properties are read back below, so both
            // must be assigned before this block.
            ChannelConfigurations =
                new ObservableCollection
                    <ChannelConfiguration>
                        ();
            // Each binding pairs the telegram and physical configuration that share its ID; First
            // throws InvalidOperationException if no entry has that ID, so the IDs here must exist
            // in the lists above.
            ChannelConfigurations.Add(new ChannelConfiguration()
                                                    {
                                                        ID = 1,
                                                        Name = "Binding 1",
                                                        WhenToSendOutTelegram = InstrumentOperation.OnNewSample,
                                                        Telegram = Telegrams.First(a => a.ID == 1),
                                                        PhysicalConfiguration = PhysicalConfigurations.First(a => a.ID == 1)
                                                    });
            // Bindings 2 and 3 both send on OnMeasurementStarted, over different configurations.
            ChannelConfigurations.Add(new ChannelConfiguration()
                                                    {
                                                        ID = 2,
                                                        Name = "Binding 2",
                                                        WhenToSendOutTelegram = InstrumentOperation.OnMeasurementStarted,
                                                        Telegram = Telegrams.First(a => a.ID == 2),
                                                        PhysicalConfiguration = PhysicalConfigurations.First(a => a.ID == 2)
                                                    });
            ChannelConfigurations.Add(new ChannelConfiguration()
                                                    {
                                                        ID = 3,
                                                        Name = "Binding 3",
                                                        WhenToSendOutTelegram = InstrumentOperation.OnMeasurementStarted,
                                                        Telegram = Telegrams.First(a => a.ID == 3),
                                                        PhysicalConfiguration = PhysicalConfigurations.First(a => a.ID == 3)
                                                    });
            ChannelConfigurations.Add(new ChannelConfiguration()
                                                    {
                                                        ID = 4,
                                                        Name = "Binding 4",
                                                        WhenToSendOutTelegram = InstrumentOperation.OnNewResult,
                                                        Telegram = Telegrams.First(a => a.ID == 4),
                                                        PhysicalConfiguration = PhysicalConfigurations.First(a => a.ID == 4)
                                                    });
            // Marking runs only after every entity is created and linked, so none of the sample
            // entities is left flagged as new; ToList is needed because List.ForEach is not
            // available on ObservableCollection.
            Telegrams.ToList().ForEach(item => item.MarkEntityAs(ObjectState.Unchanged));
            PhysicalConfigurations.ToList().ForEach(item => item.MarkEntityAs(ObjectState.Unchanged));
            ChannelConfigurations.ToList().ForEach(item => item.MarkEntityAs(ObjectState.Unchanged));
        }

        /// <summary>
        /// Builds a 128-capacity, little-endian, non-swapping register telegram holding the same
        /// block set for two places, then validates it.
        /// </summary>
        private static RegisterTelegram CreateRegisterTelegram(int id, string name)
        {
            var rT = new RegisterTelegram();
            rT.ID = id;
            rT.Name = name;
            rT.DataCollection.Capacity = 128;
            rT.DataCollection.ByteOrder = ByteOrder.LittleEndian;
            rT.DataCollection.ByteSwappingMode = ByteSwappingMode.None;
            // These layout settings are fixed before any block is added.
            rT.DataCollection.IsCollating = false;

            // Two passes, for places 0 and 1; each pass adds fifteen blocks, thirty in total.
            for (var i = 0; i < 2; i++)
            {
                // Moves the next offset to the start of each place's group: 0 for place 0 and 60
                // for place 1, so the second group begins at offset 60.
                rT.DataCollection.NextOffset = i*60;
                rT.DataCollection.Add(new PlaceIdBlock { PlaceId = i });
                rT.DataCollection.Add(new StatusBlock { PlaceId = i });
                rT.DataCollection.Add(new ErrorBlock { PlaceId = i });

                // Info and resistance blocks are added once for channel 0 and once for channel 1.
                rT.DataCollection.Add(new InfoBlock { PlaceId = i, ChannelId = 0 });
                rT.DataCollection.Add(new InfoBlock { PlaceId = i, ChannelId = 1 });
                rT.DataCollection.Add(new ResistanceBlock { PlaceId = i, ChannelId = 0 });
                rT.DataCollection.Add(new ResistanceBlock { PlaceId = i, ChannelId = 1 });

                rT.DataCollection.Add(new MeasurementAsciiDateBlock { PlaceId = i });
                rT.DataCollection.Add(new MeasurementAsciiTimeBlock { PlaceId = i });
                rT.DataCollection.Add(new HeatNumberBlock { PlaceId = i });

                // Only channel 0 gets a sample index block, while sample blocks are added for both
                // channels.
                rT.DataCollection.Add(new SampleIndexBlock { PlaceId = i, ChannelId = 0 });
                rT.DataCollection.Add(new SampleBlock { PlaceId = i, ChannelId = 0 });
                rT.DataCollection.Add(new SampleBlock { PlaceId = i, ChannelId = 1 });

                // ResultName values match names in the prototype's Properties list.
                rT.DataCollection.Add(new ResultBlock { PlaceId = i, ResultName ="Temp"});
                rT.DataCollection.Add(new ResultBlock { PlaceId = i, ResultName = "Emf" });

            }

            // Validation runs once, after both place groups are added and before the telegram is
            // returned.
            rT.DataCollection.ValidateInvariant();
            return rT;
        }
    }
}
