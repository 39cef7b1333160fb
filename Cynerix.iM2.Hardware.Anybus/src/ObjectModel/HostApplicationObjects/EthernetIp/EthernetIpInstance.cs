namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.EthernetIp
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.iM2.Hardware.Anybus.Message;

    /// <summary>
    /// This class implements a <see cref="EthernetIpObject"/> instance.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "External code knows what it expects here.")]
    internal sealed class EthernetIpInstance : InstanceBase, IEthernetIpInstance
    {
        #region Attribute Enum

        /// <summary>
        /// Attribute numbers as sent by the master in the command extension. Number 10 has no
        /// member. Only the producing and consuming instance numbers are answered below.
        /// </summary>
        internal enum Attribute : byte
        {
            VendorId = 1,
            DeviceType = 2,
            ProductCode = 3,
            Revision = 4,
            SerialNumber = 5,
            ProductName = 6,
            ProducingInstanceNumber = 7,
            ConsumingInstanceNumber = 8,
            EnableCommunicationSettingsFromNetwork = 9,
            EnableCipForwarding = 11,
            EnableParameterObject = 12,
            InputOnlyHeartbeatInstanceNumber = 13,
            ListenOnlyHeartbeatInstanceNumber = 14,
            AssemblyProjectConfigurationInstanceNumber = 15,
            DisableStrictIoMatch = 16,
            EnableUnconnectedRouting = 17,
            InputOnlyExtendedHeartbeatInstanceNumber = 18,
            ListenOnlyExtendedHeartbeatInstanceNumber = 19
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetIpInstance"/> class.
        /// </summary>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="parent">
        /// The parent of this instance.
        /// </param>
        public EthernetIpInstance(ushort instanceId, EthernetIpObject parent)
            : base(instanceId, parent)
        {
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Gets or sets the ProducingInstanceNumber.
        /// </summary>
        public UInt16 ProducingInstanceNumber { get; set; }

        /// <summary>
        /// Gets or sets the ConsumingInstanceNumber.
        /// </summary>
        public UInt16 ConsumingInstanceNumber { get; set; }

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
        /// <param name="msgData">
        /// message data must be null if not needed.
        /// </param>
        /// <returns>
        /// The corresponding <see cref="IObjectMessage"/>.
        /// </returns>
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            // Stays null for any command other than Get or Set Attribute, which turns into a "not
            // supported" reply.
            byte[] value = null;
            switch ((ObjectCommandCode)commandCode)
            {
                case ObjectCommandCode.GetAttribute:
                    value = this.GetAttributeValue((Attribute)commandExtension);
                    break;
                case ObjectCommandCode.SetAttribute:
                    // Every Set Attribute, for any attribute number and any data including null,
                    // gets a success reply; SetAttributeValue reports no error to turn it down.
                    this.SetAttributeValue((Attribute)commandExtension, msgData);
                    return this.CreateResponse(commandCode, commandExtension, null);
            }

            return value == null ? this.CreateNotSupportedResponse(commandCode, commandExtension) : this.CreateResponse(commandCode, commandExtension, value);
        }
        #endregion
        #region Attributes

        /// <summary>
        /// Gets the valid attribute value.
        /// </summary>
        /// <param name="attributeNumber">
        /// The attribute number.
        /// </param>
        /// <returns>The valid attribute value.</returns>
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            switch (attributeNumber)
            {
                case Attribute.ProducingInstanceNumber:
                    // Two bytes in the machine's byte order, low byte first on little-endian
                    // hosts: instance 100 (0x0064) goes out as 64 00.
                    return BitConverter.GetBytes(this.ProducingInstanceNumber);
                case Attribute.ConsumingInstanceNumber:
                    return BitConverter.GetBytes(this.ConsumingInstanceNumber);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Has no body, so a write from the master changes no property here.
        /// </summary>
        private void SetAttributeValue(Attribute attributeNumber, byte[] msgData)
        {
        }

        #endregion
    }
}
