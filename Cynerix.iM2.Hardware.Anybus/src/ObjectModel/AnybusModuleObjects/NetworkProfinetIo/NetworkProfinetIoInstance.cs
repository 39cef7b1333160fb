using Cynerix.iM2.Hardware.Anybus.Message;
using System;
using System.Collections.Generic;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.NetworkProfinetIo
{
    /// <summary>
    /// Represents an instance belonging to the "Network Object (PROFINET IO)".
    /// <para>For a description of the object (its attributes, commands and data formats), please see
    /// the object description document "Anybus CompactCom 40 Object Descriptions", Network (PROFINET IO) object.</para>
    /// </summary>
    /// <remarks>For updates refer to <a href="http://www.anybus.com">http://www.anybus.com</a>.</remarks>
    internal sealed class NetworkProfinetIoInstance : InstanceBase, INetworkProfinetIoInstance
    {
        #region network specific attributes

        /// <summary>
        /// Attributes are only listed here. This class builds no commands for them, so the numbers
        /// serve as reference for callers that address them directly.
        /// </summary>
        internal enum Attribute : byte
        {
            /// <summary>
            /// Entered Online Transitions by module<para>Data type: UINT16</para>
            /// </summary>
            OnLineTransitions = 0x01,
            /// <summary>
            /// Entered OffLine Transitions by module<para>Data type: UINT16</para>
            /// </summary>
            OffLineTransitions = 0x02,
            /// <summary>
            /// Last OffLine transition reason code<para>Data type: UINT8</para>
            /// </summary>
            LastOffLineReasonCode = 0x03,
            /// <summary>
            /// Last Abort transition reason code<para>Data type: UINT8</para>
            /// </summary>
            LastAbortReasonCode = 0x04,
            /// <summary>
            /// Added APIs to Server<para>Data type: UINT16</para>
            /// </summary>
            AddedApis = 0x05,
            /// <summary>
            /// List of the 100 APIs that are currently present on PROFINET IO<para>Data type: UDINT [100]</para>
            /// </summary>
            ApiList = 0x06,
            /// <summary>
            /// Number of established ARs<para>Data type: UINT16</para>
            /// </summary>
            EstablishedArs = 0x07,
            /// <summary>
            /// List of 10 established ARs<para>Data type: STRUCT (ARUUID/ARPROPERTIES)</para>
            /// </summary>
            ArList = 0x08,
            /// <summary>
            /// PROFINET IO stack init error code.
            /// This attribute is present if the EN50082 module has not been started correctly by
            /// the application.
            /// <para>See errorcode REASON CODE in “PN-AIDIB error codes” spec.
            /// 4253525656 (0xFD, 0xFE, 0x03, 0x80, 0x01, 0x02, 0x00) – “Application has not
            /// identified itself” – This error will arrive if the application does not make an
            /// “Anybus.PNAIDI.ApplInit” call.
            /// 4253625656 (0xFD, 0xFE, 0x03, 0x90, 0x01, 0x02, 0x00) – “File header error” – This
            /// error will arrive if mandatory fields does not contain a valid format.
            /// 4253555656 (0xFD, 0xFE, 0x03, 0x8C, 0x01, 0x02, 0x00) - " SetParametersAll failed in
            /// FM1 - This error will indicate that a fatal event occurred when the stack tried to
            /// set a PROFINET device parameter.</para>
            /// <para>Data type: UINT8[]</para>
            /// </summary>
            ProfinetIoStackInitErrorCode = 0x09,
            /// <summary>
            /// MAC Address of Port1<para>UINT8 [6]</para>
            /// </summary>
            MacAddressPort1 = 0x0A,
            /// <summary>
            /// MAC Address of Port2 - This is only available on Anybus CompactCom devices with
            /// dual Ethernet ports<para>UINT8 [6]</para>
            /// </summary>
            MacAddressPort2 = 0x0B
        }
        #endregion

        /// <summary>Initializes a new instance of the PROFINET IO <see cref="Cynerix.iM2.Hardware.AnybusModuleObjects.NetworkProfinetIoInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent <see cref="NetworkProfinetIoObject"/>.</param>
        public NetworkProfinetIoInstance(UInt16 instanceId, INetworkProfinetIoObject parent)
            : base(instanceId, parent)
        {
        }
    }
}
