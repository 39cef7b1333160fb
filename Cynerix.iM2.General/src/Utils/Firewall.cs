using System;

using NetFwTypeLib;

namespace Cynerix.iM2.General.Utils
{
	/// <summary>
	/// Windows Firewall exceptions through the firewall COM objects: HNetCfg.FwMgr for authorized
	/// applications and globally open ports, HNetCfg.FwPolicy2 for named rules. A COM failure
	/// throws; callers log it.
	/// </summary>
	public static class Firewall
	{
		public static bool AuthorizeApplication(string title, string applicationPath, NET_FW_SCOPE_ scope, NET_FW_IP_VERSION_ ipVersion)
		{
			var application = new NetFwAuthorizedApplication();
			application.Name = title;
			application.ProcessImageFileName = applicationPath;
			application.Scope = scope;
			application.IpVersion = ipVersion;
			application.Enabled = true;
			var manager = new NetFwMgr();
			manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(application);
			return true;
		}

		public static bool GloballyOpenPort(string title, int portNumber, NET_FW_SCOPE_ scope, NET_FW_IP_PROTOCOL_ protocol, NET_FW_IP_VERSION_ ipVersion)
		{
			var port = new NetFwOpenPort();
			port.Name = title;
			port.Port = portNumber;
			port.Protocol = protocol;
			port.Scope = scope;
			port.IpVersion = ipVersion;
			port.Enabled = true;
			var manager = new NetFwMgr();
			manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(port);
			return true;
		}

		/// <summary>
		/// Replaces any rule of the same name, so repeated calls leave one rule. ports is a port
		/// list such as "80" or "80,443"; protocol is "TCP", "UDP" or "ANY".
		/// </summary>
		public static bool CreateUniqueFirewallRule(string name, string ports, bool inbound, string protocol, bool allow)
		{
			var rule = new NetFwRule();
			rule.Name = name;
			// The protocol is set before the ports, which the firewall accepts only for TCP or UDP.
			rule.Protocol = (int)(NET_FW_IP_PROTOCOL_)Enum.Parse(typeof(NET_FW_IP_PROTOCOL_), "NET_FW_IP_PROTOCOL_" + protocol, true);
			rule.LocalPorts = ports;
			rule.Direction = inbound ? NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN : NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
			rule.Action = allow ? NET_FW_ACTION_.NET_FW_ACTION_ALLOW : NET_FW_ACTION_.NET_FW_ACTION_BLOCK;
			rule.Enabled = true;
			var policy = new NetFwPolicy2();
			policy.Rules.Remove(name);
			policy.Rules.Add(rule);
			return true;
		}
	}
}
