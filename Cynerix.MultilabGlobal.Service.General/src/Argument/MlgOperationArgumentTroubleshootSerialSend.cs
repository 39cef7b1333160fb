namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Use this Argument for CommandName.TroubleshootSerialSend which is sent to
    /// the service to send a message on the serial port.
    /// <para>
    /// Setting the serialport automatically overtakes all settings of that port.
    /// Test the connection on the regular page first. If there is no connection,
    /// the message will not be sent.
    /// </para>
    /// </summary>
    public class MlgOperationArgumentTroubleshootSerialSend : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the port name like COM1 or COM4 to send the message to.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Gets or sets the single byte message, the content depends on the serial message protocol
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Use this Argument for CommandName.TroubleshootSerialReceive which can be cached by
    /// service when a message from the other side is detected.
    /// <para>
    /// Setting the serialport automatically overtakes all settings of that port.
    /// Test the connection on the regular page first. The service must listen to
    /// messages from the remote side.
    /// </para>
    /// </summary>
    public class MlgOperationArgumentTroubleshootSerialReceive : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the port name like COM1 or COM4 to send the message to.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Gets or sets the single byte message, the content depends on the serial message protocol
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Use this Argument to stimulate digital ports from the GUI.
    /// This arument is used by the CommandName.TroubleshootIORequest,
    /// where you request a port state to be written. When the command is written
    /// the response event Argument MlgOperationArgumentTroubleshootIOResponse is
    /// spent as answer.
    /// </summary>
    [System.Serializable]
    public class MlgOperationArgumentTroubleshootIORequest : MlgOperationArgumentBase
    {
        /// <summary>
        /// Set the PIPC state to the DoutArray .
        /// You can encode 16 bits in a single dimension in the following
        /// manner:
        /// Bit15: Power Supply State (0= off, 1 = on)
        /// Bit0..4: Encoded path ( see Bits)
        /// e.g.
        /// State On:   10 0000 0000 0101b
        /// State Off:  00 0000 0000 0101b
        /// </summary>
        [System.CLSCompliant(false)]
        public ushort? Out16 { get; set; }
    }

    /// <summary>
    /// This argument is used by the CommandName.TroubleshootIOResponse to return
    /// the current values in the Digital Io register to the user. The answer is based
    /// on the request of Argument MlgOperationArgumentTroubleshootIORequest.
    /// </summary>
    [System.Serializable]
    public class MlgOperationArgumentTroubleshootIOResponse : MlgOperationArgumentBase
    {
        /// <summary>
        /// Create a new TroubleshootIOResponse
        /// </summary>
        /// <param name="in16">encoded digital inputs</param>
        /// <param name="out16">encoded digital outputs</param>
        [System.CLSCompliant(false)]
        public MlgOperationArgumentTroubleshootIOResponse(ushort in16, ushort out16)
        {
            // In16 has a private setter, so it is set only through this constructor.
            In16 = in16;
            // Out16 stays settable after construction, unlike In16.
            Out16 = out16;
        }

        /// <summary>
        /// Gets the encoded dig input bits
        /// </summary>
        [System.CLSCompliant(false)]
        public ushort In16 { get; private set; }

        /// <summary>
        /// Gets and Sets the encoded dig output bits
        /// </summary>
        [System.CLSCompliant(false)]
        public ushort Out16 { get; set; }
    }
}
