namespace Cynerix.iM2.Level2.Messaging.Converters
{
    // Determines the encoding to use for a header.
    public enum HeaderConverterEncoding
    {
        // Use bytes to send the header data.
        Byte,
        // Use ASCII to send the header data.
        ASCII,
    }
}
