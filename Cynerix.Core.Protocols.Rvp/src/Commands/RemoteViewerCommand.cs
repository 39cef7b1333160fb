namespace Cynerix.Core.Protocols.Rvp.Commands
{
    /// <summary>
    /// The command id, the first byte of every frame. The values are this build's choice (the code
    /// fixes none); asset and viewer use this same enum, so both directions agree.
    /// </summary>
    public enum RemoteViewerCommand : byte
    {
        Init = 0x01,
        Ping = 0x02,
        PingReply = 0x03,
        PlaceAssignment = 0x04,
        RequestInteractionLevel = 0x05,
        ReplyInteractionLevel = 0x06,

        EnterConfigMode = 0x10,
        ExitConfigMode = 0x11,
        SamplingConfiguration = 0x12,
        SampleRate = 0x13,
        ChartConfiguration = 0x14,
        SignalizationConfiguration = 0x15,
        AddDisplayResultAreaConfiguration = 0x16,
        AddDisplayTextAreaConfiguration = 0x17,
        RemoveDisplayConfigurations = 0x18,

        StartOfMeasurement = 0x20,
        Sample = 0x21,
        Warning = 0x22,
        IgnoreSamples = 0x23,
        Result = 0x24,
        ChartResultAnnotation = 0x25,
        EndOfMeasurement = 0x26,

        ProbeType = 0x30,
        HeatNumber = 0x31,
        Signalization = 0x32,
        SignalizationAdvanced = 0x33,
        LanceInfo = 0x34,
    }

    public static class RemoteViewerCommandExtensions
    {
        public static byte AsByte(this RemoteViewerCommand command)
        {
            return (byte)command;
        }
    }
}
