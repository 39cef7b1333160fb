namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Values for the ASCII table.
    /// </summary>
    public enum ASCII : byte
    {
        /// <summary>
        /// Members have implicit values 0 to 31, matching the ASCII control character codes, so
        /// their order must not change.
        /// </summary>
        NULL,	// Null 
        SOH,	// Start of Heading 
        STX,	// Start of Text 
        ETX,	// End of Text 
        EOT,	// End of Transmission 
        ENQ,	// Enquiry 
        ACK,	// Acknowledgment 
        BEL,	// Bell 
        BS,		// Backspace 
        TAB,	// Horizontal Tab 
        LF,		// Line Feed 
        VT,		// Vertical Tab 
        FF,		// Form Feed 
        CR,		// Carriage Return 
        SO,		// Shift Out / X-On 
        SI,		// Shift In / X-Off 
        DLE,	// Data Line Escape 
        DC1,	// Device Control 1 (oft. XON) 
        DC2,	// Device Control 2 
        DC3,	// Device Control 3 (oft. XOFF) 
        DC4,	// Device Control 4 
        NAK,	// Negative Acknowledgement 
        SYN,	// Synchronous Idle 
        ETB,	// End of Transmit Block 
        CAN,	// Cancel 
        EM,		// End of Medium 
        SUB,	// Substitute
        ESC,	// Escape 
        FS,		// File Separator 
        GS,		// Group Separator 
        RS,		// Record Separator 
        US		// Unit Separator
    }
}
