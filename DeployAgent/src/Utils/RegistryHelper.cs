using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace DeployAgent.Utils
{
    public static class RegistryHelper
    {
        private const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string INSTALLER_PRODUCTS = @"SOFTWARE\Classes\Installer\Products\";

        /// <summary>
        /// Writes the key (full name, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Beckhoff) and its subkeys to
        /// file as a REGEDIT4 .reg file, which regedit can import again.
        /// </summary>
        public static void ExportKey(string keyName, string file)
        {
            int separator = keyName.IndexOf('\\');
            using (var hive = RegistryKey.OpenBaseKey(Hive(keyName.Substring(0, separator)), RegistryView.Default))
            using (var key = hive.OpenSubKey(keyName.Substring(separator + 1)))
            {
                if (key == null)
                {
                    throw new ArgumentException("Registry key not found: " + keyName, nameof(keyName));
                }
                var text = new StringBuilder("REGEDIT4\r\n");
                Export(key, keyName, text);
                File.WriteAllText(file, text.ToString(), Encoding.Default);
            }
        }

        /// <summary>
        /// Removes a Windows Installer product from the registry: its Uninstall entry and its
        /// Installer\Products entry (which is named by the packed product code).
        /// </summary>
        public static void DeleteProduct(Guid productCode)
        {
            Registry.LocalMachine.DeleteSubKeyTree(UNINSTALL + productCode.ToString("B").ToUpperInvariant(), false);
            Registry.LocalMachine.DeleteSubKeyTree(INSTALLER_PRODUCTS + PackedGuid(productCode), false);
        }

        /// <summary>
        /// Removes a service's registration; Windows drops the service at the next restart.
        /// </summary>
        public static void DeleteWindowsService(string serviceName)
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\" + serviceName, false);
        }

        /// <summary>
        /// The product code as Windows Installer names its keys: each of the first three groups
        /// reversed, then each byte of the rest with its two hex digits swapped.
        /// </summary>
        internal static string PackedGuid(Guid code)
        {
            string n = code.ToString("N").ToUpperInvariant();
            var packed = new StringBuilder();
            packed.Append(n.Substring(0, 8).Reverse().ToArray());
            packed.Append(n.Substring(8, 4).Reverse().ToArray());
            packed.Append(n.Substring(12, 4).Reverse().ToArray());
            for (int i = 16; i < 32; i += 2)
            {
                packed.Append(n[i + 1]).Append(n[i]);
            }
            return packed.ToString();
        }

        private static void Export(RegistryKey key, string name, StringBuilder text)
        {
            text.Append("\r\n[").Append(name).Append("]\r\n");
            foreach (string valueName in key.GetValueNames())
            {
                text.Append(valueName.Length == 0 ? "@" : Quote(valueName)).Append('=');
                object value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                switch (key.GetValueKind(valueName))
                {
                    case RegistryValueKind.DWord:
                        text.Append("dword:").Append(((int)value).ToString("x8"));
                        break;
                    case RegistryValueKind.String:
                        text.Append(Quote((string)value));
                        break;
                    default:
                        // binary, expandable and multi strings, qwords: as hex bytes
                        byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(value is string[] lines ? string.Join("\0", lines) + "\0\0" : value + "\0");
                        text.Append("hex:").Append(string.Join(",", bytes.Select(b => b.ToString("x2"))));
                        break;
                }
                text.Append("\r\n");
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(subKeyName))
                {
                    Export(subKey, name + "\\" + subKeyName, text);
                }
            }
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static RegistryHive Hive(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": return RegistryHive.LocalMachine;
                case "HKEY_CURRENT_USER": return RegistryHive.CurrentUser;
                case "HKEY_CLASSES_ROOT": return RegistryHive.ClassesRoot;
                case "HKEY_USERS": return RegistryHive.Users;
                default: throw new ArgumentException("Unknown registry hive: " + name);
            }
        }
    }
}
