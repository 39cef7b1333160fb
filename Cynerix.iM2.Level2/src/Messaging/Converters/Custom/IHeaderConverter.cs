using Cynerix.iM2.Level2.Messaging.Telegrams;

namespace Cynerix.iM2.Level2.Messaging.Converters.Custom
{
    // Represents a converter for joining/producing header data.
    public interface IHeaderConverter
    {
        // The number of bytes in the output header.
        int Length { get; }
        
        // Generates a header from the header information.
        byte[] GetBytes(HeaderTelegram value);

        // Parses header information from a header input.
        HeaderTelegram GetValue(byte[] bytes);
    }
}
