/*
 * Installs the remote client from the MSI bundled in the package's include folder, then copies the
 * server connection list from an older installed client's .exe.config into a JSON file. Execute
 * checks that the MSI exists, runs msiexec, and treats the two reboot exit codes as success. It
 * then calls UpdateSettings, whose failures are only logged. UpdateSettings finds the new install
 * by matching a version prefix against this assembly's version, picks the highest other installed
 * version, reads its MLGServer app setting and passes the hosts to SaveClientSettings. The JSON
 * target path is shared by the skip check and the writer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.Classes.RemoteClients;
using Newtonsoft.Json;

namespace DeployAgent.App.SensorLab.RemoteClient
{
    public class RemoteClientInstallClientTaskItem : RemoteClientTaskItem
    {
        public RemoteClientInstallClientTaskItem(RemoteClientTask task) : base(task, "Remote Client installation", "Installing the client") { }
        /// <summary>
        /// Serves as a one-time marker as well as the output: UpdateSettings returns early when
        /// this file already exists, so migrated connections are never overwritten by a later
        /// install.
        /// </summary>
        private const string Filename = @"c:\MLG\RemoteClientConnections.json";



        public override void Execute()
        {
            var productName = "MLGRemoteClient";
            var msiName = "Cynerix.MultilabGlobal.Wpf.RemoteClient.Setup.msi";
            var productExe = "Cynerix.MultilabGlobal.Wpf.Client.exe";

            // determine new files
            var newProductVersion = Assembly.GetAssembly(typeof(SensorLabPackage)).GetName().Version;

            var productMsiPath = Path.Combine(Task.Package.IncludeFolder, msiName);
            // Checked before msiexec runs, so a missing MSI fails the item with the expected path
            // attached rather than with an installer error.
            if (!File.Exists(productMsiPath))
            {
                throw new FileNotFoundException(string.Format(@"The setup for {0} cannot be found", productName), productMsiPath);
            }

            //installing the product
            try
            {
                // /qf runs the installer with its full UI, and the path is quoted so spaces in the
                // include folder survive.
                ProcessHelper.RunProcess(@"msiexec.exe", string.Format(@"/i ""{0}"" /qf", productMsiPath));
            }
            catch (Exception exception)
            {
                // A failure that is not Win32 is wrapped in an IOException naming the product; for
                // a Win32Exception, NativeErrorCode is read as the installer exit code, as the
                // message below shows.
                var win32Exception = exception as Win32Exception;
                if (win32Exception == null)
                {
                    throw new IOException(string.Format("Failure installing {0}: {1}", productName, exception.Message), exception);
                }
                if (win32Exception.NativeErrorCode != 1641 && win32Exception.NativeErrorCode != 3010) //1641 = ERROR_SUCCESS_REBOOT_INITIATED; 3010 = ERROR_SUCCESS_REBOOT_REQUIRED
                {
                    // Any other exit code fails the item, while the two reboot codes fall through,
                    // so the install counts as done and settings migration still runs.
                    throw new Win32Exception(win32Exception.NativeErrorCode, string.Format("Failure installing {0}: exit code = {1}: {2}", productName, win32Exception.NativeErrorCode, exception.Message));
                }
            }

            // update settings
            try
            {
                // try to migrate settings if there are older versions
                UpdateSettings(productName, productExe, newProductVersion);
            }
            catch (Exception exception)
            {
                // Migration problems are logged only as a low-priority warning, so a failed or
                // skipped migration never fails the installation.
                Logger.Instance.Log("Failure updating settings", exception, Priority.Low, Severity.Warning);
            }
        }

        // synchronize the settings in the latest + previous versions
        private void UpdateSettings(string productName, string productExe, Version productVersion)
        {
            const string LogPrefix = @"RemoteConnections: ";

            Logger.Instance.Log(LogPrefix + @"trying to migrate connections to c:\MLG\RemoteClientConnections.json", Priority.Medium, Severity.Information);

            //check if the json file exists. If yes, continue with next task.
            if (File.Exists(Filename))
            {
                Logger.Instance.Log(LogPrefix + @"skipping -> already exists: c:\MLG\RemoteClientConnections.json", Priority.Medium, Severity.Information);
                return;
            }
            // check the install location of the latest version to detect the directory
            var installedProducts = ProductManager.FindProductsByDisplayName(productName);
            // At least two entries are needed, the one just installed and one to copy from; zero
            // or one means there is nothing to migrate and is not an error.
            if (installedProducts.Count < 2)
            {
                Logger.Instance.Log(LogPrefix + @"no earlier version found to get connections from", Priority.Medium, Severity.Information);
                return;
            }

            // probe the installed product we're about to 'sync': the latest version to determine the install path
            var currentProducts = installedProducts.Where(
                                                            p => p.DisplayVersion != null && p.DisplayVersion.Trim().Substring(0, 5).Equals(productVersion.ToString(4).Substring(0, 5))
                                                         ).ToArray();
            if (currentProducts.Length < 1)
            {
                Logger.Instance.Log(LogPrefix + @"latest version not installed", Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"latest version did not get installed");
            }
            // If several entries match, the first one found is treated as the new install.
            var currentProduct = currentProducts[0];

            var currentInstallPath = currentProduct.InstallLocation;
            if (String.IsNullOrEmpty(currentInstallPath))
            {
                Logger.Instance.Log(LogPrefix + @"unable to detect the install location", Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"unable to probe the install location");
            }
            // InstallLocation may be a folder or already the exe path: a folder gets productExe
            // appended and anything else is used unchanged. Before ".config" is appended, ".EXE"
            // is lowered to ".exe" to form the config file name.
            var currentInstalledExe = Directory.Exists(currentInstallPath) ? Path.Combine(currentInstallPath, productExe) : currentInstallPath;

            // verify if the config file of the new version exists
            if (!new FileInfo(currentInstalledExe.Replace(".EXE", ".exe") + @".config").Exists)
            {
                Logger.Instance.Log(LogPrefix + @"unable to detect the config file for " + currentInstalledExe, Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"unable to probe the config file location");
            }

            //  sort installed products by newest version first
            currentProducts = installedProducts.ToArray();
            // Sorts a fresh copy of all products ascending by Major, Minor and Build of
            // DisplayVersion, ignoring Revision; entries without a DisplayVersion compare lowest.
            // Example: 2.1.0, null, 3.0.5 sorts to null, 2.1.0, 3.0.5, and the Reverse below gives
            // 3.0.5, 2.1.0, null. A DisplayVersion that Version cannot parse makes the sort throw,
            // which ends the migration through Execute's warning.
            Array.Sort(currentProducts, (x, y) =>
            {
                string xDisplayVersion = x.DisplayVersion;
                string yDisplayVersion = y.DisplayVersion;
                if (xDisplayVersion == null)
                {
                    return yDisplayVersion == null ? 0 : -1;
                }
                if (yDisplayVersion == null)
                {
                    return xDisplayVersion == null ? 0 : 1;
                }

                var xVersion = new Version(xDisplayVersion);
                var yVersion = new Version(yDisplayVersion);
                
                var compareMethodOutcome = 0;
                
                // Fields are compared one at a time and the first difference decides; for example,
                // 3.1.9 against 3.2.0 stops at Minor (1 < 2) and returns a negative value.
                compareMethodOutcome = xVersion.Major.CompareTo(yVersion.Major);
                if (compareMethodOutcome == 0)
                {
                    compareMethodOutcome = xVersion.Minor.CompareTo(yVersion.Minor);
                }
                if (compareMethodOutcome == 0)
                {
                    compareMethodOutcome = xVersion.Build.CompareTo(yVersion.Build);
                }
                
                return compareMethodOutcome;
            });
            // Newest first, so the lookup below picks the highest version other than the new
            // install.
            Array.Reverse(currentProducts);

            // The exclusion is by reference: currentProduct came from the same installedProducts
            // list, so only that exact entry is skipped, and another entry with an equal version
            // can still be chosen.
            var oldProduct = currentProducts.FirstOrDefault(p => !ReferenceEquals(p, currentProduct));
            if (oldProduct == null)
            {
                Logger.Instance.Log(LogPrefix + @"unable to find another installed version to copy settings from", Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"unable to find another installed version to copy settings from");
            }

            // verify if the config file of the version to copy from exists
            var oldInstallPath = oldProduct.InstallLocation;
            if (String.IsNullOrEmpty(oldInstallPath))
            {
                Logger.Instance.Log(LogPrefix + @"unable to probe the install location of the version to copy from", Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"unable to probe the install location of the version to copy from");
            }
            // Same folder-or-exe rule as for the new install.
            var oldInstalledExe = Directory.Exists(oldInstallPath) ? Path.Combine(oldInstallPath, productExe) : oldInstallPath;

            var configFileOldExe = new FileInfo(oldInstalledExe.Replace(".EXE", ".exe") + @".config");
            if (!configFileOldExe.Exists)
            {
                Logger.Instance.Log(LogPrefix + @"unable to probe the config file location of the version to copy from", Priority.Medium, Severity.Information);
                throw new InvalidOperationException(@"unable to probe the config file location of the version to copy from");
            }

            // load from old product
            try
            {
                Logger.Instance.Log(LogPrefix + @"transferring configuration from " + configFileOldExe.FullName, Priority.Medium, Severity.Information);
                // Mapping the old exe's config file lets ConfigurationManager read another
                // application's .config instead of this agent's own.
                var customMap = new ExeConfigurationFileMap { ExeConfigFilename = configFileOldExe.FullName };

                var configuration = ConfigurationManager.OpenMappedExeConfiguration(customMap, ConfigurationUserLevel.None);
                var setting = configuration.AppSettings.Settings["MLGServer"];
                // MLGServer holds hosts separated by ';'. A missing setting becomes an empty
                // string and empty pieces are dropped, so "hostA;;hostB;" yields hostA and hostB.
                var connections = (setting != null ? setting.Value : string.Empty).Split(';').Where(s => !string.IsNullOrEmpty(s)).ToArray();

                // nothing to sync
                if (!connections.Any())
                {
                    Logger.Instance.Log(LogPrefix + @"no connections found in " + configFileOldExe.FullName, Priority.Medium, Severity.Information);
                    return;
                }

                Logger.Instance.Log(String.Format(@"{0}{1} connections found in {2}", LogPrefix, connections.Length, configFileOldExe.FullName), Priority.Medium, Severity.Information);

                //store connections in json
                ClientSettings temporaryClientSettings = new ClientSettings();
                // Each host becomes one RemoteClientConnection with only Host set, kept in the
                // order found in the setting.
                temporaryClientSettings.Connections.AddRange(connections.Select((c) => new RemoteClientConnection { Host = c }));

                Logger.Instance.Log(LogPrefix + @"saving connections to c:\MLG\RemoteClientConnections.json", Priority.Medium, Severity.Information);
                SaveClientSettings(temporaryClientSettings);
                Logger.Instance.Log(LogPrefix + @"connections saved to c:\MLG\RemoteClientConnections.json", Priority.Medium, Severity.Information);
            }
            catch(Exception exception)
            {
                Logger.Instance.Log(LogPrefix + @"FAILED saving connections to c:\MLG\RemoteClientConnections.json", Priority.Medium, Severity.Information);
                // Every failure in this block, including config parse errors, is rewrapped with
                // its message and rethrown; Execute then logs it as a warning.
                throw new InvalidOperationException(@"unable to synchronize settings: " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Writes the settings as indented JSON to Filename, creating its folder first. Errors are
        /// logged here and not rethrown, so UpdateSettings still logs the save as done and its
        /// catch never sees them.
        /// </summary>
        private void SaveClientSettings(ClientSettings clientSettings)
        {
            try
            {
                var directoryName = Path.GetDirectoryName(Filename);
                // A null folder name is turned into an exception, which the catch below logs.
                if (directoryName == null)
                {
                    throw new InvalidOperationException();
                }
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                var serializedRemoteClientSettings = JsonConvert.SerializeObject(clientSettings, Formatting.Indented);
                File.WriteAllText(Filename, serializedRemoteClientSettings);
            }
            catch(Exception ex)
            {
                Logger.Instance.Log("Error while saving remote client connections to 'c:\\MLG\\RemoteClientConnections.json'", ex, Priority.Low, Severity.Warning);
            }
        }
    }
}
