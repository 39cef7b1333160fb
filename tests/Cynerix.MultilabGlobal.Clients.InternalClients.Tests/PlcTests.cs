using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.DigitalInputVariables;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Service.General.Utils;
using TwinCAT.Ads;
using Xunit;

/// <summary>
/// The outputs and inputs the service drives through the PLC (TwinCAT.Ads stand-in on the local router).
/// </summary>
[Collection("Level2")]
public class PlcTests
{
    private static string Text(byte[] bytes) => Encoding.ASCII.GetString(bytes);

    private static byte[] Swap(byte[] bytes) => bytes.Select((b, i) => bytes[i ^ 1]).ToArray();

    [Theory]
    [InlineData("ModbusTcp", 302, 128, "ModbusTCP.Inputs.Modbus_IN1", "ModbusTCP.Outputs.Modbus_OUT1")]
    [InlineData("Profibus", 301, 128, "Internal Automation.Outputs.ProfibusLegacyOut0", "Internal Automation.Inputs.ProfibusLegacyIn0")]
    [InlineData("Profinet", 303, 200, "ProfinetTask.Outputs.ProfinetOutputTerminal0", "ProfinetTask.Inputs.ProfinetInputTerminal0")]
    [InlineData("EthernetIp", 301, 128, "Internal Automation.Outputs.EthernetIpLegacyOut0", "Internal Automation.Inputs.EthernetIpLegacyIn0")]
    public void FieldbusCarriesTheTelegramAndTheLevel2Input(string bus, int port, int size, string output, string input)
    {
        MlgOperationArgumentOutputSettings settings;
        switch (bus)
        {
            case "ModbusTcp": settings = new MlgOperationArgumentOutputSettingsModbusTcp(); break;
            case "Profibus": settings = new MlgOperationArgumentOutputSettingsProfibus { RequiredCommunicationType = CommunicationType.Profibus1 }; break;
            case "Profinet": settings = new MlgOperationArgumentOutputSettingProfinet { RequiredCommunicationType = CommunicationType.Profinet1 }; break;
            default: settings = new MlgOperationArgumentOutputSettingsEthernetIp(); break;
        }
        settings.Place = Places.Place1;
        settings.AfterEvaluation = true;
        settings.InputType = TelegramInputType.AsciiTelegram;
        settings.Telegrams = Level2Fixture.DefaultTelegram;
        bool swapped = bus == "ModbusTcp";
        AdsPlc plc = AdsPlc.Local(port);
        try
        {
            MlgClientManager.Instance.Execute(settings);
            // Configuring blanks the area (the bus's telegram size) with spaces.
            Assert.True(Level2Fixture.WaitFor(() => plc.GetSymbol(output).Length == size && plc.GetSymbol(output).All(b => b == 0x20)));

            Level2Fixture.Measure(Places.Place1, 1234.5);
            Assert.True(Level2Fixture.WaitFor(() => Text(Unswap(plc.GetSymbol(output), swapped)).StartsWith("Temp: 1234,5 Send time:")), Text(plc.GetSymbol(output)));

            // A HEN telegram from the plant (heat number for place 1) in the input area.
            string heat = bus.Substring(0, 8).PadRight(8);
            byte[] hen = Encoding.ASCII.GetBytes("HEN01").Concat(new byte[] { 0x00, 0x01 }).Concat(Encoding.ASCII.GetBytes("1" + heat + "20240131" + "12:30:00")).ToArray();
            Array.Resize(ref hen, size);
            plc.SetSymbol(input, swapped ? Swap(hen) : hen);
            Assert.True(Level2Fixture.WaitFor(() => HeatNumberServerManager.Instance[Places.Place1].HeatNumber == heat.Trim()));
        }
        finally
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
        }
    }

    private static byte[] Unswap(byte[] bytes, bool swapped) => swapped ? Swap(bytes) : bytes;

    [Fact]
    public void ResultDrivesTheBcdAndMilliAmpOutputs()
    {
        // As LevelTwoManager dispatches a BCD link: sent after calculation only.
        var bcd = new MlgOperationArgumentOutputSettingsBcd
        {
            CommunicationType = CommunicationType.BCD1, Place = Places.Place1, AfterCalculation = true,
            Settings = new BcdOutputSettings { ValidPulseTime = 0.05, Mappings = new ObservableCollection<BcdOutputMapping> { new BcdOutputMapping { Place = Places.Place1, DisplayName = "Temp" } } }
        };
        var milliAmp = new MlgOperationArgumentOutputSettingsMaOut
        {
            CommunicationType = CommunicationType.MaOut1, Place = Places.Place1,
            Settings = new MilliAmpOutSetting
            {
                MinThreshold = 4, MaxThreshold = 20, ErrorMode = MilliAmpErrorMode.ZeroThreshold,
                Mappings = new ObservableCollection<MilliAmpOutMapping>(Enumerable.Range(0, 4).Select(i => i == 0
                    ? new MilliAmpOutMapping { Place = Places.Place1, DisplayName = "Temp", MinThreshold = 0, MaxThreshold = 2000 }
                    : new MilliAmpOutMapping { Place = Places.Place2 }))
            }
        };
        AdsPlc plc = AdsPlc.Local(301);
        try
        {
            MlgClientManager.Instance.Execute(bcd);
            MlgClientManager.Instance.Execute(milliAmp);
            // Configured channels rest at the minimum: 4 mA is 6553 of 0..32767 (0..20 mA).
            Assert.True(Level2Fixture.WaitFor(() => BitConverter.ToInt16(plc.GetSymbol("Internal Automation.Outputs.MilliAmp1Channel1").Concat(new byte[2]).ToArray(), 0) == 6553));
            Assert.True(Level2Fixture.WaitFor(() => plc.GetSymbol("Internal Automation.Outputs.BcdOut1_0").Length == 16));

            Level2Fixture.Measure(Places.Place1, 1234.5);

            // 1234.5 of 0..2000 is 13.876 mA.
            Assert.True(Level2Fixture.WaitFor(() => BitConverter.ToInt16(plc.GetSymbol("Internal Automation.Outputs.MilliAmp1Channel1"), 0) == 22734));
            // The first word holds the digits 2 3 4 5 (one nibble each, least significant bit first); 1 and the
            // decimal point are in the second word.
            Assert.True(Level2Fixture.WaitFor(() => Digits(plc.GetSymbol("Internal Automation.Outputs.BcdOut1_0")) == "2345"));

            // 9999.96 at one decimal rounds to 10000.0, six digits: the transfer still goes out, as the error pattern
            // (its three writes follow the clear of the measurement).
            using (var recorder = new Recorder(typeof(MlgOperationArgumentLevel2ActionLog)))
            {
                Level2Fixture.Measure(Places.Place1, 9999.96);
                Assert.True(Level2Fixture.WaitFor(() => recorder.Of<MlgOperationArgumentLevel2ActionLog>().Select(a => a.Log)
                    .SkipWhile(log => log != "Sending variable Temp on mux A").Count(log => log.StartsWith("Writing value")) == 3));
            }

            // -123.4: the bcd digits carry no sign, so it goes out as the error pattern too, not as 1 2 3 4 with the
            // minus sign taken for a decimal point.
            using (var recorder = new Recorder(typeof(MlgOperationArgumentLevel2ActionLog)))
            {
                Level2Fixture.Measure(Places.Place1, -123.4);
                Func<string[]> writes = () => recorder.Of<MlgOperationArgumentLevel2ActionLog>().Select(a => a.Log)
                    .SkipWhile(log => log != "Sending variable Temp on mux A").Where(log => log.StartsWith("Writing value")).Take(3).ToArray();
                Assert.True(Level2Fixture.WaitFor(() => writes().Length == 3));
                Assert.Equal(new[] { "0000000000000000000000000000", "0000000000000000000100000000", "0000000000000000000000000000" }
                    .Select(bits => $"Writing value [{bits}] on terminal"), writes());
            }

            // Stopped while the next transfer waits on the BCD worker behind the clear of the measurement: it still
            // runs (the settings are released after it), 1876.5 shows as 8 7 6 5.
            Level2Fixture.Measure(Places.Place1, 1876.5);
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
            Assert.True(Level2Fixture.WaitFor(() => Digits(plc.GetSymbol("Internal Automation.Outputs.BcdOut1_0")) == "8765"));
        }
        finally
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
        }
    }

    [Fact]
    public void PlcSerialPortPassesEachInputOnOnceAfterItIsReopened()
    {
        using (var recorder = new Recorder(typeof(MlgOperationArgumentLevel2ActionLog)))
        {
            try
            {
                // COM7 is the PLC's first serial terminal (ADS port 811); a changed baud rate closes it and opens it again.
                foreach (int baudRate in new[] { 9600, 19200 })
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentOutputSettingsSerial
                    {
                        COMPort = "COM7", BaudRate = baudRate, DataBit = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One,
                        Protocol = Protocol.Serial_3964R, Place = Places.Place1, InputType = TelegramInputType.AsciiTelegram, Telegrams = Level2Fixture.DefaultTelegram
                    });
                Assert.True(Level2Fixture.WaitFor(() => recorder.Of<MlgOperationArgumentLevel2ActionLog>().Count(a => a.Log == "MlgClientSerial: Configured port COM7") == 2));

                byte[] hen = Encoding.ASCII.GetBytes("HEN01").Concat(new byte[] { 0x00, 0x01 }).Concat(Encoding.ASCII.GetBytes("1S4712   20240131" + "12:30:00")).ToArray();
                AdsPlc.Local(811).SetSymbol(".DB10", hen.Concat(new byte[255 - hen.Length]).ToArray());
                Assert.True(Level2Fixture.WaitFor(() => HeatNumberServerManager.Instance[Places.Place1].HeatNumber == "S4712"));
                System.Threading.Thread.Sleep(500);
                Assert.Single(recorder.Of<MlgOperationArgumentLevel2ActionLog>(), a => a.Log.StartsWith("COM port COM7 data received"));
            }
            finally
            {
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
            }
        }
    }

    [Fact]
    public void PlcSerialPortSendsWithTheProtocolOfItsLatestConfiguration()
    {
        AdsPlc plc = AdsPlc.Local(811);
        plc.SetSymbol(".Send1", new byte[1]);
        plc.SetSymbol(".P3964R1_TxStart", new byte[1]);
        try
        {
            // COM7 configured again with the same line settings, its protocol changed from 3964R to STX, BCC, ETX.
            foreach (Protocol protocol in new[] { Protocol.Serial_3964R, Protocol.STX_BCC_ETX })
                MlgClientManager.Instance.Execute(new MlgOperationArgumentOutputSettingsSerial
                {
                    COMPort = "COM7", BaudRate = 9600, DataBit = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.One,
                    Protocol = protocol, Place = Places.Place1, AfterEvaluation = true, Telegrams = Level2Fixture.DefaultTelegram
                });

            Level2Fixture.Measure(Places.Place1, 1234.5);
            // The telegram goes out on the plain send flag, with the PLC's 3964R framing switched off.
            Assert.True(Level2Fixture.WaitFor(() => plc.GetSymbol(".Send1").SequenceEqual(new byte[] { 1 })));
            Assert.Equal(new byte[] { 0 }, plc.GetSymbol(".P3964R1_TxStart"));
            Assert.Equal(new byte[] { 0 }, plc.GetSymbol(".COM1_VIA_3964R"));
        }
        finally
        {
            MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2Stop());
        }
    }

    private static string Digits(byte[] bits)
    {
        return string.Concat(Enumerable.Range(0, bits.Length / 4).Select(n => Enumerable.Range(0, 4).Sum(j => bits[4 * n + j] != 0 ? 1 << j : 0)));
    }

    [Fact]
    public void LampsHornAndDigitalInputsGoThroughTheProcessImage()
    {
        var dio = new MlgClientStatusAndDigitalIO();
        MlgClientManager.Instance.RegisterClient(dio, dio.UniqueClientGuid, dio.ClientInterests);
        AdsPlc plc = AdsPlc.Local(301);
        try
        {
            // The AC outputs switch on with Off (place 1: bits 0..3 = red, yellow, green, horn).
            MlgClientManager.Instance.Execute(new MlgOperationArgumentAutomationData
            {
                Place = Places.Place1, Red = OnOffState.On, Yellow = OnOffState.Off, Green = OnOffState.Off, Horn = OnOffState.On, Blue = OnOffState.UnChanged
            });
            Assert.True(Level2Fixture.WaitFor(() => plc.Read(0xF031, 0, 4).SequenceEqual(new byte[] { 0, 1, 1, 0 })), string.Join(",", plc.Read(0xF031, 0, 4)));

            MlgClientManager.Instance.Execute(new MlgOperationArgumentOutputSettingsDigitalIn { ProcessDivarInput = true });
            plc.SetSymbol("Internal Automation.Inputs.DigitalIn", new byte[] { 2, 3 });
            Assert.True(Level2Fixture.WaitFor(() => DigitalInputInfo.Instance.GetAvailableKeys().Count == 2 && DigitalInputInfo.Instance.GetValue("DIVAR2") == 3));
        }
        finally
        {
            MlgClientManager.Instance.UnregisterClient(dio.UniqueClientGuid);
            dio.Dispose();
        }
    }
}

