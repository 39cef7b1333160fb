// Stands in for the receiver box with modules behind it, run by hand: creates the pseudo-terminal,
// prints its path (the COM port to give the driver) and the requests the modules receive.
// Usage: WirelessReceiver.exe [pan=7] [efw=path] [module=mac:productId ...], e.g. module=123456:1
using System;
using System.Globalization;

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
            using (var box = new ReceiverBox(pan) { Trace = Console.WriteLine })
            {
                foreach (var arg in args)
                {
                    if (arg.StartsWith("module="))
                    {
                        var parts = arg.Substring(7).Split(':');
                        box.AddModule(new ProbeModule(uint.Parse(parts[0], NumberStyles.HexNumber), byte.Parse(parts[1])));
                    }
                    else if (arg.StartsWith("efw="))
                    {
                        var code = new byte[64 * 5 + 10];
                        new Random(1).NextBytes(code);
                        EfwImage.Write(arg.Substring(4), 0x8000, code);
                    }
                }
                Console.WriteLine("Receiver box on " + box.PortName + " (Enter ends)");
                Console.ReadLine();
            }
        }
    }
}
