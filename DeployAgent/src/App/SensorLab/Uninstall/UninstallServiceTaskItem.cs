/*
 * Removes the MLGService product and its Windows service, falling back to forced steps and a
 * reboot when the MSI alone does not finish the job. For each installed product, Uninstall clears
 * its log folders, re-registers the service if it is missing, runs msiexec /x, sweeps a
 * still-listed product from the registry, force-unregisters a lingering service and deletes the
 * config file. After the loop it waits, sweeps any remaining service key and, if the shared
 * winInstalled flag was raised, asks the package to reboot and continue with
 * UninstallVerificationTaskItem. Nearly every step logs and swallows its own errors so later steps
 * still run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Threading;
using Microsoft.Win32;
using DeployAgent.Logging;
using DeployAgent.Utils;

namespace DeployAgent.App.SensorLab.Uninstall
{
    public class UninstallServiceTaskItem : UninstallTaskItem
    {
        /// <summary>
        /// Also passed to RebootAndContinue when the service had to be re-registered, naming this
        /// item as the one to continue with.
        /// </summary>
        internal const string NAME = "Service uninstall";

        public UninstallServiceTaskItem(UninstallTask task) : base(task, NAME, "Uninstalling the service") { }

        public override void Execute()
        {
            Uninstall("MLGService", "MLGService");
        }

        /// <summary>
        /// winInstalled is declared outside the loop, so once any product raises it, the next
        /// product takes the stop-and-reboot branch and the final reboot check sees it too. The
        /// only exception thrown on purpose out of this method is the 1602 case; every other step
        /// logs its errors.
        /// </summary>
        internal void Uninstall(string productName, string serviceName)
        {
            var winInstalled = false;

            foreach (var product in WinProductBrowser.FindProducts<iM2Product>(productName))
            {
                var exePath = product.AssemblyPath;
                var installLocation = product.InstallLocation;
                var configPath = product.AssemblyConfigPath;
                var productCode = product.ProductCode;

                // clean log folders
                try
                {
                    // Log folder paths are read from the product's config file, so cleanup is
                    // skipped when that file is gone; only top-level files are deleted and
                    // subfolders are left in place.
                    if (File.Exists(configPath))
                    {
                        Logger.Instance.Log(@"cleaning log folders", Priority.Medium, Severity.Information);
                        var paths = ConfigFileHelper.ExtractLogFoldersFromConfigurationFile(configPath);
                        foreach (string path in paths)
                        {
                            try
                            {
                                Logger.Instance.Log(@"cleaning log folder: " + path, Priority.Medium, Severity.Information);
                                if (Directory.Exists(path))
                                {
                                    string[] files = Directory.GetFiles(path, @"*", SearchOption.TopDirectoryOnly);

                                    //loop throw all files:
                                    foreach (string file in files)
                                    {
                                        try
                                        {
                                            // Read-only files are kept and logged. Each file and
                                            // each folder has its own catch, so one failure does
                                            // not stop the rest.
                                            if (!new FileInfo(file).IsReadOnly)
                                            {
                                                File.Delete(file);
                                                Logger.Instance.Log(@"file deleted: " + file, Priority.Low, Severity.Information);
                                            }
                                            else
                                            {
                                                Logger.Instance.Log(@"readonly file detected (not deleted): " + file, Priority.Low, Severity.Information);
                                            }
                                        }
                                        catch (Exception fileException)
                                        {
                                            Logger.Instance.Log(@"failure deleting file: " + file, fileException, Priority.Medium, Severity.Error);
                                        }
                                    }
                                }
                            }
                            catch (Exception logFolderException)
                            {
                                Logger.Instance.Log(@"failure deleting log folder: " + path, logFolderException, Priority.Medium, Severity.Error);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure deleting log folders", exception, Priority.Medium, Severity.Error);
                }

                // prepare service uninstallation
                try
                {
                    // If the service is no longer registered but the exe still exists, it is
                    // registered again through ManagedInstallerClass and winInstalled is raised.
                    // If the exe is missing, that is only logged and the MSI uninstall runs
                    // anyway.
                    if (!ServiceController.GetServices().Any(s => s.ServiceName == serviceName))
                    {
                        if (File.Exists(exePath))
                        {
                            Logger.Instance.Log(@"Installing windows service to let MSI delete it again", Priority.Medium, Severity.Information);
                            ManagedInstallerClass.InstallHelper(new[] { exePath });
                            winInstalled = true;
                        }
                        else
                        {
                            throw new FileNotFoundException(@"The file does not exist: " + exePath);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure installing windows service " + exePath, exception, Priority.High, Severity.Error);
                }

                // stop service
                if (winInstalled)
                {
                    // With the service registered again, it is stopped within 60 seconds and set
                    // to manual start before the reboot.
                    try
                    {
                        var service = new ServiceController(serviceName);
                        ServiceHelper.EnsureStopped(serviceName, TimeSpan.FromSeconds(60));
                        ServiceHelper.ChangeStartMode(service, ServiceStartMode.Manual);
                    }
                    catch (Exception exception)
                    {
                        try
                        {
                            // The rethrow below lands in the inner catch: a 1060 inner error is
                            // dropped silently, any other failure is logged as a warning, and in
                            // both cases the reboot still follows.
                            var win32Exception = exception.InnerException as Win32Exception;

                            if (win32Exception == null || win32Exception.NativeErrorCode != 1060) //1060 means the service is not yet installed
                            {
                                throw;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.Log(@"failure stopping service", ex, Priority.Low, Severity.Warning);
                        }
                    }

                    //because we install the service again, we need to restart the machine, so that the service can be uninstalled properly
                    Task.Package.RebootAndContinue(NAME);

                    // Returning here skips the remaining products and the final service sweep for
                    // this run.
                    return;
                }

                //continue with official uninstaller
                try
                {
                    Logger.Instance.Log(@"Uninstalling MSI", Priority.Medium, Severity.Information);
                    // /x removes the product by its code, formatted with the "B" specifier, and
                    // /qb shows basic progress UI.
                    ProcessHelper.RunProcess("msiexec.exe", string.Format("/x {0} /qb", productCode.ToString("B")));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure uninstalling windows product " + productName, exception, Priority.High, Severity.Error);
                    // cached exceptions
                    if (exception is Win32Exception)
                    {
                        // a restart was initiated or is required to finish the uninstallation
                        if ((((Win32Exception)exception).NativeErrorCode == 1641) || (((Win32Exception)exception).NativeErrorCode == 3010))
                        {
                            // A reboot exit code does not count as a failure here; it only raises
                            // winInstalled so that the final reboot happens.
                            winInstalled = true;
                        }

                        // Exit code 1602 ends the whole uninstall by rethrowing as
                        // InvalidOperationException; any other code falls through to the checks
                        // below.
                        if (exception is Win32Exception & ((Win32Exception)exception).NativeErrorCode == 1602)
                        {
                            // user aborted the uninstallation process: just end
                            throw new InvalidOperationException(@"The user aborted uninstall.", exception);
                        }
                    }
                }

                // check if product was uninstalled
                try
                {
                    // A product whose code is still listed after msiexec is removed from the
                    // registry directly, and winInstalled forces the final reboot.
                    if (WinProductBrowser.FindProducts<iM2Product>(productName).Any(p => p.ProductCode.Equals(productCode)))
                    {
                        winInstalled = true;

                        Logger.Instance.Log(@"Product still installed: sweeping it from the registry [" + productCode.ToString("B") + "]", Priority.Medium, Severity.Information);
                        RegistryHelper.DeleteProduct(productCode);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure sweeping windows product " + productName + " from the registry", exception, Priority.High, Severity.Error);
                }

                // smart uninstall if needed
                try
                {
                    var serviceInstalled = false;
                    // Whenever MLGService is not listed, the lambda sleeps 2 seconds and throws,
                    // handing FunctionalHelper.Execute a failure along with the count 3.
                    // Afterwards serviceInstalled is read again from the live service list.
                    FunctionalHelper.Execute(() =>
                    {
                        // wait for the service to get up if it was stopped
                        serviceInstalled = ServiceController.GetServices().Any(s => s.ServiceName == serviceName);

                        if (!serviceInstalled)
                        {
                            // wait 2 more seconds
                            Thread.Sleep(2000);

                            throw new InvalidOperationException(@"service uninstall in progress");
                        }
                    }, 3);

                    serviceInstalled = ServiceController.GetServices().Any(s => s.ServiceName == serviceName);

                    // A service that is still registered is unregistered with InstallHelper and
                    // /u, which needs the exe; without the exe, the FileNotFoundException is only
                    // logged.
                    if (serviceInstalled)
                    {
                        if (File.Exists(exePath))
                        {
                            Logger.Instance.Log(@"The windows service still exists after uninstalling the product: force uninstall", Priority.Medium, Severity.Information);
                            ManagedInstallerClass.InstallHelper(new[] { @"/u", exePath });
                        }
                        else
                        {
                            throw new FileNotFoundException(@"The file does not exist: " + exePath);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure uninstalling windows service " + exePath, exception, Priority.High, Severity.Error);
                }

                // delete config file
                try
                {
                    Logger.Instance.Log(@"Deleting config file of server", Priority.Medium, Severity.Information);
                    // The config file is deleted last because the log-folder cleanup at the top of
                    // the loop reads it.
                    FolderHelper.TryDeleteFile(configPath);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Log(@"failure deleting config file " + configPath, exception, Priority.High, Severity.Error);
                }
            }

            // After a 10-second pause, a service that is still listed is deleted from the registry
            // and winInstalled is raised, even when the loop found no product at all.
            try
            {
                // wait for the service to get up if it was stopped
                Thread.Sleep(10000);

                if (ServiceController.GetServices().Any(s => s.ServiceName == serviceName))
                {
                    winInstalled = true;

                    Logger.Instance.Log(@"The windows service still exists after uninstalling the product: sweeping it from the registry", Priority.Medium, Severity.Information);
                    RegistryHelper.DeleteWindowsService(serviceName);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(@"failure sweeping " + serviceName + @" from the registry", exception, Priority.High, Severity.Error);
            }

            // after uninstalling product & service & registry cleanup: see if we need to restart the computer
            if (winInstalled) //if anything else went wrong, we need to restart the computer to finish uninstalling
            {
                // Names the verification item rather than this one, so the reboot is followed by
                // the checks that no product or service remains.
                Task.Package.RebootAndContinue(UninstallVerificationTaskItem.NAME);
            }
        }
    }
}