/// <summary>
/// A wired place: the terminal's readings come from the PLC stand-in (the I/O task's CJC, the terminal mailbox).
/// </summary>
[Collection("Level2")]
public class WiredTests
{
    [Fact]
    public void WiredTerminalReadingsReachTheService()
    {
        // The I/O task's image of the wired terminal: net id and port, then the CJC in the display unit and in
        // thousandths of a degree Celsius.
        AdsPlc.Local(301).Write(0xF020, 0, new byte[] { 127, 0, 0, 1, 1, 1 }.Concat(BitConverter.GetBytes((ushort)1001))
            .Concat(BitConverter.GetBytes(24)).Concat(BitConverter.GetBytes(23456)).ToArray());
        AdsPlc terminal = AdsPlc.Get(AdsPlc.LocalNetId, 1001);
        // The terminal's answer to the offset request (0x68 -> 0x69): channel, voltage offset, temperature offset.
        terminal.Write(0xF2C2, 0x21000002, new byte[] { (byte)AdsCommandWriter.AdsCommandResponse.LastCommandCompletedNoErrorsReplyThere, 11, 0x69, 1, 1 }
            .Concat(BitConverter.GetBytes(-120)).Concat(BitConverter.GetBytes(35)).ToArray());

        var applications = new ConcurrentDictionary<Places, ApplicationBase>();
        var wired = new MlgClientWired(ref applications, true);
        var systemManager = new MlgClientSystemManager();
        MlgClientManager.Instance.RegisterClient(wired, wired.UniqueClientGuid, wired.ClientInterests);
        MlgClientManager.Instance.RegisterClient(systemManager, systemManager.uniqueClientGuid, systemManager.ClientInterests);
        using (var recorder = new Recorder(typeof(MlgOperationArgumentCjcReceived), typeof(MlgOperationArgumentOffsetAdjustReceived)))
        {
            try
            {
                wired.AddWiredPlace(Places.Place1, new List<int> { 0, 1 });

                // A stable CJC over the monitor's window makes the cold junction of the place operational.
                for (int i = 0; i < CjcMonitor.StableReadings; i++)
                    MlgClientManager.Instance.Execute(new MlgOperationArgumentCjcTemp { Place = Places.Place1 });
                Assert.True(Level2Fixture.WaitFor(() => SystemComponentStateManager.Current.GetCjState(Places.Place1) == SystemComponentState.Operational));
                Assert.Equal(23.456, recorder.Of<MlgOperationArgumentCjcReceived>().First().CjcTemp);

                MlgClientManager.Instance.Execute(new MlgOperationArgumentGetOffsetAdjust { Place = Places.Place1, RequestedChannels = new List<int> { 1 } });
                Assert.True(Level2Fixture.WaitFor(() => recorder.Of<MlgOperationArgumentOffsetAdjustReceived>().Any()));
                var offset = recorder.Of<MlgOperationArgumentOffsetAdjustReceived>().Single().ReturnedOffsets.Single();
                Assert.Equal(new object[] { 1, -120, 35.0 }, new object[] { offset.ChannelNumber, offset.VoltageOffset, offset.TempOffset });
                // The request the terminal got: command 0x68 for module channel 1.
                Assert.Equal(new byte[] { 0x68, 1 }, terminal.Read(0xF2C2, 0x21000001, 2));

                // An ADC configuration also naming a channel the place lacks: channel 0 keeps its type S.
                var channel0 = new MlgOperationArgumentConfigADC.AdcConfiguration { tcType = ThermoCoupleType.S, adcType = AdcType.ADC_TYPE_Thermocouple_S };
                MlgClientManager.Instance.Execute(new MlgOperationArgumentConfigADC { Place = Places.Place1, Configurations =
                    new List<MlgOperationArgumentConfigADC.AdcConfiguration> { channel0, new MlgOperationArgumentConfigADC.AdcConfiguration { ChannelId = 2, tcType = channel0.tcType, adcType = channel0.adcType } } });
                Assert.Equal(ThermoCoupleType.S, Cynerix.MultilabGlobal.Service.General.Sample.SampleSettingsManager.GetSettings(Places.Place1, 0).ThermoCoupleType);
            }
            finally
            {
                MlgClientManager.Instance.UnregisterClient(wired.UniqueClientGuid);
                MlgClientManager.Instance.UnregisterClient(systemManager.uniqueClientGuid);
                wired.Dispose();
                systemManager.Dispose();
                SystemConfigurator.Instance.DataSourceDisconnected(Places.Place1);
            }
        }
    }
}

/// <summary>
/// When the cold junction of a place counts as operational: valid readings that agree over the monitor's window.
/// </summary>
public class CjcMonitorTests
{
    [Theory]
    [InlineData(new[] { 25.0, 25.2, 24.9, 25.1, 25.0 }, SystemComponentState.Operational)]
    [InlineData(new[] { 25.0, 25.2, 24.9, 25.1, 26.5 }, SystemComponentState.FaultyState)]
    [InlineData(new[] { 25.0, 25.2, double.NaN }, SystemComponentState.FaultyState)]
    [InlineData(new[] { 25.0, 25.2 }, SystemComponentState.Indeterminable)]
    public void ColdJunctionStateFollowsTheReadings(double[] readings, SystemComponentState expected)
    {
        using (var monitor = new CjcMonitor(Places.Undefined))
        {
            foreach (double reading in readings)
                monitor.NewCjc(new MlgOperationArgumentCjcReceived { Place = Places.Undefined, CjcTemp = reading, IsValid = !double.IsNaN(reading) });
            Assert.Equal(expected, SystemComponentStateManager.Current.GetCjState(Places.Undefined));
        }
    }
}

