namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Modbus
{
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.iM2.Hardware.Anybus.Message;

    /// <summary>
    /// This class implements a <see cref="ModbusObject"/> instance.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "External code knows what it expects here.")]
    internal sealed class ModbusInstance : InstanceBase, IModbusInstance
    {
        #region Attribute Enum

        /// <summary>
        /// Attribute numbers as sent by the master in the command extension. Only DeviceId is
        /// answered below.
        /// </summary>
        internal enum Attribute : byte
        {
            VendorName = 1,
            ProductCode = 2,
            MajorMinorRevision = 3,
            VendorUrl = 4,
            ProductName = 5,
            ModelName = 6,
            UserApplicationName = 7,
            DeviceId = 8,
            NumberOfAdiIndexingBits = 9,
            EnableModbusMessageForwarding = 10,
            ModbusReadWriteRegistersCommandOffsets = 11,
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusInstance"/> class.
        /// </summary>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="parent">
        /// The parent of this instance.
        /// </param>
        public ModbusInstance(ushort instanceId, ModbusObject parent) 
            : base(instanceId, parent)
        {
        }

        #endregion
        #region Attributes

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        public byte DeviceId { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <param name="commandCode">
        /// The command Code.
        /// </param>
        /// <param name="commandExtension">
        /// The command Extension.
        /// </param>
        /// <returns>The corresponding <see cref="IObjectMessage"/>.</returns>
        /// <param name="msgData">
        /// message data must be null if not needed.
        /// </param>
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            // Only Get Attribute is answered; any other command, Set Attribute included, yields
            // null and a "not supported" reply.
            var value = commandCode == (byte)ObjectCommandCode.GetAttribute ? this.GetAttributeValue((Attribute)commandExtension) : null;
            return value == null ? this.CreateNotSupportedResponse(commandCode, commandExtension) : CreateResponse(commandCode, commandExtension, value);
        }

        #endregion

        #region Attributes
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            switch (attributeNumber)
            {
                case Attribute.DeviceId:
                    // Sent as the single byte held in DeviceId.
                    return new[] { DeviceId };
                default:
                    return null;
            }

        }
        #endregion
    }
}
