// Stand-in for the Windows Firewall COM objects HNetCfg.FwMgr, HNetCfg.FwAuthorizedApplication, HNetCfg.FWOpenPort,
// HNetCfg.FwPolicy2 and HNetCfg.FWRule. There is no COM on Mono: the code news these classes up (with the real interop
// they are CoClass interfaces, so `new NetFwMgr()` is the same source). The firewall's rule table is a text file, one
// rule a line: application, port and rule entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetFwTypeLib
{
    public class NetFwAuthorizedApplication
    {
        public string Name { get; set; }
        public string ProcessImageFileName { get; set; }
        public NET_FW_IP_VERSION_ IpVersion { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public bool Enabled { get; set; }
    }

    public class NetFwOpenPort
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        public NET_FW_IP_VERSION_ IpVersion { get; set; }
        public NET_FW_SCOPE_ Scope { get; set; }
        public bool Enabled { get; set; }
    }

    public class NetFwRule
    {
        public string Name { get; set; }
        public int Protocol { get; set; }
        public string LocalPorts { get; set; }
        public NET_FW_RULE_DIRECTION_ Direction { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>HNetCfg.FwMgr: LocalPolicy.CurrentProfile holds the authorized applications and open ports.</summary>
    public class NetFwMgr
    {
        public INetFwPolicy LocalPolicy { get { return new Profile(); } }

        private sealed class Profile : INetFwPolicy, INetFwProfile, INetFwAuthorizedApplications, INetFwOpenPorts
        {
            public INetFwProfile CurrentProfile { get { return this; } }
            public INetFwAuthorizedApplications AuthorizedApplications { get { return this; } }
            public INetFwOpenPorts GloballyOpenPorts { get { return this; } }

            // As in Windows, an application is keyed by its image path and a port by number and protocol:
            // adding one again replaces it.
            public void Add(NetFwAuthorizedApplication app)
            {
                RuleTable.Put("application", app.ProcessImageFileName, app.Name, app.Scope, app.IpVersion, app.Enabled);
            }

            public void Add(NetFwOpenPort port)
            {
                RuleTable.Put("port", port.Port + "/" + port.Protocol, port.Name, port.Scope, port.IpVersion, port.Enabled);
            }
        }
    }

    /// <summary>HNetCfg.FwPolicy2: the rule collection.</summary>
    public class NetFwPolicy2 : INetFwRules
    {
        public INetFwRules Rules { get { return this; } }

        public void Add(NetFwRule rule)
        {
            RuleTable.Add("rule", rule.Name, rule.Protocol, rule.LocalPorts, rule.Direction, rule.Action, rule.Enabled);
        }

        public void Remove(string name)
        {
            RuleTable.Remove("rule", name);
        }
    }

    public interface INetFwPolicy { INetFwProfile CurrentProfile { get; } }

    public interface INetFwProfile
    {
        INetFwAuthorizedApplications AuthorizedApplications { get; }
        INetFwOpenPorts GloballyOpenPorts { get; }
    }

    public interface INetFwAuthorizedApplications { void Add(NetFwAuthorizedApplication app); }

    public interface INetFwOpenPorts { void Add(NetFwOpenPort port); }

    public interface INetFwRules
    {
        void Add(NetFwRule rule);
        void Remove(string name);
    }

    /// <summary>
    /// The rule table file: tab-separated lines "kind key fields...".
    /// </summary>
    internal static class RuleTable
    {
        private static readonly object Lock = new object();

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("NETFW_STUB_FILE") ?? Path.Combine(Path.GetTempPath(), "NetFwTypeLib.rules"); }
        }

        internal static void Put(string kind, string key, params object[] fields)
        {
            Update(kind, key, kind + "\t" + key + "\t" + string.Join("\t", fields));
        }

        internal static void Add(string kind, string key, params object[] fields)
        {
            Update(null, null, kind + "\t" + key + "\t" + string.Join("\t", fields));
        }

        internal static void Remove(string kind, string key)
        {
            Update(kind, key, null);
        }

        private static void Update(string removeKind, string removeKey, string addLine)
        {
            lock (Lock)
            {
                List<string> lines = File.Exists(FilePath) ? File.ReadAllLines(FilePath).ToList() : new List<string>();
                if (removeKind != null)
                    lines.RemoveAll(line => line.StartsWith(removeKind + "\t" + removeKey + "\t"));
                if (addLine != null)
                    lines.Add(addLine);
                File.WriteAllLines(FilePath, lines);
            }
        }
    }
}
