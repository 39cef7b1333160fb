using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
    /// <summary>
    /// The programs installed on the machine, as listed under the registry's Uninstall keys (64-bit and 32-bit).
    /// </summary>
    public static class ProductManager
    {
        public class Product
        {
            public string DisplayName { get; set; }

            public string DisplayVersion { get; set; }
        }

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
            var products = new List<Product>();
            foreach (string uninstallKey in UninstallKeys)
            {
                using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(uninstallKey))
                {
                    if (uninstall == null)
                        continue;
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey entry = uninstall.OpenSubKey(name))
                        {
                            if (entry?.GetValue("DisplayName") is string displayName && displayName.Length > 0)
                                products.Add(new Product { DisplayName = displayName, DisplayVersion = entry.GetValue("DisplayVersion") as string });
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
