using Cynerix.iM2.Hardware.Anybus.Identification;
using Cynerix.iM2.Hardware.Anybus.Message;
using System;
using System.Linq;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus
{
    /// <summary>
    /// Represents an instance belonging to the "Anybus Object".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 30 Object Descriptions", "Anybus Object".</para>
    /// </summary>
    internal sealed class AnybusInstance : InstanceBase, IAnybusInstance
    {
        /// <summary>
        /// Represents the device instance attributes.
        /// </summary>
        internal enum Attribute : byte
        {
            /// <summary>Module type as denoted by type numbers on older Anybus modules.<para>Data type: UINT16</para></summary>
            ModuleType = 0x01,
            /// <summary>Firmware version. <para>Data type: ARRAY[0…1] OF UINT8</para></summary>
            FirmwareVersion = 0x02,
            /// <summary>Serial number in ASCII format.<para>Please note that this serial number must not be confused with the (old) Anybus protocol serial number!</para><para>Data type: UINT32</para></summary>
            SerialNumber = 0x03,
            /// <summary>Application watchdog timeout in milliseconds.<para>Data type: UINT16</para></summary>
            ApplicationWatchdogTimeout = 0x04,
            /// <summary>Setup completed flag.<para>TRUE (0x01) / FALSE (0x00)</para><para>Data type: BOOL</para></summary>
            SetupComplete = 0x05,
            /// <summary>Exception status code (power-up diagnostics and exception at run-time).<para>Bit 7 (if set) indicates a fatal error.</para><para>Data type: UINT8</para></summary>
            ExceptionCode = 0x06,
            /// <summary>Indicates if a fatal event occurred.<para>FALSE (0x00) / TRUE (0x01)</para><para>Data type: BOOL</para></summary>
            FatalEvent = 0x07,
            /// <summary>Counts errors since last power cycle.<para>Data type: UINT32</para></summary>
            ErrorCounter = 0x08,
            /// <summary>The language used for module status messages towards the supported field bus.
            /// <para>Data type: UINT8</para></summary>
            /// <para>ENGLISH = 0x00</para>
            /// <para>GERMAN = 0x01</para>
            /// <para>SPANISH = 0x02</para>
            /// <para>ITALIAN = 0x03</para>
            Language = 0x09,
            /// <summary>This ID is used to certify a unique identification of an I/O module. The ID will typically be assigned by the platform manufacturer.
            /// <para>Uniqueness is guaranteed by assigning one out of a range of 65535 IDs to each Platform Manufacturer. The Module ID shall be unique for a pair of ProviderID and ModuleType.</para>
            /// <para>Data type: UINT16</para>
            /// <para>Optional attribute</para></summary>
            ProviderId = 0x0A,
            /// <summary>Additional information about the module configuration. The use of this is module specific (i.e. not defined).
            /// <para>Used to activate different firmware behavior for the same ProviderID and module type (e.g. Ignore module detection).</para>
            /// <para>Data type: OCTET_STRING</para>
            /// <para>Optional attribute</para></summary>
            ProviderSpecificInfo = 0x0B,
            /// <summary>Setting of LEDs for initialization method.
            /// <para>LEDs are set in the following order from start of one data byte: RUN, NET, MOD Data type: UINT8</para>
            /// <para>Data type: STRUCT OF UINT8</para></summary>
            LedColors = 0x0C,
            /// <summary>Status of LEDs for initialization method
            /// LEDs are set in the following order from start of one data byte: RUN, NET, MOD
            /// LED functionality description can be found in the object description for the Anybus object
            /// <para>Data type: STRUCT OF UINT8</para></summary>
            LedStatus = 0x0D,
            /// <summary> In Anybus CompactCom 30 modules the active use of the LEDs are overridden by the Anybus firmware the auxiliary bit can be assigned a redefined functionality.
            /// Only LED functionality 0x09 Use of auxiliary bit is allowed to be used to interface the auxiliary bit via acyclic commands.
            /// Bit   1 = Assigned auxiliary bit to warning, exception and fatal event functionality (for LED override 0x09 also the associated LED toggles)
            ///       0 = De-assigned auxiliary bit
            ///</summary>
            AuxiliaryBit = 0x0F,
            /// <summary>
            /// Configures abstract functionality onto defined GPIO signal lines.
            /// <para>Data type: STRUCT (UINT8+UINT16+UINT32)</para>
            /// </summary>
            GpioConfiguration = 0x10
            //  0x0E RESERVED
            //  0x13-0x19 Reserved - Must not be used
            //  0x1E RESERVED
            // 0x17-0xFF Reserved for future use 
        }

        /// <summary>Initializes a new instance of the <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.AnybusInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent <see cref="AnybusObject"/>.</param>
        public AnybusInstance(UInt16 instanceId, IAnybusObject parent)
            : base(instanceId, parent)
        {
        }

        /// <summary>Gets the device instance attribute - <see cref="Attribute.ModuleType"/> representing the module type.
        /// Calling this method results in a <see cref="ObjectMessage"/> containing a read command for the device attribute - <see cref="Attribute.ModuleType"/>.
        /// <para><b>Note:</b> <seealso cref="ObjectMessage"/> isn't automatically sent to the receiver, but needs to be sent manually.</para>
        /// </summary>
        /// <returns>If successful <see cref="ObjectMessageDataParserWrapper{ModuleType}"/> containing a module type.
        /// Otherwise<see cref="ObjectMessageDataParserWrapper{ModuleType}"/> containing an exception or an error message.</returns>
        public ObjectMessageDataParserWrapper<ModuleType> GetModuleType()
        {
            // Two-byte little-endian parse cast to ModuleType. A value with no matching enum
            // member still casts without error. A reply shorter than two bytes throws.
            return new ObjectMessageDataParserWrapper<ModuleType>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.ModuleType),
                (responeMessageData) => { return (ModuleType)BitConverter.ToUInt16(responeMessageData, 0); });
        }

        /// <summary>Gets the device instance attribute - <see cref="Attribute.SerialNumber"/> representing the unique internal serial number of the module.
        /// Calling this method results in a <see cref="ObjectMessage"/> containing a read command for the device attribute - <see cref="Attribute.SerialNumber"/>.
        /// <para><b>Note:</b> <seealso cref="ObjectMessage"/> isn't automatically sent to the receiver, but needs to be sent manually.</para>
        /// </summary>
        /// <returns>If successful <see cref="ObjectMessageDataParserWrapper{String}"/> containing the serial number.
        /// Otherwise<see cref="ObjectMessageDataParserWrapper{String}"/> containing an exception or an error message.</returns>
        public ObjectMessageDataParserWrapper<String> GetSerialNumber()
        {
            // Reverses the bytes so the most significant byte comes first, then removes
            // BitConverter's dashes. The reply { 0x78, 0x56, 0x34, 0x12 } becomes "12345678". An
            // empty reply gives an empty string.
            return new ObjectMessageDataParserWrapper<String>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.SerialNumber),
                (responeMessageData) => { return BitConverter.ToString(responeMessageData.Reverse().ToArray()).Replace("-", String.Empty); });                
        }

        /// <summary>
        /// Only the first reply byte is used. Bit 7 marks a fatal error and is kept in the cast
        /// value. An empty reply makes First() throw.
        /// </summary>
        public ObjectMessageDataParserWrapper<ExceptionCode> GetExceptionCode()
        {
            return new ObjectMessageDataParserWrapper<ExceptionCode>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.ExceptionCode),
                (responeMessageData) => { return (ExceptionCode)responeMessageData.First(); });
        }

        /// <summary>
        /// The timeout is in milliseconds and is parsed as two little-endian bytes.
        /// </summary>
        public ObjectMessageDataParserWrapper<UInt16> GetApplicationWatchDogTimeout()
        {
            return new ObjectMessageDataParserWrapper<UInt16>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.ApplicationWatchdogTimeout),
                (responeMessageData) => { return BitConverter.ToUInt16(responeMessageData, 0); });
        }

        /// <summary>Gets the device instance attribute - <see cref="Attribute.FirmwareVersion"/> representing the module firmware version.
        /// Calling this method results in a <see cref="ObjectMessage"/> containing a read command for the device attribute - <see cref="Attribute.FirmwareVersion"/>.
        /// <para><b>Note:</b> <seealso cref="ObjectMessage"/> isn't automatically sent to the receiver, but needs to be sent manually.</para>
        /// </summary>
        /// <returns>If successful <see cref="ObjectMessageDataParserWrapper{String}"/> containing a string e.g. '12.34'.
        /// Otherwise <see cref="ObjectMessageDataParserWrapper{String}"/> containing an exception or an error message.</returns>
        public ObjectMessageDataParserWrapper<String> GetFirmwareVersion()
        {
            // Each byte is formatted as a decimal number with no padding, so { 1, 5 } gives "1.5"
            // and { 12, 34 } gives "12.34". Fewer than two bytes throws IndexOutOfRangeException.
            return new ObjectMessageDataParserWrapper<String>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.FirmwareVersion),
                (responeMessageData) => { return String.Format("{0}.{1}", responeMessageData[0], responeMessageData[1]); });
        }

        /// <summary>
        /// Sends the timeout in milliseconds as two host-order bytes, matching the parse in
        /// GetApplicationWatchDogTimeout.
        /// </summary>
        public ObjectMessage SetApplicationWatchDogTimeout(UInt16 timeout)
        {
            return this.CreateCommand((byte)ObjectCommandCode.SetAttribute, (byte)Attribute.ApplicationWatchdogTimeout, BitConverter.GetBytes(timeout));
        }

        public ObjectMessage SetSetupComplete()
        {
            // BitConverter.GetBytes(true) yields the single byte 0x01, which is the TRUE value of
            // the BOOL attribute. No overload sends FALSE.
            return this.CreateCommand((byte)ObjectCommandCode.SetAttribute, (byte)Attribute.SetupComplete, BitConverter.GetBytes(true));
        }
    }
}
