using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DeployAgent.Utils
{
    public static class ConfigFileHelper
    {
        /// <summary>
        /// The folders the .config file's trace listeners write to: the folder of each fileName
        /// attribute (Enterprise Library listeners) or initializeData (System.Diagnostics ones). A
        /// relative file is taken from the config file's folder.
        /// </summary>
        public static string[] ExtractLogFoldersFromConfigurationFile(string configPath)
        {
            string configFolder = Path.GetDirectoryName(Path.GetFullPath(configPath));
            return XDocument.Load(configPath).Descendants("add")
                .Select(listener => (string)listener.Attribute("fileName") ?? (listener.Parent?.Name == "listeners" ? (string)listener.Attribute("initializeData") : null))
                .Where(file => !string.IsNullOrWhiteSpace(file))
                .Select(file => Path.GetDirectoryName(Path.Combine(configFolder, Environment.ExpandEnvironmentVariables(file))))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
    }
}
