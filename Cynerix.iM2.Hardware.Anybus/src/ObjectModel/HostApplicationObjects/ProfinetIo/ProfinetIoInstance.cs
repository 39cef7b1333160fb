namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.HostApplicationObjects.ProfinetIo
{
    using System.Diagnostics.CodeAnalysis;

    using Cynerix.iM2.Hardware.Anybus.Message;

    /// <summary>
    /// This class implements a <see cref="ProfinetIoObject"/> instance.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "External code knows what it expects here.")]
    internal sealed class ProfinetIoInstance : InstanceBase, IProfinetIoInstance
    {
        #region Attribute Enum

        /// <summary>
        /// Attribute numbers as sent by the master in the command extension. Numbers 5 and 6 have
        /// no member, so a request for them falls to the default branch like any unknown number.
        /// </summary>
        internal enum Attribute : byte
        {
            DeviceId = 1,
            VendorId = 2,
            StationType = 3,
            MaxAr = 4,
            RecordDataMode = 7,
            ImOrderId = 8,
            ImSerialNumber = 9,
            ImHardwareRevision = 10,
            ImSoftwareRevision = 11,
            ImRevisionCounter = 12,
            ImProfileId = 13,
            ImProfileSpecificType = 14,
            ImVersion = 15,
            ImSupported = 16,
            MacAddressPort1 = 17,
            MacAddressPort2 = 18,
            SystemDescription = 19,
            InterfaceDescription = 20,
            ModuleIdAssignmentMode = 21,
            SystemContact = 22,
            ProfiEnergyFunctionality = 23,
            CustomStationName = 24,
            ImModuleOrderId = 25,
            ImAnnotation = 26,
            Im5Enabled = 27
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfinetIoInstance"/> class.
        /// </summary>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="parent">
        /// The parent of this instance.
        /// </param>
        public ProfinetIoInstance(ushort instanceId, ProfinetIoObject parent) 
            : base(instanceId, parent)
        {
        }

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
        /// message data must be null if not needed
        /// </param>
        public override IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            // Only Get Attribute is answered; any other command code, Set Attribute included,
            // yields null here and so a "not supported" reply. The extension is cast to a byte
            // enum, so only its low byte selects the attribute.
            var value = commandCode == (byte)ObjectCommandCode.GetAttribute ? this.GetAttributeValue((Attribute)commandExtension) : null;
            return value == null ? this.CreateNotSupportedResponse(commandCode, commandExtension) : CreateResponse(commandCode, commandExtension, value);
        }

        #endregion

        #region Attributes
        /// <summary>
        /// Every attribute number, listed or not, currently returns null, so every request to this
        /// instance gets a "not supported" reply.
        /// </summary>
        private byte[] GetAttributeValue(Attribute attributeNumber)
        {
            switch (attributeNumber)
            {
                default:
                    return null;
            }

        }
        #endregion
    }
}
