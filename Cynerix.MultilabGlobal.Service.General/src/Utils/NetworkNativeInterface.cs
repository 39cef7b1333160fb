/*
 * Turns one WMI network adapter configuration object into typed C# properties. The object is
 * handed in once through the constructor and kept in a private field. Every property then goes
 * through the NativeObject getter, indexes the object by a property name string, and unboxes or
 * casts the result, so nothing is computed or stored beyond that single reference. Only the two
 * DHCP lease times and GatewayCostMetric do more than a cast: the lease times pass text through
 * ManagementDateTimeConverter, and GatewayCostMetric picks one element out of an array.
 * NetworkAdapter keeps an instance of this class beside a live NetworkInterface and a registry
 * view.
 */
using System;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// Typed view over one Win32_NetworkAdapterConfiguration object. Each getter casts the raw WMI
    /// value, so a property WMI leaves null throws on value-type casts and returns null for strings
    /// and arrays.
    /// </summary>
    public class NetworkNativeInterface
    {
        #region Attributes

        /// <summary>
        /// Set once by the constructor and never reassigned or disposed in this class, so the
        /// lifetime of the ManagementObject stays with whoever created it.
        /// </summary>
        private ManagementObject nativeObject;

        #endregion

        #region Properties

        public bool ArpAlwaysSourceRoute
        {
            // Values are read live from the wrapped object each time, not cached.
            get { return (bool)NativeObject["ArpAlwaysSourceRoute"]; }
        }

        public bool ArpUseEtherSNAP
        {
            get { return (bool)NativeObject["ArpUseEtherSNAP"]; }
        }

        public string Caption
        {
            get { return (string)NativeObject["Caption"]; }
        }

        public string DatabasePath
        {
            get { return (string)NativeObject["DatabasePath"]; }
        }

        public bool DeadGWDetectEnabled
        {
            get { return (bool)NativeObject["DeadGWDetectEnabled"]; }
        }

        public string[] DefaultIPGateway
        {
            // Array properties return null rather than an empty array when WMI has no value.
            get { return (string[])NativeObject["DefaultIPGateway"]; }
        }

        /// <summary>
        /// The cast is an unboxing, which in C# needs the boxed type to match exactly. A value
        /// boxed as ushort works, while one WMI boxed as a different integer type would throw
        /// InvalidCastException even if it fits in 16 bits. The same holds for every uint, byte and
        /// bool getter in this class.
        /// </summary>
        public ushort DefaultTOS
        {
            get { return (ushort)NativeObject["DefaultTOS"]; }
        }

        public ushort DefaultTTL
        {
            get { return (ushort)NativeObject["DefaultTTL"]; }
        }

        /// <summary>
        /// Used as the join key with the live interfaces, compared ignoring case and surrounding
        /// spaces.
        /// </summary>
        public string Description
        {
            get { return (string)NativeObject["Description"]; }
        }

        public bool DHCPEnabled
        {
            get { return (bool)NativeObject["DHCPEnabled"]; }
        }

        public DateTime DHCPLeaseExpires
        {
            // WMI delivers datetimes in its own text format, so the value is converted from that text.
            get { return ManagementDateTimeConverter.ToDateTime((string)NativeObject["DHCPLeaseExpires"]); }
        }

        /// <summary>
        /// Uses the same text conversion as DHCPLeaseExpires. The two properties are read
        /// separately, so each call reads the object again and the pair need not come from one
        /// moment.
        /// </summary>
        public DateTime DHCPLeaseObtained
        {
            get { return ManagementDateTimeConverter.ToDateTime((string)NativeObject["DHCPLeaseObtained"]); }
        }

        public string DHCPServer
        {
            get { return (string)NativeObject["DHCPServer"]; }
        }

        public string DNSDomain
        {
            get { return (string)NativeObject["DNSDomain"]; }
        }

        public string[] DNSDomainSuffixSearchOrder
        {
            get { return (string[])NativeObject["DNSDomainSuffixSearchOrder"]; }
        }

        public bool DNSEnabledForWINSResolution
        {
            get { return (bool)NativeObject["DNSEnabledForWINSResolution"]; }
        }

        public string DNSHostName
        {
            get { return (string)NativeObject["DNSHostName"]; }
        }

        public string[] DNSServerSearchOrder
        {
            get { return (string[])NativeObject["DNSServerSearchOrder"]; }
        }

        public bool DomainDNSRegistrationEnabled
        {
            get { return (bool)NativeObject["DomainDNSRegistrationEnabled"]; }
        }

        public uint ForwardBufferMemory
        {
            get { return (uint)NativeObject["ForwardBufferMemory"]; }
        }

        public bool FullDNSRegistrationEnabled
        {
            get { return (bool)NativeObject["FullDNSRegistrationEnabled"]; }
        }

        public ushort GatewayCostMetric
        {
            // Returns only the first entry of the metric array and drops the rest: for a stored
            // array {10, 20} the result is 10. An empty array throws IndexOutOfRangeException, and
            // a null one throws NullReferenceException because the index is applied to the null
            // cast result.
            get { return ((ushort[])NativeObject["GatewayCostMetric"])[0]; }
        }

        /// <summary>
        /// This is the only 8-bit getter, and its unboxing needs the value boxed as byte, not as a
        /// signed or wider integer.
        /// </summary>
        public byte IGMPLevel
        {
            get { return (byte)NativeObject["IGMPLevel"]; }
        }

        /// <summary>
        /// Index and InterfaceIndex are distinct WMI properties and are not interchangeable.
        /// </summary>
        public uint Index
        {
            get { return (uint)NativeObject["Index"]; }
        }

        public uint InterfaceIndex
        {
            get { return (uint)NativeObject["InterfaceIndex"]; }
        }

        /// <summary>
        /// May hold both IPv4 and IPv6 entries; null when IP is not enabled.
        /// </summary>
        public string[] IPAddress
        {
            get { return (string[])NativeObject["IPAddress"]; }
        }

        public uint IPConnectionMetric
        {
            get { return (uint)NativeObject["IPConnectionMetric"]; }
        }

        public bool IPEnabled
        {
            get { return (bool)NativeObject["IPEnabled"]; }
        }

        public bool IPFilterSecurityEnabled
        {
            get { return (bool)NativeObject["IPFilterSecurityEnabled"]; }
        }

        public bool IPPortSecurityEnabled
        {
            get { return (bool)NativeObject["IPPortSecurityEnabled"]; }
        }

        public string[] IPSecPermitIPProtocols
        {
            get { return (string[])NativeObject["IPSecPermitIPProtocols"]; }
        }

        public string[] IPSecPermitTCPPorts
        {
            get { return (string[])NativeObject["IPSecPermitTCPPorts"]; }
        }

        public string[] IPSecPermitUDPPorts
        {
            get { return (string[])NativeObject["IPSecPermitUDPPorts"]; }
        }

        public string[] IPSubnet
        {
            get { return (string[])NativeObject["IPSubnet"]; }
        }

        public bool IPUseZeroBroadcast
        {
            get { return (bool)NativeObject["IPUseZeroBroadcast"]; }
        }

        public string IPXAddress
        {
            get { return (string)NativeObject["IPXAddress"]; }
        }

        public bool IPXEnabled
        {
            get { return (bool)NativeObject["IPXEnabled"]; }
        }

        /// <summary>
        /// A missing value gives null here, so callers must check the array before indexing it.
        /// </summary>
        public uint[] IPXFrameType
        {
            get { return (uint[])NativeObject["IPXFrameType"]; }
        }

        public uint IPXMediaType
        {
            get { return (uint)NativeObject["IPXMediaType"]; }
        }

        public string[] IPXNetworkNumber
        {
            get { return (string[])NativeObject["IPXNetworkNumber"]; }
        }

        public string IPXVirtualNetNumber
        {
            get { return (string)NativeObject["IPXVirtualNetNumber"]; }
        }

        public uint KeepAliveInterval
        {
            get { return (uint)NativeObject["KeepAliveInterval"]; }
        }

        public uint KeepAliveTime
        {
            get { return (uint)NativeObject["KeepAliveTime"]; }
        }

        /// <summary>
        /// Returned as the raw WMI string and not parsed into a PhysicalAddress, so its format is
        /// whatever WMI reports.
        /// </summary>
        public string MACAddress
        {
            get { return (string)NativeObject["MACAddress"]; }
        }

        public uint MTU
        {
            get { return (uint)NativeObject["MTU"]; }
        }

        public uint NumForwardPackets
        {
            get { return (uint)NativeObject["NumForwardPackets"]; }
        }

        public bool PMTUBHDetectEnabled
        {
            get { return (bool)NativeObject["PMTUBHDetectEnabled"]; }
        }

        public bool PMTUDiscoveryEnabled
        {
            get { return (bool)NativeObject["PMTUDiscoveryEnabled"]; }
        }

        public string ServiceName
        {
            get { return (string)NativeObject["ServiceName"]; }
        }

        public string SettingID
        {
            get { return (string)NativeObject["SettingID"]; }
        }

        public uint TcpipNetbiosOptions
        {
            get { return (uint)NativeObject["TcpipNetbiosOptions"]; }
        }

        public uint TcpMaxConnectRetransmissions
        {
            get { return (uint)NativeObject["TcpMaxConnectRetransmissions"]; }
        }

        public uint TcpMaxDataRetransmissions
        {
            get { return (uint)NativeObject["TcpMaxDataRetransmissions"]; }
        }

        public uint TcpNumConnections
        {
            get { return (uint)NativeObject["TcpNumConnections"]; }
        }

        public bool TcpUseRFC1122UrgentPointer
        {
            get { return (bool)NativeObject["TcpUseRFC1122UrgentPointer"]; }
        }

        public ushort TcpWindowSize
        {
            // Read as ushort, so the type itself caps the window size at 65535.
            get { return (ushort)NativeObject["TcpWindowSize"]; }
        }

        public bool WINSEnableLMHostsLookup
        {
            get { return (bool)NativeObject["WINSEnableLMHostsLookup"]; }
        }

        public string WINSHostLookupFile
        {
            get { return (string)NativeObject["WINSHostLookupFile"]; }
        }

        /// <summary>
        /// WINS server addresses stay as text and are neither validated nor converted to IPAddress
        /// objects.
        /// </summary>
        public string WINSPrimaryServer
        {
            get { return (string)NativeObject["WINSPrimaryServer"]; }
        }

        /// <summary>
        /// A plain string that is null when WMI leaves it unset, with no empty-string substitution.
        /// </summary>
        public string WINSScopeID
        {
            get { return (string)NativeObject["WINSScopeID"]; }
        }

        public string WINSSecondaryServer
        {
            get { return (string)NativeObject["WINSSecondaryServer"]; }
        }

        /// <summary>
        /// Exposes the raw object for properties not wrapped here.
        /// </summary>
        public ManagementObject NativeObject
        {
            // Every typed property above reads through this getter rather than the field, so it is
            // the single point that all values pass through.
            get
            {
                return nativeObject;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Wraps the object without checks; a null object makes every property throw.
        /// </summary>
        public NetworkNativeInterface(ManagementObject nativeObject)
        {
            // The reference is stored as passed, so the caller and this wrapper share one
            // ManagementObject, and later reads see whatever that object holds at the time.
            this.nativeObject = nativeObject;
        }

        #endregion
    }
}
