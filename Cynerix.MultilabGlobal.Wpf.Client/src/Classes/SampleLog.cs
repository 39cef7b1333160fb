namespace Cynerix.MultilabGlobal.Wpf.Client.Classes
{
    /// <summary>One raw sample of one channel as logged by the troubleshooting screen.</summary>
    public class SampleLog
    {
        public long TimeStamp { get; set; }

        public int ChannelNumber { get; set; }

        public bool IsValid { get; set; }

        public double Resistance { get; set; }

        public double Temperature { get; set; }

        public double Voltage { get; set; }
    }
}
