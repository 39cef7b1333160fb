using System;
using Cynerix.iM2.General.Utils;
using NetFwTypeLib;

namespace DeployAgent.App.SensorLab.Compatibility
{
    /// <summary>
    /// Lets remote clients reach the SQL Server Express instance of the service.
    /// </summary>
    public class CompatibilityAuthorizeSqlExpress2012FirewallTaskItem : CompatibilityTaskItem
    {
        internal const string SQLSERVER_EXE = @"C:\Program Files\Microsoft SQL Server\MSSQL11.SQLEXPRESS\MSSQL\Binn\sqlservr.exe";

        public CompatibilityAuthorizeSqlExpress2012FirewallTaskItem(CompatibilityTask task) : base(task, "Firewall SQL Express 2012", "Opening the firewall for SQL Server Express") { }

        public override void Execute()
        {
            if (!Firewall.AuthorizeApplication("SQL Server Express 2012", SQLSERVER_EXE, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                throw new InvalidOperationException("Failure authorizing SQL Server Express in the firewall");
            }
        }
    }

    /// <summary>
    /// Modbus TCP (port 502) for the Level2 link.
    /// </summary>
    public class CompatibilityAuthorizeModbusTCPFirewallTaskItem : CompatibilityTaskItem
    {
        public CompatibilityAuthorizeModbusTCPFirewallTaskItem(CompatibilityTask task) : base(task, "Firewall ModbusTCP", "Opening the firewall for Modbus TCP") { }

        public override void Execute()
        {
            if (!Firewall.GloballyOpenPort("Modbus TCP", 502, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                throw new InvalidOperationException("Failure opening the Modbus TCP port in the firewall");
            }
        }
    }

    /// <summary>
    /// EtherNet/IP: explicit messages on TCP 44818, I/O data on UDP 2222.
    /// </summary>
    public class CompatibilityAuthorizeEthernetIPFirewallTaskItem : CompatibilityTaskItem
    {
        public CompatibilityAuthorizeEthernetIPFirewallTaskItem(CompatibilityTask task) : base(task, "Firewall EthernetIP", "Opening the firewall for EtherNet/IP") { }

        public override void Execute()
        {
            if (!Firewall.GloballyOpenPort("EtherNet/IP", 44818, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY)
                || !Firewall.GloballyOpenPort("EtherNet/IP I/O", 2222, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY))
            {
                throw new InvalidOperationException("Failure opening the EtherNet/IP ports in the firewall");
            }
        }
    }
}
