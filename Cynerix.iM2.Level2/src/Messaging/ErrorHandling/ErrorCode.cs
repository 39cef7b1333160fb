namespace Cynerix.iM2.Level2.Messaging.ErrorHandling
{
    // Denotes errors which may occur during the derivation of data/result messages.
    public enum ErrorCode : byte
    {
        /// <summary>
        /// Message Id is not supported.
        /// </summary>
        UnsupportedMessageId,

        /// <summary>
        /// Field contains invalid data for its format, or numeric overflow.
        /// </summary>
        FormatException,

        /// <summary>
        /// Byte count does not match expected data size.
        /// </summary>
        IncorrectDataCount,

        /// <summary>
        /// Message header is malformatted.
        /// </summary>
        InvalidHeader,

        /// <summary>
        /// Unexpected output.
        /// </summary>
        UnexpectedOutput,

        /// <summary>
        /// User-defined error.
        /// </summary>
        CustomError = 0xFF
    }
}
