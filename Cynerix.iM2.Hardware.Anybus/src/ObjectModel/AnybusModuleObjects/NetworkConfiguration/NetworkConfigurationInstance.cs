using Cynerix.iM2.Hardware.Anybus.Message;
using System;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkConfiguration
{
    /// <summary>
    /// Represents an instance belonging to the "Network ConfigurationObject".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 40 Object Descriptions", Network Configuration object.</para>
    /// </summary>
    internal sealed class NetworkConfigurationInstance : InstanceBase, INetworkConfigurationInstance
    {
        /// <summary>
        /// Denotes the network instance attributes available.
        /// </summary>
        internal enum Attribute : byte
        {
            /// <summary>Name<para>Data type: SHORT_STRING</para><para>Preferred usage: ASCII</para></summary>
            Name = 0x01,
            /// <summary>Data type.<para>Please see <see cref="AnybusDataType"/> for valid values.</para><para>Data type: ENUM</para></summary>
            DataType = 0x02,
            /// <summary>Number of elements, if Data type indicates any of the network parameter types (see above), otherwise 0.<para>Data type: UINT16</para></summary>
            NumberOfElements = 0x03,
            /// <summary>Additional information about the configuration variable (not applicable to all networks).
            /// <para>Data type: OCTET_STRING</para></summary>
            Descriptor = 0x04,
            /// <summary>Variable (as accessed by the network).
            /// Byte order will follow the network endianness.
            /// Format and byte order for network parameters will depend on the currently
            /// configured network.
            /// See the Network Object description document for information about the various
            /// network formats.
            /// <para>Data type: OCTET_STRING</para>
            /// <para>Handling is network specific</para>
            /// </summary>
            Value = 0x05
        }

        /// <summary>Initializes a new instance of the <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.NetworkConfigurationInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent <see cref="NetworkConfigurationObject"/>.</param>
        internal NetworkConfigurationInstance(UInt16 instanceId, INetworkConfigurationObject parent)
            : base(instanceId, parent)
        {
        }

        /// <summary>
        /// Gets the NetworkConfiguration instance attribute - <see cref="Attribute.Value"/>.
        /// </summary>
        /// <returns>The <see cref="ObjectMessageDataParserWrapper{T}"/> where bytes contains the configuration values.</returns>
        public ObjectMessageDataParserWrapper<Byte[]> GetValue()
        {
            // Returns the raw bytes in network byte order. Interpreting them depends on the
            // configured network, so no conversion is done here.
            return new ObjectMessageDataParserWrapper<Byte[]>(
                this.CreateCommand((byte)ObjectCommandCode.GetAttribute, (byte)Attribute.Value),
                (responeMessageData) => { return responeMessageData; });
        }

        /// <summary>
        /// Returns an <see cref="IObjectMessage"/> command setting the NetworkConfiguration instance attribute - <see cref="Attribute.Value"/>.
        /// </summary>
        /// <param name="value">The value - see the attributes description for further explanation.</param>
        /// <returns>The command needed to instruct the Anybus module to set the value.</returns>
        public IObjectMessage SetValue(Byte[] value)
        {
            // The value bytes are sent as given. The caller must already have them in network byte
            // order and of the length the attribute expects.
            return this.CreateCommand((byte)ObjectCommandCode.SetAttribute, (byte)Attribute.Value, value);
        }
    }
}
