// Stands in for the receiver box with modules behind it, run by hand: creates the pseudo-terminal,
// prints its path (the COM port to give the driver), the requests the modules receive and what the
// scoreboard modules are shown. Each input line "mac volts0 [volts1]" sets what a probe module's
// channels measure (e.g. "123456 0.0001 2", a cold thermocouple on channel 0, channel 1 open); an
// empty line or the end of the input ends.
// Usage: WirelessReceiver.exe [pan=7] [efw=path] [module=mac:productId[:place] ...] [scoreboard=mac[:place] ...],
// e.g. module=123456:3:0 (an orange module asking for place A), scoreboard=ABCDEF:2 (a scoreboard on C)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cynerix.Core.Protocols.Rvp.Commands;

namespace WirelessReceiver
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            byte pan = 7;
            foreach (var arg in args)
                if (arg.StartsWith("pan="))
                    pan = byte.Parse(arg.Substring(4));
            var modules = new Dictionary<uint, ProbeModule>();
            using (var box = new ReceiverBox(pan) { Trace = Console.WriteLine })
            {
                foreach (var arg in args)
                {
                    if (arg.StartsWith("module="))
                    {
                        var parts = arg.Substring(7).Split(':');
                        var module = new ProbeModule(uint.Parse(parts[0], NumberStyles.HexNumber), byte.Parse(parts[1]), parts.Length > 2 ? byte.Parse(parts[2]) : (byte)1);
                        modules[module.Mac] = box.AddModule(module);
                    }
                    else if (arg.StartsWith("scoreboard="))
                    {
                        var parts = arg.Substring(11).Split(':');
                        var scoreboard = new ProbeModule(uint.Parse(parts[0], NumberStyles.HexNumber), ProbeModule.Scoreboard, parts.Length > 1 ? byte.Parse(parts[1]) : (byte)2);
                        scoreboard.Display.Showing += command => Console.WriteLine("{0:X6} shows {1}", scoreboard.Mac,
                            (command as ILoggableCommand)?.RetrievePayloadInformation() ?? command.GetType().Name);
                        box.AddModule(scoreboard);
                    }
                    else if (arg.StartsWith("efw="))
                    {
                        var code = new byte[64 * 5 + 10];
                        new Random(1).NextBytes(code);
                        EfwImage.Write(arg.Substring(4), 0x8000, code);
                    }
                }
                Console.WriteLine("Receiver box on " + box.PortName + " (an empty line ends)");
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                {
                    var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    ProbeModule module;
                    if (parts.Length > 1 && modules.TryGetValue(uint.Parse(parts[0], NumberStyles.HexNumber), out module))
                        module.ChannelVoltages = parts.Skip(1).Select(Volts).ToArray();
                    else
                        Console.WriteLine("Expected: mac volts0 [volts1]");
                }
            }
        }

        /// <summary>Volts as the module sends them: units of 10 nV.</summary>
        private static int Volts(string text) => (int)Math.Round(double.Parse(text, CultureInfo.InvariantCulture) * 1e8);
    }
}
