using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace DeployAgent.Utils
{
    /// <summary>
    /// A program installed on the machine, as listed under the registry's Uninstall key.
    /// </summary>
    public class Product
    {
        public string KeyName { get; set; }
        public string DisplayName { get; set; }
        public string DisplayVersion { get; set; }
        public string InstallLocation { get; set; }

        /// <summary>
        /// Windows Installer products are listed under their product code; for any other entry
        /// this throws FormatException.
        /// </summary>
        public Guid ProductCode
        {
            get { return new Guid(KeyName); }
        }
    }

    public static class ProductManager
    {
        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        /// <summary>
        /// Every entry with a display name in the 64-bit and the 32-bit Uninstall lists.
        /// </summary>
        public static List<Product> FindProducts()
        {
            return FindProducts<Product>();
        }

        /// <summary>
        /// The products whose display name contains name, ignoring case.
        /// </summary>
        public static List<Product> FindProductsByDisplayName(string name)
        {
            return FindProducts().Where(p => p.DisplayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        internal static List<T> FindProducts<T>() where T : Product, new()
        {
            var products = new List<T>();
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                foreach (string uninstallKey in UninstallKeys)
                {
                    using (var uninstall = machine.OpenSubKey(uninstallKey))
                    {
                        if (uninstall == null)
                        {
                            continue;
                        }
                        foreach (string keyName in uninstall.GetSubKeyNames())
                        {
                            using (var entry = uninstall.OpenSubKey(keyName))
                            {
                                var displayName = entry?.GetValue("DisplayName") as string;
                                if (!string.IsNullOrEmpty(displayName))
                                {
                                    products.Add(new T
                                    {
                                        KeyName = keyName,
                                        DisplayName = displayName,
                                        DisplayVersion = entry.GetValue("DisplayVersion") as string,
                                        InstallLocation = entry.GetValue("InstallLocation") as string ?? string.Empty,
                                    });
                                }
                            }
                        }
                    }
                }
            }
            return products;
        }
    }
}
