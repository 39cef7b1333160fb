/*
 * Reads typed values from appSettings and rewrites service addresses in the entry assembly's
 * config file. Each single-argument reader throws ArgumentException for a missing key and lets
 * parse errors escape. The overloads taking a default return it on any failure. The WCF part finds
 * a local address through WMI and writes it into every matching address attribute.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Management;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace Cynerix.iM2.General.Utils
{
	public static class ConfigurationFile
	{
		#region Reading

		/// <summary>
		/// bool.Parse accepts "True" or "false" in any case, but not "1" or "yes".
		/// </summary>
		public static bool readBool(string param)
		{
			if (ConfigurationManager.AppSettings[param] != null)
			{
				return bool.Parse(ConfigurationManager.AppSettings[param].ToString());
			}
			else
			{
				throw new ArgumentException("\"" + param + "\" doesn't exist in the config file");
			}
		}

		/// <summary>
		/// The catch takes every failure, so a present but unparsable value also yields
		/// defaultValue: "yes" gives defaultValue.
		/// </summary>
		public static bool readBool(string param, bool defaultValue)
		{
			try
			{
				return readBool(param);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static double readDouble(string param)
		{
			if (ConfigurationManager.AppSettings[param] != null)
			{
				// InvariantCulture makes "1.5" parse as 1.5 whatever the machine's locale.
				return double.Parse(ConfigurationManager.AppSettings[param].ToString(), CultureInfo.InvariantCulture);
			}
			else
			{
				throw new ArgumentException("\"" + param + "\" doesn't exist in the config file");
			}
		}

		public static double readDouble(string param, double defaultValue)
		{
			try
			{
				return readDouble(param);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static int readInt(string param)
		{
			if (ConfigurationManager.AppSettings[param] != null)
			{
				return int.Parse(ConfigurationManager.AppSettings[param].ToString(), CultureInfo.InvariantCulture);
			}
			else
			{
				throw new ArgumentException("\"" + param + "\" doesn't exist in the config file");
			}
		}

		public static int readInt(string param, int defaultValue)
		{
			try
			{
				return readInt(param);
			}
			catch
			{
				return defaultValue;
			}
		}

		public static string readString(string param)
		{
			if (ConfigurationManager.AppSettings[param] != null)
			{
				return ConfigurationManager.AppSettings[param].ToString();
			}
			else
			{
				throw new ArgumentException("\"" + param + "\" doesn't exist in the config file");
			}
		}

		public static string readString(string param, string defaultValue)
		{
			try
			{
				return readString(param);
			}
			catch
			{
				return defaultValue;
			}
		}

		#endregion

		#region WCF

		/// <summary>
		/// Unanchored: it matches any run of four dot-separated groups of one to three digits,
		/// without checking that each is at most 255.
		/// </summary>
		private static readonly Regex IP4_PATTERN = new Regex("[0-9]{1,3}[.][0-9]{1,3}[.][0-9]{1,3}[.][0-9]{1,3}", RegexOptions.Compiled);

		[Obsolete("Same can be done with standard WCF code, no need to modify config file")]
		public static void ConfigureWcfServiceAddresses()
		{
			// The config path is the entry assembly's location, with "EXE" replaced by "exe", plus
			// ".config".
			string file = Assembly.GetEntryAssembly().Location.Replace("EXE", "exe") + ".config";
			string baseAddress = null;
			// Takes the first IPv4-looking address of the first static (non-DHCP) adapter that has
			// one.
			var moc = new ManagementObjectSearcher("SELECT IPAddress FROM Win32_NetworkAdapterConfiguration " +
			  "WHERE IPEnabled = 'TRUE' AND DHCPEnabled = 'FALSE'");
			foreach (ManagementObject mo in moc.Get())
			{
				if (baseAddress != null)
					break;
				var ipAddresses = (String[])mo["IPAddress"];
				foreach (var ipAddress in ipAddresses)
				{
					if (IP4_PATTERN.IsMatch(ipAddress))
					{
						baseAddress = ipAddress;
						break;
					}
				}
			}
			if (baseAddress == null)
			{
				// Fallback is the DNS host name of the first DHCP adapter; if none is found,
				// baseAddress stays null and the overload below changes nothing.
				var moc2 = new ManagementObjectSearcher("SELECT DNSHostName FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE' AND DHCPEnabled = 'TRUE'");
				foreach (ManagementObject mo in moc2.Get())
				{
					if (baseAddress != null)
						break;
					baseAddress = (string)mo["DNSHostName"];
				}
			}
			ConfigureWcfServiceAddresses(file, baseAddress);
		}

		[Obsolete("Same can be done with standard WCF code, no need to modify config file")]
		public static void ConfigureWcfServiceAddresses(string configFile, string baseAddress)
		{
			var map = new ExeConfigurationFileMap();
			map.ExeConfigFilename = configFile;
			ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			var configDoc = new XmlDocument();
			// With no resolver, loading does not fetch external resources that the document
			// references.
			configDoc.XmlResolver = null;
			configDoc.Load(map.ExeConfigFilename);
			bool hasBeenModified = false;
			// Selects baseAddress attributes under services/service and every address attribute in
			// the document.
			foreach (XmlNode address in configDoc.SelectNodes("/descendant::*/services/service/descendant::*/@baseAddress|descendant::*/@address"))
			{
				var value = address.Value;
				if (baseAddress != null && !String.IsNullOrEmpty(value))
				{
					var startIndexOfIP = value.IndexOf("://", StringComparison.Ordinal);
					if (startIndexOfIP != -1)
						startIndexOfIP += 3;
					var endIndexOfIP = startIndexOfIP == -1 ? -1 : value.IndexOf('/', startIndexOfIP);
					if (startIndexOfIP != -1 && endIndexOfIP > startIndexOfIP)
					{
						var oldIP = value.Substring(startIndexOfIP, endIndexOfIP - startIndexOfIP);
						var newAddress = value.Replace(oldIP, baseAddress);
						address.Value = newAddress;
						hasBeenModified = true;
					}
				}
			}
			// The file is written only when at least one attribute changed.
			if (hasBeenModified)
				configDoc.Save(configFile);
		}
		#endregion
	}
}
