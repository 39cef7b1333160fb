namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.Profibus
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.iM2.Hardware.Anybus.Message;
    using Cynerix.iM2.Hardware.Anybus.Utils;

    /// <summary>
    /// This class implements a <see cref="ProfibusObject"/> instance.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "External code knows what it expects here.")]
    internal class ProfibusInstance : InstanceBase, IProfibusInstance
    {
        #region Attribute Enum

        /// <summary>
        /// Attribute numbers as sent by the master in the command extension. Only PnoIdentNumber,
        /// ExpectedConfiguration and BufferMode are handled below.
        /// </summary>
        internal enum Attribute : byte
        {
            PnoIdentNumber = 1,
            ParametrizationData = 2,
            ExpectedConfiguration = 3,
            SsaEnabled = 4,
            SizeOfIdentifierRelatedDiagnostics = 5,
            BufferMode = 6,
            AlarmSettings = 7,
            ManufacturerId = 8,
            OrderId = 9,
            SerialNumber = 10,
            HardwareVersion = 11,
            SoftwareVersion = 12,
            RevisionCounter = 13,
            ProfileId = 14,
            ProfileSpecificType = 15,
            ImVersion = 16,
            ImSupported = 17,
            ImHeader = 18,
            CheckConfigBehaviour = 19,
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfibusInstance"/> class.
        /// </summary>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="parent">
        /// The parent of this instance.
        /// </param>
        public ProfibusInstance(ushort instanceId, ProfibusObject parent) 
            : base(instanceId, parent)
        {
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Gets or sets the buffer mode.
        /// </summary>
        public byte BufferMode { get; set; }

        /// <summary>
        /// Gets or sets the pno ident number.
        /// </summary>
        public UInt16 IdentNumber { get; set; }

        /// <summary>
        /// Gets or sets the expected configuration.
        /// </summary>
        public byte[] ConfigurationData { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// Gets the Response.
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
            // Stays null for any command other than Get Attribute, which turns into a "not
            // supported" reply.
            byte[] value = null;
            switch ((ObjectCommandCode)commandCode)
            {
                case ObjectCommandCode.GetAttribute:
                    value = this.GetAttributeValue((Attribute)commandExtension);
                    break;
                case ObjectCommandCode.SetAttribute:
                    // Null from SetAttributeValue means accepted and gives an empty success reply;
                    // any error code is sent back as an error reply instead.
                    var commandError = this.SetAttributeValue((Attribute)commandExtension, msgData);
                    return commandError == null ? this.CreateResponse(commandCode, commandExtension, null) : this.CreateErrorResponse(commandCode, commandExtension, commandError.Value);
            }

            return value == null ? this.CreateNotSupportedResponse(commandCode, commandExtension) : this.CreateResponse(commandCode, commandExtension, value);
        }

        #endregion

        #region Attributes
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            switch (attributeNumber)
            {
                case Attribute.PnoIdentNumber:
                    // Two bytes in the machine's byte order, low byte first on little-endian
                    // hosts: ident number 0x1234 goes out as 34 12.
                    return BitConverter.GetBytes(this.IdentNumber);
                case Attribute.BufferMode:
                    return new[] { this.BufferMode };
                case Attribute.ExpectedConfiguration:
                    // A null ConfigurationData makes this attribute answer "not supported", the
                    // same as an unknown number.
                    return this.ConfigurationData;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns null to accept the write, or the error code to send back. Only
        /// ExpectedConfiguration can be written; every other number is refused as unsettable.
        /// </summary>
        private CommandErrorCode? SetAttributeValue(Attribute attributeNumber, byte[] msgData)
        {
            switch (attributeNumber)
            {
                case Attribute.ExpectedConfiguration:
                    // A null or empty configuration is the only one refused; any non-empty one is
                    // accepted without comparing it to ConfigurationData or storing it.
                    if (msgData == null || msgData.Length == 0)
                    {
                        AnybusLogger.Info("Rejecting empty Configuration Data from PROFIBUS master.");
                        return CommandErrorCode.ObjectSpecificError;
                    }
                    // BitConverter.ToString throws on a null array, so an unset ConfigurationData
                    // is logged as an empty value.
                    AnybusLogger.Info("Accepting different Configuration Data from PROFIBUS master. (MASTER => " + BitConverter.ToString(msgData) + " OUR => " + (ConfigurationData == null ? string.Empty : BitConverter.ToString(ConfigurationData)) + ")");
                    return null;

                default:
                    return CommandErrorCode.AttributeNotSetAble;

            }
        }
        #endregion
    }
}
