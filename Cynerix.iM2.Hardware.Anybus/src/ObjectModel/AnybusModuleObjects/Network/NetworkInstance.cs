using Cynerix.iM2.Hardware.Anybus.Message;
using System;
using System.Linq;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Network
{
    /// <summary>
    /// Represents an instance belonging to the "Network Object".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 40 Object Descriptions", Network object.</para>
    /// </summary>
    internal sealed class NetworkInstance : InstanceBase, INetworkInstance
    {
        /// <summary>
        /// The values are the attribute numbers sent in the command header, so they must match the
        /// module's numbering. 0x08 and above are left out because no attribute is defined there.
        /// </summary>
        internal enum Attribute : byte
        {
            /// <summary>Type number of the network this Anybus CompactCom module is connected to.<para>Data type: UINT16</para></summary>
            NetworkType = 0x01,
            /// <summary>Textual description of the vendor ID, device type and development code.<para>Data type: SHORT_STRING</para></summary>
            NetworkTypeString = 0x02,
            /// <summary>Data representation format on the network. Corresponds to the network specific object containing data format attributes.<para>BIG_ENDIAN (0) / LITTLE_ENDIAN (1) - Data type: ENUM (8 bit)</para></summary>
            DataFormat = 0x03,
            /// <summary>Indicates whether or not this network supports parameter data. Parameter data is used to exchange non time critical information independent from the process data exchange. This data may for instance contain information about protocol specific statistics.<para>NOT_SUPPORTED (0) / SUPPORTED (1) Data type: ENUM (8 bit)</para></summary>
            ParameterDataSupport = 0x04,
            /// <summary>The input process data size on the network (from Anybus CompactCom module to host application).<para>Data type: UINT16</para></summary>
            WriteProcessDataSize = 0x05,
            /// <summary>The output process data size on the network (from host application to Anybus CompactCom module).<para>Data type: UINT16</para></summary>
            ReadProcessDataSize = 0x06,
            /// <summary>Network specific exception information.
            ///<para>-</para>
            ///<para>Type 0:</para>
            ///<para>Exception code as defined by [3], for "specific error" exceptions.</para>
            ///<para>Please note that this is not the same as the standards object "Exception" event!</para>
            ///<para>Abort module startup until code has been read. This should be considered an assert!</para>
            ///<para> -</para>
            ///<para>Type 1-255:</para>
            ///<para>Reserved</para>
            ///<para>Data type: UINT8 ARRAY</para></summary>
            ExceptionInformation = 0x07
            //   0x08-0xFF Reserved for future use
        }

        /// <summary>
        /// These codes are sent in the command-code position instead of a value from Command. They
        /// must not collide with the standard command codes that CreateCommand also accepts.
        /// </summary>
        internal enum CustomCommandCode : byte
        {
            /// <summary>
            /// The write and read area mappings differ only in this code. Both build the same
            /// four-byte data layout.
            /// </summary>
            MapAdiWriteArea = 0x10,
            MapAdiReadArea = 0x11
        }

        /// <summary>Initializes a new instance of the <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.NetworkInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        public NetworkInstance(UInt16 instanceId, INetworkObject parent)
            : base(instanceId, parent)
        {
        }

        /// <summary>Gets the attribute -<see cref="NetworkInstance.Attribute.NetworkType"/> representing the network this module is connected to.
        /// </summary>
        /// <returns><see cref="ObjectMessageDataParserWrapper{UniqueModuleIdentifier}"/></returns>
        public ObjectMessageDataParserWrapper<UniqueModuleIdentifier> GetNetworkType()
        {
            // BitConverter reads in the host byte order, which is little-endian on .NET Framework
            // on x86. The reply bytes 0x85 0x00 therefore become 0x0085. A reply shorter than two
            // bytes throws ArgumentException inside the parser.
            return new ObjectMessageDataParserWrapper<UniqueModuleIdentifier>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)NetworkInstance.Attribute.NetworkType),
                (responeMessageData) => { return (UniqueModuleIdentifier)BitConverter.ToUInt16(responeMessageData, 0); });
        }

        /// <summary>Gets the attribute - <see cref="NetworkInstance.Attribute.WriteProcessDataSize"/> denoting the size of the process data.
        /// </summary>
        /// <returns><see cref="ObjectMessageDataParserWrapper{UInt16}"/></returns>
        public ObjectMessageDataParserWrapper<UInt16> GetWriteProcessDataSize()
        {
            // Same two-byte parse as GetNetworkType, giving the size in bytes. A zero reply yields
            // 0, not an error.
            return new ObjectMessageDataParserWrapper<UInt16>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)NetworkInstance.Attribute.WriteProcessDataSize),
                (responeMessageData) => { return BitConverter.ToUInt16(responeMessageData, 0); });
        }

        /// <summary>Gets the attribute - <see cref="NetworkInstance.Attribute.ReadProcessDataSize"/> denoting the size of the process data communicated from the connected network.
        ///</summary>
        /// <returns><see cref="ObjectMessageDataParserWrapper{UInt16}"/></returns>
        public ObjectMessageDataParserWrapper<UInt16> GetReadProcessDataSize()
        {
            // Mirrors GetWriteProcessDataSize for the opposite direction. The two must not be
            // swapped, because attribute 0x06 is the read side.
            return new ObjectMessageDataParserWrapper<UInt16>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)NetworkInstance.Attribute.ReadProcessDataSize),
                (responeMessageData) => { return BitConverter.ToUInt16(responeMessageData, 0); });
        }

        /// <summary>
        /// The attribute is declared as a byte array, but only the first byte is kept and any
        /// further bytes are dropped. An empty reply makes First() throw InvalidOperationException.
        /// </summary>
        public ObjectMessageDataParserWrapper<byte> GetExceptionInformation()
        {
            // Unlike the typed getters, the result is not cast to an enum, so callers get the raw
            // code.
            return new ObjectMessageDataParserWrapper<byte>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)NetworkInstance.Attribute.ExceptionInformation),
                (responeMessageData) => { return responeMessageData.First(); });
        }

        /// <summary>
        /// Returns the bare command without a response parser, so the caller handles the reply. The
        /// ADI number goes in the instance/attribute position of the header.
        /// </summary>
        public ObjectMessage MapAdiWriteArea(UInt16 adi, byte numberOfElements, UInt16 orderNumber)
        {
            // GetBytes uses host order, so on little-endian hosts 0x0102 gives { 0x02, 0x01 }, low
            // byte first.
            byte[] orderNumberBytes = BitConverter.GetBytes(orderNumber);
            // The payload is always four bytes: the constant 0x04, the element count, then the
            // order number low byte and high byte. For example, numberOfElements 3 and orderNumber
            // 5 give { 0x04, 0x03, 0x05, 0x00 }.
            byte[] data = new byte[] { 0x04, numberOfElements, orderNumberBytes[0], orderNumberBytes[1] };
            return this.CreateCommand((byte)NetworkInstance.CustomCommandCode.MapAdiWriteArea, adi, data);
        }

        /// <summary>
        /// Identical to MapAdiWriteArea except for the command code. Keep the two payload layouts
        /// in step.
        /// </summary>
        public ObjectMessage MapAdiReadArea(UInt16 adi, byte numberOfElements, UInt16 orderNumber)
        {
            byte[] orderNumberBytes = BitConverter.GetBytes(orderNumber);
            // Same four-byte layout as the write-area mapping: 0x04, element count, order number
            // low byte, order number high byte.
            byte[] data = new byte[] { 0x04, numberOfElements, orderNumberBytes[0], orderNumberBytes[1] };
            return this.CreateCommand((byte)NetworkInstance.CustomCommandCode.MapAdiReadArea, adi, data);
        }
    }
}
