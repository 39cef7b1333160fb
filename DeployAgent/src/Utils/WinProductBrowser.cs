using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.Utils
{
    /// <summary>
    /// An installed iM² program: its executable is the one in the install folder that has a .config
    /// beside it (or the install location itself when that names the executable).
    /// </summary>
    public class iM2Product : Product
    {
        public string AssemblyPath
        {
            get
            {
                if (File.Exists(InstallLocation))
                {
                    return InstallLocation;
                }
                return Directory.Exists(InstallLocation)
                    ? Directory.GetFiles(InstallLocation, "*.exe").FirstOrDefault(exe => File.Exists(exe + ".config"))
                    : null;
            }
        }

        public string AssemblyConfigPath
        {
            get
            {
                var assembly = AssemblyPath;
                return assembly == null ? null : assembly + ".config";
            }
        }
    }

    public static class WinProductBrowser
    {
        /// <summary>
        /// The installed products whose display name contains name, ignoring case.
        /// </summary>
        public static List<T> FindProducts<T>(string name) where T : Product, new()
        {
            return ProductManager.FindProducts<T>().Where(p => p.DisplayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }
    }
}
