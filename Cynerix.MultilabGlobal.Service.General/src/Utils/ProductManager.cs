using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.General.Utils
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
        /// Windows Installer products are listed under their product code; for any other entry this throws FormatException.
        /// </summary>
        public Guid ProductCode
        {
            get { return new Guid(KeyName); }
        }
    }

    /// <summary>
    /// The programs installed on the machine, as listed under the registry's Uninstall keys (64-bit and 32-bit).
    /// </summary>
    public static class ProductManager
    {
        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        /// <summary>
        /// Every entry that has a display name.
        /// </summary>
        public static List<Product> FindProducts()
        {
            return FindProducts<Product>();
        }

        /// <summary>
        /// Every entry that has a display name, as T (a Product that adds members of its own). Both lists are read
        /// through the 64-bit view on a 64-bit system, so a 32-bit process sees them too.
        /// </summary>
        public static List<T> FindProducts<T>() where T : Product, new()
        {
            var products = new List<T>();
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                foreach (string uninstallKey in UninstallKeys)
                {
                    using (RegistryKey uninstall = machine.OpenSubKey(uninstallKey))
                    {
                        if (uninstall == null)
                            continue;
                        foreach (string name in uninstall.GetSubKeyNames())
                        {
                            using (RegistryKey entry = uninstall.OpenSubKey(name))
                            {
                                if (entry?.GetValue("DisplayName") is string displayName && displayName.Length > 0)
                                    products.Add(new T
                                    {
                                        KeyName = name,
                                        DisplayName = displayName,
                                        DisplayVersion = entry.GetValue("DisplayVersion") as string,
                                        InstallLocation = entry.GetValue("InstallLocation") as string ?? string.Empty
                                    });
                            }
                        }
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// The products whose display name contains name, ignoring case.
        /// </summary>
        public static List<Product> FindProductsByDisplayName(string name)
        {
            return FindProducts().Where(p => p.DisplayName.ToLowerInvariant().Contains(name.ToLowerInvariant())).ToList();
        }
    }
}
