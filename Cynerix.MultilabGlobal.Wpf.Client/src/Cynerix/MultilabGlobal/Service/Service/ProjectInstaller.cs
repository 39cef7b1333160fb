/*
 * Defines the installer that Windows installer tooling runs for the client application, and the
 * custom actions it adds to the base installer's after-install, commit and before-uninstall lists.
 * CacheParameters copies the setup parameters into the saved state, and each action later reads
 * those values back by key: the config path, the client type and the three shortcut flags. After
 * install, the actions write the client type into the app config, open firewall rules, and widen
 * file-system permissions on the config, the install folder and its Log subfolder. At commit they
 * record display data and create shortcuts, and before uninstall they remove the shortcuts using
 * the same naming rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using Cynerix.MultilabGlobal.Service.General.Deployment;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using Environment = System.Environment;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	/// RunInstaller(true) makes the installer utilities and setup custom actions instantiate this
	/// class when the assembly is installed.
	/// </summary>
	[RunInstaller(true)]
	[CLSCompliant(false)]
	public class ProjectInstaller : CustomInstallerExt
	{
		#region General

		/// <summary>
		/// Registration runs in the constructor, so the action lists are filled before the
		/// installer pipeline calls any install, commit or uninstall event.
		/// </summary>
		public ProjectInstaller ()
		{
			OnRegisterCustomActions();
		}

		/// <summary>
		/// Runs after the base caching, so values the base stores are already present, and the keys
		/// written here are the names the nested actions pass to GetValue.
		/// </summary>
		protected sealed override void CacheParameters (StringDictionary parameters, IDictionary cache)
		{
			base.CacheParameters(parameters, cache);

			// The config path is derived from the assembly path by appending ".config", e.g.
			// "C:\App\Client.exe" becomes "C:\App\Client.exe.config".
			SaveValue(cache, "ConfigFile", GetParameterValue(parameters, Properties.AssemblyPath) + ".config");
			SaveValue(cache, "MLGClientType", GetParameterValue(parameters, "MLGClientType"));
			SaveValue(cache, "CTM_SHORTCUT_DESKTOP", GetParameterValue(parameters, "CTM_SHORTCUT_DESKTOP"));
			SaveValue(cache, "CTM_SHORTCUT_STARTMENU", GetParameterValue(parameters, "CTM_SHORTCUT_STARTMENU"));
			SaveValue(cache, "CTM_SHORTCUT_STARTUP", GetParameterValue(parameters, "CTM_SHORTCUT_STARTUP"));
		}

		/// <summary>
		/// Calls the base first so its own actions are registered ahead of the ones added here in
		/// each list.
		/// </summary>
		protected sealed override void OnRegisterCustomActions ()
		{
			base.OnRegisterCustomActions();

			// The client type is written to the config before the config file's permissions are
			// widened further down this list.
			_actionsAfterInstall.Add(new PrivateCustomActionConfigureClientType(this));
			_actionsAfterInstall.Add(new General.Deployment.CustomActions.CustomActionAllowFirewallExecutable(this));
			_actionsAfterInstall.Add(new General.Deployment.CustomActions.CustomActionAllowFirewallRemoteDesktop(this));
			_actionsAfterInstall.Add(new PrivateCustomActionAuthorizeEveryoneConfigFile(this));

            _actionsAfterInstall.Add(new PrivateCustomActionAuthorizeFolders(this));

			// Commit-time actions: product display name, install location and shortcut creation.
			_actionsCommitted.Add(new General.Deployment.CustomActions.CustomActionConfigureProductDisplayName(this));
			_actionsCommitted.Add(new General.Deployment.CustomActions.CustomActionConfigureProductInstallLocation(this));
			_actionsCommitted.Add(new PrivateCustomActionCreateShortcuts(this));

			// Only shortcut cleanup is added for uninstall; the permission and config changes made
			// at install are not reverted here.
			_actionsBeforeUninstall.Add(new PrivateCustomActionDeleteShortcuts(this));
		}

		#endregion

		#region Members

		/// <summary>
		/// Constant value returned by the Name override below.
		/// </summary>
		static readonly string _installerName = "MLGClient Installer";

		#endregion

		#region Name

		public sealed override string Name
		{
			get { return _installerName; }
		}

		#endregion

		#region Authorize Everyone

		/// <summary>
		/// Grants full control on the app config file, its folder, the executable's folder and an
		/// optional fixed folder to a list of account names. Each grant catches and logs its own
		/// failure, so one unresolvable account does not stop the others.
		/// </summary>
		sealed class PrivateCustomActionAuthorizeEveryoneConfigFile : CustomActionConfigurationFileAware
		{
			internal PrivateCustomActionAuthorizeEveryoneConfigFile (Installer installer)
				: base(installer, "PrivateAuthorizeEveryoneConfigFile", "Authorizes everyone access to the application config file.", false)
			{
			}

			/// <summary>
			/// Defers entirely to the base decision; unlike the other actions it adds no parameter
			/// check.
			/// </summary>
			protected sealed override bool OnShouldExecute (IDictionary state)
			{
				return base.OnShouldExecute(state) ? true : false;
			}

			/// <summary>
			/// The config file path and the executable path come from the cached state; their
			/// folders are compared later so the same folder is not processed twice.
			/// </summary>
			protected sealed override void OnExecute (IDictionary state)
			{
				string filePath = GetConfigFile(state);
                string fileDirectory = Path.GetDirectoryName(filePath);
                string executableFullPath = GetValue<string>(state, Properties.AssemblyPath);
                string executableDirectory = Path.GetDirectoryName(executableFullPath);

				// Fixed group names tried for every install; a name that does not exist on the
				// machine or domain makes its grant throw, which is logged.
				List<string> accounts = new List<string>();
				accounts.AddRange(new string[]
				{ 
					"Users", "Everyone", 
					Environment.UserDomainName + "\\Users", Environment.MachineName + "\\Users" 
				});

				#region Internationalization
				// Adds the user name reported by WMI for the computer; any failure in the query or
				// in reading the value is logged and the four fixed names are used alone.
				try
				{
					ManagementObjectSearcher win32ComputerSystemEntry = new ManagementObjectSearcher("root\\CIMV2", "SELECT username FROM Win32_ComputerSystem");

					foreach (ManagementObject win32ComputerSystemDescriptor in win32ComputerSystemEntry.Get())
					{
						// Win32_ComputerSystem normally yields one instance, so this adds at most
						// one name per result returned.
						accounts.Add(win32ComputerSystemDescriptor["username"].ToString());
					}
				}
				catch (Exception ex)
				{
					Log("PrivateCustomActionAuthorizeEveryoneConfigFile: failure authorizing users to change the app.config file: {0}", ex.Message);
				}
				#endregion

				// Each account receives up to four grants; file and folder grants are independent,
				// so a failed file grant still lets the folder grants run.
				foreach (string identity in accounts)
				{
					GrantFileAccess(filePath, identity);
					GrantDirectoryAccess(fileDirectory, identity);

                    // Skips the executable folder when it is the same as the config folder already
                    // granted above.
                    if (executableDirectory != fileDirectory)
                    {
                        GrantDirectoryAccess(executableDirectory, identity);
                    }

                    // This folder is only granted if it already exists; the action never creates
                    // it.
                    if (Directory.Exists(@"c:\mlg"))
                    {
                        GrantDirectoryAccess(@"c:\mlg", identity);
                    }
				}
			}

			/// <summary>
			/// Adds two allow rules and writes the ACL back: one for the folder itself and one
			/// inherited by everything below it, together giving full control over the whole tree.
			/// </summary>
			private void GrantDirectoryAccess (string directoryPath, string userAccount)
			{
				try
				{
					DirectorySecurity directoryAccessControl = Directory.GetAccessControl(directoryPath);

					// InheritOnly with container and object inheritance applies the rule to
					// subfolders and files but not to the folder on which it is set.
					directoryAccessControl.AddAccessRule(new FileSystemAccessRule(
																					userAccount,
																					FileSystemRights.FullControl,
																					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
																					PropagationFlags.InheritOnly,
																					AccessControlType.Allow)
															);

					// No inheritance flags apply this rule to the folder alone, covering the case
					// the inherit-only rule leaves out.
					directoryAccessControl.AddAccessRule(new FileSystemAccessRule(
																					userAccount,
																					FileSystemRights.FullControl,
																					InheritanceFlags.None,
																					PropagationFlags.None,
																					AccessControlType.Allow)
															);

					// Rules added to the in-memory DirectorySecurity take effect only once written
					// back here.
					Directory.SetAccessControl(directoryPath, directoryAccessControl);
					Log("Access granted to {0} [User = {1}]", directoryPath, userAccount);
				}
				catch (Exception ex)
				{
					Log("Failure granting access to {0} [User = {1}] -> {2} [{3}]", directoryPath, userAccount, ex.Message, ex.GetType().Name);
				}
			}

			/// <summary>
			/// Adds one full-control allow rule to the single file; a file has no children, so no
			/// inheritance flags are used.
			/// </summary>
			private void GrantFileAccess (string filePath, string userAccount)
			{
				try
				{
					FileSecurity fileAccessControl = File.GetAccessControl(filePath);

					// The identity is a name string, so it is translated to an account here; an
					// unknown name throws and reaches the catch below.
					fileAccessControl.AddAccessRule(new FileSystemAccessRule(
																				userAccount,
																				FileSystemRights.FullControl,
																				AccessControlType.Allow)
																			);
						

					File.SetAccessControl(filePath, fileAccessControl);
					Log("Access granted to {0} [User = {1}]", filePath, userAccount);
				}
				catch (Exception ex)
				{
					Log("Failure granting access to {0} [User = {1}] -> {2} [{3}]", filePath, userAccount, ex.Message, ex.GetType().Name);
				}
			}
		}

		#endregion
		#region Configure ClientType

		/// <summary>
		/// Writes the requested client type into the app config's appSettings and, for the remote
		/// and viewer types, also sets the mode and instance settings.
		/// </summary>
		sealed class PrivateCustomActionConfigureClientType : CustomActionConfigurationFileAware
		{
			internal const string SETTINGKEY_MLGCLIENTTYPE = "ClientType";
			internal const string SETTINGKEY_MODE = "Mode";
			internal const string SETTINGKEY_INSTANCES = "AllowMultipleInstancess";
			internal const string SETTINGKEY_MODE_NOTSMALL = "nsmall";

			internal const string PROPERTY_MLGCLIENTTYPE = "MLGClientType";

			internal PrivateCustomActionConfigureClientType (Installer installer)
				: base(installer, "PrivateConfigureClientType", "Configures the client type.", false)
			{
			}

			/// <summary>
			/// Check either returns true or throws, so an empty client type stops the action with
			/// an exception instead of silently skipping it.
			/// </summary>
			protected sealed override bool OnShouldExecute (IDictionary state)
			{
				return (base.OnShouldExecute(state) && Check(state));
			}

			private bool Check(IDictionary state)
			{
				string clientType = GetValue<string>(state, PROPERTY_MLGCLIENTTYPE);
				// Null and empty both count as missing.
				if (string.IsNullOrEmpty(clientType)) throw new InvalidOperationException("MLGClientType not properly set");

				return true;
			}

			/// <summary>
			/// Opens the config, creates each needed key with an empty value when absent, assigns
			/// the new values and saves once at the end.
			/// </summary>
			protected sealed override void OnExecute (IDictionary state)
			{
				string filePath = GetConfigFile(state);
                string fileFullPath = GetValue<string>(state, Properties.AssemblyPath);
                string fileDirectory = Path.GetDirectoryName(fileFullPath);

				Configuration settings = OpenConfigFile(filePath);

				string mlgClientType = GetValue<string>(state, PROPERTY_MLGCLIENTTYPE);
				KeyValueConfigurationElement clientTypeStoreEntry = settings.AppSettings.Settings[SETTINGKEY_MLGCLIENTTYPE];

				// A missing key is added first so the assignment below always has an element to
				// update.
				if (clientTypeStoreEntry == null)
				{
					clientTypeStoreEntry = new KeyValueConfigurationElement(SETTINGKEY_MLGCLIENTTYPE, string.Empty);
					settings.AppSettings.Settings.Add(clientTypeStoreEntry);

					Log("Client type setting added to settings: {0}", "<EMPTY>");
				}

				string oldValue = clientTypeStoreEntry.Value;
				// The stored value is normalised, e.g. " Remote " becomes "remote", which is the
				// form the comparisons below see.
				string newValue = mlgClientType.Trim().ToLowerInvariant();

				clientTypeStoreEntry.Value = newValue;

				Log("Client type configured: OLD VALUE = {0} ; NEW PATH = {1}", oldValue, newValue);

				// Only the two values "remote" and "viewer" trigger the extra settings; any other
				// client type changes only the ClientType key.
				bool isRemoteClient = string.Equals(newValue, "remote", StringComparison.OrdinalIgnoreCase);
				bool isViewerClient = string.Equals(newValue, "viewer", StringComparison.OrdinalIgnoreCase);

				// Both types get the mode value, while only the remote type also gets the
				// multiple-instances setting.
				if (isRemoteClient || isViewerClient)
				{
					KeyValueConfigurationElement clientModeStoreEntry = settings.AppSettings.Settings[SETTINGKEY_MODE];

					if (clientModeStoreEntry == null)
					{
						clientModeStoreEntry = new KeyValueConfigurationElement(SETTINGKEY_MODE, string.Empty);
						settings.AppSettings.Settings.Add(clientModeStoreEntry);

						Log("Mode setting added to settings: {0}", "<EMPTY>");
					}

					oldValue = clientModeStoreEntry.Value;
					newValue = SETTINGKEY_MODE_NOTSMALL;

					clientModeStoreEntry.Value = newValue;

					Log("Mode configured: OLD VALUE = {0} ; NEW PATH = {1}", oldValue, newValue);

					// For remote the instances key is created if needed and set to "true"; for
					// viewer it is left untouched.
					if (isRemoteClient)
					{
						KeyValueConfigurationElement allowMultipleInstancesStoreEntry = settings.AppSettings.Settings[SETTINGKEY_INSTANCES];

						if (allowMultipleInstancesStoreEntry == null)
						{
							allowMultipleInstancesStoreEntry = new KeyValueConfigurationElement(SETTINGKEY_INSTANCES, string.Empty);
							settings.AppSettings.Settings.Add(allowMultipleInstancesStoreEntry);

							Log("Instances setting added to settings: {0}", "<EMPTY>");
						}

						oldValue = allowMultipleInstancesStoreEntry.Value;
						newValue = "true";

						allowMultipleInstancesStoreEntry.Value = newValue;

						Log("Instances configured: OLD VALUE = {0} ; NEW PATH = {1}", oldValue, newValue);
					}
				}

				// Saving with Modified writes only the changed and added entries; no edit reaches
				// disk unless this line runs.
				settings.Save(ConfigurationSaveMode.Modified);
			}
		}

		#endregion
		#region Handling of shortcuts

		/// <summary>
		/// Shared base for creating and deleting shortcuts: validates the needed state values,
		/// converts the flag strings to booleans and hands everything to OnManageShortcuts.
		/// </summary>
		abstract class PrivateCustomActionShortcutsBase : CustomAction
		{
			internal const string PROPERTY_DESKTOP_SHORTCUTS = "CTM_SHORTCUT_DESKTOP";
			internal const string PROPERTY_STARTMENU_SHORTCUTS = "CTM_SHORTCUT_STARTMENU";
			internal const string PROPERTY_STARTUP_SHORTCUTS = "CTM_SHORTCUT_STARTUP";

			protected const string ICON_NAME = "IM2.ico";
			protected const string CLIENTTYPE_LOCAL = "local";
			protected const string CLIENTTYPE_REMOTE = "remote";
			protected const string CLIENTTYPE_HMI = "remotehmi";

			protected internal PrivateCustomActionShortcutsBase (Installer installer, string name, string description)
				: base(installer, name, description, false)
			{
			}

			/// <summary>
			/// Template hook implemented by the create and delete actions, which receive identical
			/// arguments so both build the same shortcut paths.
			/// </summary>
			protected abstract void OnManageShortcuts (string assemblyPath, string productName, string productVersion, bool allUsers,
													   string clientType, bool enableDesktopShortcut, bool enableStartmenuShortcut, bool enableStartupShortcut);

			/// <summary>
			/// Check either returns true or throws, so a missing value aborts with an exception
			/// rather than skipping shortcut handling.
			/// </summary>
			protected sealed override bool OnShouldExecute (IDictionary state)
			{
				return (base.OnShouldExecute(state) && Check(state));
			}

			/// <summary>
			/// Null or empty assembly path, product name, product version or client type each throw
			/// with a message naming the value.
			/// </summary>
			private bool Check(IDictionary state)
			{
				string assemblyPath = GetValue<string>(state, Properties.AssemblyPath);
				if (string.IsNullOrEmpty(assemblyPath)) throw new InvalidOperationException("AssemblyPath not properly set");

				string productName = GetValue<string>(state, Properties.ProductName);
				if (string.IsNullOrEmpty(productName)) throw new InvalidOperationException("ProductName not properly set");

				string productVersion = GetValue<string>(state, Properties.ProductVersion);
				if (string.IsNullOrEmpty(productVersion)) throw new InvalidOperationException("ProductVersion not properly set");


				string mlgClientType = GetValue<string>(state, "MLGClientType");
				if (string.IsNullOrEmpty(mlgClientType)) throw new InvalidOperationException("MLGClientType not properly set");

				return true;
			}

			protected override void OnExecute (IDictionary state)
			{
				string assemblyPath = GetValue<string>(state, Properties.AssemblyPath);
				string productName = GetValue<string>(state, Properties.ProductName);
				string productVersion = GetValue<string>(state, Properties.ProductVersion);
				// ALLUSERS equal to "1" selects the common, all-users folders; any other value,
				// including null, selects the current user's folders.
				bool allUsers = GetValue<string>(state, Properties.ALLUSERS) == "1";

				string mlgClientType = GetValue<string>(state, "MLGClientType");

				// Each flag is on only when the cached string is exactly "1"; a missing value
				// turns that shortcut off.
				bool enableDesktopShortcut = GetValue<string>(state, PROPERTY_DESKTOP_SHORTCUTS) == "1";
				bool enableStartmenuShortcut = GetValue<string>(state, PROPERTY_STARTMENU_SHORTCUTS) == "1";
				bool enableStartupShortcut = GetValue<string>(state, PROPERTY_STARTUP_SHORTCUTS) == "1";

				OnManageShortcuts(assemblyPath, productName, productVersion, allUsers, mlgClientType, enableDesktopShortcut, enableStartmenuShortcut, enableStartupShortcut);
			}
		}

		sealed class PrivateCustomActionCreateShortcuts : PrivateCustomActionShortcutsBase
		{
			internal PrivateCustomActionCreateShortcuts(Installer installer)
				: base(installer, "PrivateCreateShortcuts", "Creates shortcuts")
			{ }

			/// <summary>
			/// Creates up to three shortcuts, each in its own try so a failure in one is logged and
			/// the rest still run.
			/// </summary>
			protected sealed override void OnManageShortcuts (string assemblyPath, string productName, string productVersion, bool allUsers,
															  string clientType, bool enableDesktopShortcut, bool enableStartmenuShortcut, bool enableStartupShortcut)
			{
				// Client type is compared after lowercasing and trimming, so "Local " counts as
				// local.
				bool isClientTypeLocal = clientType.ToLower().Trim() == CLIENTTYPE_LOCAL;
				bool isClientTypeRemote = clientType.ToLower().Trim() == CLIENTTYPE_REMOTE;
				bool isClientTypeHmi = clientType.ToLower().Trim() == CLIENTTYPE_HMI;

				// The icon is expected next to the executable in the install folder.
				string iconFile = Path.Combine(Path.GetDirectoryName(assemblyPath), ICON_NAME);

				if (enableDesktopShortcut)
				{
					// Local and remotehmi use the bare product name; every other type appends the
					// version, e.g. "Client" and "2.1" give "Client 2.1".
					string shortcutName = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonDesktopDirectory) : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

					try
					{
						Log("Creating desktop shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);
						LinkHelper.CreateLink(shortcutPath, shortcutName, assemblyPath, null, null, iconFile);
						Log("Desktop shortcut created: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure creating desktop shortcut: {0}", ex.Message);
					}
				}

				if (enableStartmenuShortcut)
				{
					string shortcutName = productName;
					// In the start menu the link is always named after the product, while the
					// group folder carries the version for types other than local and remotehmi.
					string shortcutGroup = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonPrograms) : Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                    // The group folder sits under a fixed vendor folder inside the chosen Programs
                    // folder.
                    shortcutPath = Path.Combine(shortcutPath, Path.Combine("Northwind Instruments", shortcutGroup));

					try
					{
						Log("Creating startmenu shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);

						// The group folder is created before the link is written, since the link
						// is placed inside it.
						if (!Directory.Exists(shortcutPath))
							FolderUtils.TryCreatePath(shortcutPath);

						LinkHelper.CreateLink(shortcutPath, shortcutName, assemblyPath, null, null, iconFile);
						Log("Startmenu shortcut created: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure creating startmenu shortcut: {0}", ex.Message);
					}
				}

				// Before the startup link is created, older startup links whose names begin with
				// the product name are removed.
				if (enableStartupShortcut)
				{
					string shortcutName = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonStartup) : Environment.GetFolderPath(Environment.SpecialFolder.Startup);

                    try
                    {
                        // The pattern productName + "*.lnk" matches both "Client.lnk" and
                        // versioned names such as "Client 2.1.lnk".
                        Log("Deleting shortcuts from earlier installed version");
                        string startMenuFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "Northwind Instruments");
                        // Both folder scans share one try, so an exception in the first, such as a
                        // missing folder, skips the second and is only logged.
                        string[] shortcuts = System.IO.Directory.GetFiles(startMenuFolderPath, productName + "*.lnk", SearchOption.TopDirectoryOnly);

                        if (shortcuts != null && shortcuts.Length > 0)
                        {
                            foreach (string shortcut in shortcuts)
                            {
                                FileInfo fileinfo = new FileInfo(shortcut);
                                if (fileinfo.Exists)
                                {
                                    // Read-only is cleared first because deleting a read-only file
                                    // throws.
                                    if (fileinfo.IsReadOnly)
                                        fileinfo.IsReadOnly = false;
                                    fileinfo.Delete();
                                }
                            }
                        }

                        // Same cleanup for the vendor subfolder of the all-users startup folder.
                        string commonStartMenuFolderPath = Path.Combine(FolderUtils.GetFolderPath(SpecialFolders.CommonStartup), "Northwind Instruments");
                        string[] shortcuts2 = System.IO.Directory.GetFiles(commonStartMenuFolderPath, productName + "*.lnk", SearchOption.TopDirectoryOnly);

                        if (shortcuts2 != null && shortcuts2.Length > 0)
                        {
                            foreach (string shortcut in shortcuts2)
                            {
                                FileInfo fileinfo = new FileInfo(shortcut);
                                if (fileinfo.Exists)
                                {
                                    if (fileinfo.IsReadOnly)
                                        fileinfo.IsReadOnly = false;
                                    fileinfo.Delete();
                                }
                            }
                        }
                        Log("Shortcuts from earlier installed version deleted");
                    }
                    catch(Exception ex)
                    {
                        Log("Failure deleting startup shortcuts from earlier installed version: {0}", ex.Message);
                    }


					// Creation has its own try, so it runs whether or not the cleanup above
					// succeeded.
					try
					{
						Log("Creating startup shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);
                        LinkHelper.CreateLink(shortcutPath, shortcutName, assemblyPath, null, null, iconFile);
						Log("Startup shortcut created: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure creating startup shortcut: {0}", ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Removes the shortcuts that the create action would produce for the same arguments; each
		/// removal is tried and logged on its own.
		/// </summary>
		sealed class PrivateCustomActionDeleteShortcuts : PrivateCustomActionShortcutsBase
		{
			internal PrivateCustomActionDeleteShortcuts(Installer installer)
				: base(installer, "PrivateDeleteShortcuts", "Cleans up shortcuts")
			{
			}

			protected sealed override void OnManageShortcuts (string assemblyPath, string productName, string productVersion, bool allUsers,
															  string clientType, bool enableDesktopShortcut, bool enableStartmenuShortcut, bool enableStartupShortcut)
			{
                Log("deleting shortcuts ..");

				bool isClientTypeLocal = clientType.ToLower().Trim() == CLIENTTYPE_LOCAL;
				bool isClientTypeRemote = clientType.ToLower().Trim() == CLIENTTYPE_REMOTE;
				bool isClientTypeHmi = clientType.ToLower().Trim() == CLIENTTYPE_HMI;

				string iconFile = Path.Combine(Path.GetDirectoryName(assemblyPath), ICON_NAME);

                Log("enableDesktopShortcut = " + enableDesktopShortcut);
                Log("enableStartmenuShortcut = " + enableStartmenuShortcut);
                Log("enableStartupShortcut = " + enableStartupShortcut);

				if (enableDesktopShortcut)
				{
					// Uses the same name and folder rules as creation, so a shortcut is found only
					// when client type, version and ALLUSERS match the values used at install.
					string shortcutName = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonDesktopDirectory) : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

					try
					{
						Log("Deleting desktop shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);
						LinkHelper.DeleteLink(shortcutPath, shortcutName);
						Log("Desktop shortcut deleted: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure deleting desktop shortcut: {0}", ex.Message);
					}
				}

				if (enableStartmenuShortcut)
				{
					string shortcutName = productName;
					string shortcutGroup = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonPrograms) : Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                    shortcutPath = Path.Combine(shortcutPath, Path.Combine("Northwind Instruments", shortcutGroup));

					try
					{
						Log("Deleting startmenu shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);
						LinkHelper.DeleteLink(shortcutPath, shortcutName);
						// Deletes the group folder without recursion, so a folder still holding
						// other files throws and the failure is logged after the link itself was
						// removed.
						Directory.Delete(shortcutPath);
						Log("Startmenu shortcut deleted: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure deleting startmenu shortcut: {0}", ex.Message);
					}
				}

				if (enableStartupShortcut)
				{
					string shortcutName = (isClientTypeLocal || isClientTypeHmi) ? productName : string.Format("{0} {1}", productName, productVersion);
					string shortcutPath = allUsers ? FolderUtils.GetFolderPath(SpecialFolders.CommonStartup) : Environment.GetFolderPath(Environment.SpecialFolder.Startup);

					try
					{
						Log("Deleting startup shortcut: {0}\\{1}.lnk", shortcutPath, shortcutName);
						LinkHelper.DeleteLink(shortcutPath, shortcutName);
						Log("Startup shortcut deleted: {0}\\{1}.lnk", shortcutPath, shortcutName);
					}
					catch (Exception ex)
					{
						Log("Failure deleting startup shortcut: {0}", ex.Message);
					}
				}

			}
		}
		#endregion

        /// <summary>
        /// Creates the executable folder and its Log subfolder when missing and gives Everyone full
        /// control over each.
        /// </summary>
        sealed class PrivateCustomActionAuthorizeFolders : CustomAction
        {
            public PrivateCustomActionAuthorizeFolders(Installer installer) :
                     base(installer, "PrivateAuthorizeFolders", "Configures folders", false)
            {}

            protected sealed override bool OnShouldExecute(IDictionary state)
            {
                return (base.OnShouldExecute(state) && this.Check(state));
            }

            /// <summary>
            /// Returns true or throws; an empty assembly path aborts the action.
            /// </summary>
            private bool Check(IDictionary state)
            {
                string executableFullPath = GetValue<string>(state, Properties.AssemblyPath);
                if (string.IsNullOrEmpty(executableFullPath)) throw new InvalidOperationException("AssemblyPath not properly set");

                return true;
            }

            protected override void OnExecute(IDictionary state)
            {
                string executableFullPath = GetValue<string>(state, Properties.AssemblyPath);
                string executableDirectory = Path.GetDirectoryName(executableFullPath);

                // Two folders are handled: the install folder and a "Log" subfolder beneath it.
                string[] folders = { executableDirectory, Path.Combine(executableDirectory, @"Log")};

                foreach (string folder in folders)
                {
                    ConfigureFolder(folder);
                }
            }

            /// <summary>
            /// A failure on one folder is logged and the loop continues with the next.
            /// </summary>
            private void ConfigureFolder(string folder)
            {
                try
                {
                    CreateFolder(folder);
                    ConfigureFolderFullControlGuests(folder);
                }
                catch (Exception exception)
                {
                    this.Log("failure configuring folder: " + exception);
                }
            }

            /// <summary>
            /// Creates the folder and any missing ancestors by recursing to the root first, then
            /// creating on the way back.
            /// </summary>
            public static void CreateFolder(string folder)
            {
                DirectoryInfo directory = new DirectoryInfo(folder);

                // Root and full path are both compared without a trailing separator, e.g. "C:\"
                // becomes "C:".
                string root = Path.GetPathRoot(directory.FullName);

                if (root != null) root = root.TrimEnd(Path.DirectorySeparatorChar);

                // Stops at the drive or share root, e.g. for "C:\App\Log" the calls go to "C:\App"
                // and then "C:\", which ends the recursion.
                if (directory.FullName.TrimEnd(Path.DirectorySeparatorChar).Equals(root)) return;

                DirectoryInfo parent = Directory.GetParent(directory.FullName);

                // Parents are created before this folder, so Create below runs only after its
                // parent exists.
                CreateFolder(parent.FullName);

                // Existing folders are left as they are.
                if (!directory.Exists) directory.Create();
            }

            /// <summary>
            /// Despite the name, the rule is granted to Everyone through the world SID, not to a
            /// guests group.
            /// </summary>
            public static void ConfigureFolderFullControlGuests(string folder)
            {
                DirectorySecurity directoryAccessControl = Directory.GetAccessControl(folder);

                // Using the well-known SID avoids a lookup by account name, so it does not depend
                // on the local name of the group.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                // A single rule with container and object inheritance and no propagation flags
                // covers the folder itself and everything below it.
                directoryAccessControl.AddAccessRule(new FileSystemAccessRule(everyone,
                                                                            FileSystemRights.FullControl,
                                                                            InheritanceFlags.ContainerInherit |
                                                                            InheritanceFlags.ObjectInherit,
                                                                            PropagationFlags.None,
                                                                            AccessControlType.Allow)
                );

                Directory.SetAccessControl(folder, directoryAccessControl);
            }
        }
    }
}
