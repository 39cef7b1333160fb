/*
 * Uninstalls every installed product with the display name MLGClient, making three passes over one
 * product list fetched at the start. The first pass locates each product's client config, empties
 * the log folders it names and deletes it. The second runs msiexec to remove each product, and the
 * third deletes any config file still present. Clean-up failures are only logged, while a failed
 * uninstall throws and stops the remaining products. A final query throws if any MLGClient product
 * is still registered.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;
using DeployAgent.Logging;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab.Uninstall
{
    public class UninstallClientTaskItem : UninstallTaskItem
    {
        public UninstallClientTaskItem(UninstallTask task)
            : base(task, "Client uninstall", "Uninstalling the client")
        {
        }

        public override void Execute()
        {
            string INSTALL_FOLDER = SensorLabPackage.DIR_CLIENT;
            string PRODUCT_DISPLAY_NAME = SensorLabPackage.MLG_CLIENT_PRODUCT;
            string PRODUCT_EXECUTABLE = SensorLabPackage.MLG_CLIENT_EXE;

            // Queried once and reused by all three passes; with no matching product, every pass is
            // skipped and the final check passes.
            var products = ProductManager.FindProductsByDisplayName(PRODUCT_DISPLAY_NAME);
            { // delete config file to avoid problems in the context of change userdata path
                foreach (var product in products)
                {
                    string path = product.InstallLocation;
                    // An empty or whitespace-only install location falls back to C:\MLG\CLIENT\.
                    if (path.Trim().Length == 0)
                    {
                        path = INSTALL_FOLDER;
                    }
                    // Only an existing folder gets the executable name appended; otherwise the
                    // path is treated as the path of the executable itself.
                    if (Directory.Exists(path))
                    {
                        path = Path.Combine(path, PRODUCT_EXECUTABLE);
                    }
                    // For example, C:\MLG\CLIENT\ gives
                    // C:\MLG\CLIENT\Cynerix.MultilabGlobal.Wpf.Client.exe.config. The replace is
                    // case-sensitive and changes only an all-uppercase ".EXE".
                    FileInfo configFile = new FileInfo(path.Replace(".EXE", ".exe") + ".config");
                    // The log folders are read from the config before it is deleted, since this
                    // code finds their locations only through that file.
                    if (configFile.Exists)
                    {
                        try
                        {
                            Logger.Instance.Log("cleaning log folders", Priority.Medium, Severity.Information);
                            // Any failure while reading the config skips all log cleaning for this
                            // product but still lets the config be deleted below.
                            string[] logFolders = ConfigFileHelper.ExtractLogFoldersFromConfigurationFile(configFile.FullName);
                            foreach (string logFolder in logFolders)
                            {
                                try
                                {
                                    Logger.Instance.Log("cleaning log folder: " + logFolder, Priority.Medium, Severity.Information);
                                    if (Directory.Exists(logFolder))
                                    {
                                        // Only files directly inside each log folder are removed;
                                        // subfolders and the folder itself remain.
                                        string[] logFiles = Directory.GetFiles(logFolder, "*", SearchOption.TopDirectoryOnly);
                                        foreach (string file in logFiles)
                                        {
                                            try
                                            {
                                                // Read-only files are skipped and logged instead of
                                                // forced, and a failure on one file does not stop
                                                // the others.
                                                if (!new FileInfo(file).IsReadOnly)
                                                {
                                                    File.Delete(file);
                                                    Logger.Instance.Log("file deleted: " + file, Priority.Low, Severity.Information);
                                                }
                                                else
                                                {
                                                    Logger.Instance.Log("readonly file detected (not deleted): " + file, Priority.Low, Severity.Information);
                                                }
                                            }
                                            catch (Exception exFile)
                                            {
                                                Logger.Instance.Log("failure deleting file: " + file, exFile, Priority.Medium, Severity.Error);
                                            }
                                        }
                                    }
                                }
                                catch (Exception exLogFolder)
                                {
                                    Logger.Instance.Log("failure deleting log folder: " + logFolder, exLogFolder, Priority.Medium, Severity.Error);
                                }
                            }
                        }
                        catch (Exception exLog)
                        {
                            Logger.Instance.Log("failure deleting log folders", exLog, Priority.Medium, Severity.Error);
                        }

                        try
                        {
                            Logger.Instance.Log("Deleting config file of client", Priority.Medium, Severity.Information);
                            // FileInfo.Delete fails on a read-only file, so the attribute is
                            // cleared first.
                            if (configFile.IsReadOnly)
                            {
                                configFile.IsReadOnly = false;
                            }
                            configFile.Delete();
                        }
                        catch (Exception ex)
                        {
                            // A failure here is logged at high priority and does not stop the
                            // uninstall.
                            Logger.Instance.Log("failure deleting config file " + configFile, ex, Priority.High, Severity.Error);
                        }

                    }
                }
            }
            { // uninstall msi
                foreach (var product in products)
                {
                    Guid productCode = Guid.Empty;
                    try
                    {
                        // Reading the product code is wrapped so that any failure surfaces as a
                        // FormatException naming the product, which aborts Execute before msiexec
                        // runs for this product or any later one.
                        productCode = product.ProductCode;
                        Logger.Instance.LogFormat("uninstalling {0}\r\nproduct code = {1}\r\ndisplay version = {2}", Priority.Medium, Severity.Information,
                            PRODUCT_DISPLAY_NAME, productCode.ToString(), product.DisplayVersion);
                    }
                    catch (Exception ex)
                    {
                        throw new FormatException(string.Format("Unable to fetch product code from {0}", product.DisplayName), ex);
                    }

                    try
                    {
                        // The "B" format puts the product code in braces, and /qb runs the removal
                        // with a basic user interface only.
                        ProcessHelper.RunProcess("msiexec.exe", string.Format("/x {0} /qb", productCode.ToString("B")));
                    }
                    catch (Exception ex)
                    {
                        // A failure that is not a Win32Exception becomes an IOException naming the
                        // product. A Win32Exception is rethrown with its exit code unless that
                        // code is 1641 or 3010, the Windows Installer success codes for a restart
                        // that was started or is required.
                        Win32Exception w32ex = ex as Win32Exception;
                        if (w32ex == null)
                        {
                            throw new IOException(string.Format("Failure uninstalling {0}: {1}", PRODUCT_DISPLAY_NAME, ex.Message), ex);
                        }
                        else if (w32ex.NativeErrorCode != 1641 && w32ex.NativeErrorCode != 3010)
                        {
                            throw new Win32Exception(w32ex.NativeErrorCode, string.Format("Failure uninstalling {0}: exit code = {1}: {2}", PRODUCT_DISPLAY_NAME, w32ex.NativeErrorCode, ex.Message));
                        }
                    }
                }
            }
            { // delete left over config file
                // The uninstall can leave the client config behind, so the path is resolved again
                // the same way and any remaining file is removed.
                foreach (var product in products)
                {
                    string path = product.InstallLocation;
                    if (path.Trim().Length == 0)
                    {
                        path = INSTALL_FOLDER;
                    }
                    if (Directory.Exists(path))
                    {
                        path = Path.Combine(path, PRODUCT_EXECUTABLE);
                    }
                    FileInfo configFile = new FileInfo(path.Replace(".EXE", ".exe") + ".config");
                    if (configFile.Exists)
                    {
                        try
                        {
                            Logger.Instance.Log("Deleting config file of client", Priority.Medium, Severity.Information);
                            if (configFile.IsReadOnly)
                            {
                                configFile.IsReadOnly = false;
                            }
                            configFile.Delete();
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Log("failure deleting config file " + configFile, ex, Priority.High, Severity.Error);
                        }

                    }
                }
            }
            // Re-querying catches products that msiexec reported as removed, or removed with a
            // restart code, but that are still registered.
            products = ProductManager.FindProductsByDisplayName(PRODUCT_DISPLAY_NAME);
            if (products.Count > 0)
            {
                throw new InvalidOperationException(string.Format("{0} did not get uninstalled correctly", PRODUCT_DISPLAY_NAME));
            }
        }
    }
}
