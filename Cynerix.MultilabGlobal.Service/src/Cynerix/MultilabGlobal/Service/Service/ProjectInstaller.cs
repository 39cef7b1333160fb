/*
 * Installs a Windows service and runs custom actions registered in three lists: before install,
 * after install, and on commit. Each action decides in OnShouldExecute whether to run, reading
 * values from the install state dictionary. CacheParameters fills that dictionary with the config
 * file path and ServerType. When ServerType equals "Viewer" (ignoring case), the service
 * installers are removed before every phase. The database, firewall and service-start actions then
 * skip themselves, while the HTTP URL reservation runs only in that case. Otherwise the database
 * action creates, restores, upgrades or downgrades the database through sqlcmd, and the commit
 * phase starts the service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Instrumentation;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Deployment;
using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions;
using Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.Base;
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	/// RunInstaller(true) marks this class as the installer to invoke when the assembly is
	/// installed through the System.Configuration.Install infrastructure.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : CustomInstallerExt
	{
		/// <summary>
		/// Runs only for Viewer installs and grants Everyone a netsh URL reservation on port 80.
		/// Exceptions inside OnExecute are caught and logged, so this action never throws out of
		/// its execution.
		/// </summary>
		private sealed class PrivateCustomActionConfigureHttpPermissions : CustomAction
		{
			/// <summary>
			/// The member names are lowercase because they are interpolated straight into the netsh
			/// command text, for example "netsh http add urlacl".
			/// </summary>
			private enum UserAction
			{
				add,
				delete
			}

			internal PrivateCustomActionConfigureHttpPermissions(Installer installer)
				: base(installer, "PrivateConfigureHttpPermissions", "Configures http permissions.", critical: false)
			{
			}

			/// <summary>
			/// The base check must pass first, and then the stored ServerType must equal "Viewer"
			/// ignoring case. For example, "viewer" runs this action, but an empty value (no
			/// ServerType parameter) or "Server" does not.
			/// </summary>
			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					string value = GetValue<string>(state, SERVER_TYPE);
					if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
					{
						return true;
					}
				}
				return false;
			}

			protected override void OnExecute(IDictionary state)
			{
				string user = "Everyone";
				try
				{
					DeleteUrlReservation("http://+:80/");
				}
				catch
				{
				}
				Log("Authorizing " + user + " to http://+:80/");
				// Only the add result is reported. A failure here is logged with the netsh output
				// carried in the exception message and does not stop the install.
				try
				{
					AddUrlReservation("http://+:80/", user);
					Log(user + " authorized to http://+:80/");
				}
				catch (Exception ex)
				{
					Log("failure authorizing " + user + " to http://+:80/: " + ex.Message);
				}
			}

			private static List<string> GetCynerixUsers()
			{
				List<string> list = new List<string>();
				foreach (ManagementObject item in new ManagementObjectSearcher(new SelectQuery("Win32_SystemUsers")).Get())
				{
					IEnumerator enumerator = Regex.Matches(item["PartComponent"].ToString(), "[\"].*?[\"]").GetEnumerator();
					while (enumerator.MoveNext())
					{
						string userName = (enumerator.Current as Match).Value.Trim('"');
						if (Regex.IsMatch(userName, "^(a|ext|oth)[0-9]+$"))
						{
							enumerator.MoveNext();
							list.Add($"{(enumerator.Current as Match).Value.Trim('"')}\\{userName}");
						}
					}
				}
				return list;
			}

			private static void AddUrlReservation(string url, string user)
			{
				Execute(UserAction.add, $"url={url} user={user}");
			}

			private static void DeleteUrlReservation(string url)
			{
				Execute(UserAction.delete, $"url={url}");
			}

			private static void Execute(UserAction action, string parameter)
			{
				string arguments = $"netsh http {action} urlacl {parameter}";
				Process process = new Process();
				process.StartInfo = new ProcessStartInfo("cmd", "/c" + arguments)
				{
					RedirectStandardOutput = true,
					UseShellExecute = false,
					CreateNoWindow = true
				};
				process.Start();
				process.WaitForExit();
				if (process.ExitCode != 0)
				{
					string output = process.StandardOutput.ReadToEnd();
					if (!output.ToLower().Contains("error: 183"))
					{
						throw new ApplicationException("failure executing netsh command: " + output);
					}
				}
			}
		}

		/// <summary>
		/// Writes fixed appSettings presets into the service's .config file. One preset applies to
		/// every install, and a larger set of feature switches applies to Viewer installs only.
		/// </summary>
		private sealed class PrivateCustomActionConfigureApplicationPresets : CustomActionConfigurationFileAware
		{
			internal PrivateCustomActionConfigureApplicationPresets(Installer installer)
				: base(installer, "PrivateConfigureApplicationPresets", "Configures the presets of the application.", critical: false)
			{
			}

			/// <summary>
			/// An empty AssemblyPath is treated as a broken install state and throws, rather than
			/// silently skipping the action.
			/// </summary>
			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					if (GetValue<string>(state, Properties.AssemblyPath).Length == 0)
					{
						throw new InvalidOperationException("AssemblyPath not properly set");
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Opens the config file named in the state, ensures EnableMissingSamples is "true" for
			/// all server types, and for Viewer installs forces the listed switches. Saving with
			/// ConfigurationSaveMode.Modified writes only the changed settings back.
			/// </summary>
			protected sealed override void OnExecute(IDictionary state)
			{
				string configFile = GetConfigFile(state);
				Path.GetDirectoryName(GetValue<string>(state, Properties.AssemblyPath));
				Configuration configuration = OpenConfigFile(configFile);
				EnsureAppSetting(configuration, "EnableMissingSamples", "true");
				string value = GetValue<string>(state, SERVER_TYPE);
				if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
				{
					EnsureAppSetting(configuration, "ConnectDAQ", "false");
					EnsureAppSetting(configuration, "EnableSerial", "false");
					EnsureAppSetting(configuration, "BothPlacesFixedSerialCOM7", "false");
					EnsureAppSetting(configuration, "EnableTCP", "false");
					EnsureAppSetting(configuration, "EnableProfibus", "false");
					EnsureAppSetting(configuration, "EnableEthernetIp", "false");
					EnsureAppSetting(configuration, "EnableModbusTcp", "false");
					EnsureAppSetting(configuration, "WaitForDebugger", "false");
					EnsureAppSetting(configuration, "DBAutoUpdate", "true");
					// For Viewer installs this replaces the absolute LogDir written by the
					// relative-paths action, which is registered just before this one, with the
					// plain value "Log".
					EnsureAppSetting(configuration, "LogDir", "Log");
					EnsureAppSetting(configuration, "LogEnabled", "true");
				}
				configuration.Save(ConfigurationSaveMode.Modified);
			}

			/// <summary>
			/// Ends with the key set to the given value whether or not it existed: a missing key is
			/// added, and an existing one is overwritten. The flag only chooses which log line is
			/// written, so a newly added key is not logged twice.
			/// </summary>
			private void EnsureAppSetting(Configuration config, string key, string value)
			{
				bool settingExists = true;
				KeyValueConfigurationElement keyValueConfigurationElement = config.AppSettings.Settings[key];
				if (keyValueConfigurationElement == null)
				{
					settingExists = false;
					keyValueConfigurationElement = new KeyValueConfigurationElement(key, value);
					config.AppSettings.Settings.Add(keyValueConfigurationElement);
					Log("Default {0} preset added to settings: {1}", key, value);
				}
				if (settingExists)
				{
					string oldValue = keyValueConfigurationElement.Value;
					string newValue = (keyValueConfigurationElement.Value = value);
					Log("{0} preset configured: OLD VALUE = {1} ; NEW VALUE = {2}", key, oldValue, newValue);
				}
			}
		}

		/// <summary>
		/// Writes the database host, log folder and catalog settings into the config file. Each
		/// setting is unconditionally overwritten with its default.
		/// </summary>
		private sealed class PrivateCustomActionConfigureRelativePaths : CustomActionConfigurationFileAware
		{
			private const string SETTING_DB_CATALOG = "DBCatalog";

			private const string DEFAULT_DB_CATALOG = "MLGDB";

			private const string SETTING_DB_LOCATION = "DBLocation";

			private const string SETTING_LOGS_DIR = "LogDir";

			private const string DEFAULT_LOGS_DIR = "Log";

			internal PrivateCustomActionConfigureRelativePaths(Installer installer)
				: base(installer, "PrivateConfigureRelativePaths", "Configures relative paths.", critical: false)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					if (GetValue<string>(state, Properties.AssemblyPath).Length == 0)
					{
						throw new InvalidOperationException("AssemblyPath not properly set");
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Starting from AssemblyPath C:\App\svc.exe, this sets DBLocation to
			/// "(local)\SqlExpress", sets LogDir to C:\App\Log (creating the folder if needed) and
			/// sets DBCatalog to "MLGDB". Each setting is added when missing and overwritten when
			/// present.
			/// </summary>
			protected sealed override void OnExecute(IDictionary state)
			{
				string configFile = GetConfigFile(state);
				string directoryName = Path.GetDirectoryName(GetValue<string>(state, Properties.AssemblyPath));
				Configuration configuration = OpenConfigFile(configFile);
				bool dbLocationExists = true;
				KeyValueConfigurationElement dbLocationSetting = configuration.AppSettings.Settings[SETTING_DB_LOCATION];
				string dbLocation = "(local)\\SqlExpress";
				if (dbLocationSetting == null)
				{
					dbLocationExists = false;
					dbLocationSetting = new KeyValueConfigurationElement(SETTING_DB_LOCATION, dbLocation);
					configuration.AppSettings.Settings.Add(dbLocationSetting);
					Log("Default database path added to settings: {0}", dbLocation);
				}
				if (dbLocationExists)
				{
					string oldValue = dbLocationSetting.Value;
					string newValue = (dbLocationSetting.Value = dbLocation);
					Log("Database path configured: OLD PATH = {0} ; NEW PATH = {1}", oldValue, newValue);
				}
				bool logsDirExists = true;
				KeyValueConfigurationElement logsDirSetting = configuration.AppSettings.Settings[SETTING_LOGS_DIR];
				string logsDir = Path.Combine(directoryName, DEFAULT_LOGS_DIR);
				// The log folder is created before its path is stored, so the configured LogDir
				// points at an existing directory.
				if (!Directory.Exists(logsDir))
				{
					Directory.CreateDirectory(logsDir);
				}
				if (logsDirSetting == null)
				{
					logsDirExists = false;
					logsDirSetting = new KeyValueConfigurationElement(SETTING_LOGS_DIR, logsDir);
					configuration.AppSettings.Settings.Add(logsDirSetting);
					Log("Default logs path added to settings: {0}", logsDir);
				}
				if (logsDirExists)
				{
					string oldValue = logsDirSetting.Value;
					string newValue = (logsDirSetting.Value = logsDir);
					Log("Logs path configured: OLD PATH = {0} ; NEW PATH = {1}", oldValue, newValue);
				}
				bool dbCatalogExists = true;
				KeyValueConfigurationElement dbCatalogSetting = configuration.AppSettings.Settings[SETTING_DB_CATALOG];
				string dbCatalog = DEFAULT_DB_CATALOG;
				if (dbCatalogSetting == null)
				{
					dbCatalogExists = false;
					dbCatalogSetting = new KeyValueConfigurationElement(SETTING_DB_CATALOG, dbCatalog);
					configuration.AppSettings.Settings.Add(dbCatalogSetting);
					Log("Default db catalog added to settings: {0}", dbCatalog);
				}
				if (dbCatalogExists)
				{
					string oldValue = dbCatalogSetting.Value;
					string newValue = (dbCatalogSetting.Value = dbCatalog);
					Log("Default db catalog configured: OLD PATH = {0} ; NEW PATH = {1}", oldValue, newValue);
				}
				// DBLocation saved here is what the database action's OnShouldExecute later
				// requires to be present in the same file.
				configuration.Save(ConfigurationSaveMode.Modified);
			}
		}

		/// <summary>
		/// Critical action that brings the application database to a state matching the engine
		/// version. It logs both through the installer and, once the deploy log path is known, to a
		/// separate file.
		/// </summary>
		private sealed class PrivateCustomActionConfigureDatabase : CustomActionConfigurationFileAware
		{
			private const string MLG_DATABASE = "MLGDB";

			private const string MLG_DATABASE_MDF = "MLGDB.mdf";

			private const string MLG_DATABASE_LDF = "MLGDB_log.ldf";

			private const string MLG_DATABASE_BAK = "MLGDB.bak";

			private const string MLG_DATABASE_SUCCESS_BAK = "MLGDB_success.bak";

			private const string SETTING_DB_LOCATION = "DBLocation";

			private const string PATH_BACKUP = "Backup";

			private const string PATH_DATA = "Data";

			private const string FILENAME_MSI = "Cynerix.MultilabGlobal.Service.Setup.msi";

			/// <summary>
			/// Stays false until OnExecute has resolved LogFilename, so earlier OnLog calls do not
			/// try to append to a file.
			/// </summary>
			private bool _logFileProbed;

			private string MsiPath { get; set; }

			private string AssemblyPath { get; set; }

			private string AssemblyFolder { get; set; }

			private string BackupFolder { get; set; }

			private string DataFolder { get; set; }

			private string DataDbLocation { get; set; }

			private string DataLogLocation { get; set; }

			private string BackupDbBackupLocation { get; set; }

			private string BackupDbBackupSuccessLocation { get; set; }

			private string BackupMsiLocation { get; set; }

			private string MasterConnectionString { get; set; }

			private string ConnectionString { get; set; }

			private string SqlHost { get; set; }

			private string ConfigurationFileLocation { get; set; }

			private Configuration Configuration { get; set; }

			private string LogFilename { get; set; }

			private bool PromptCleanDatabase { get; set; }

			internal PrivateCustomActionConfigureDatabase(Installer installer)
				: base(installer, "PrivateConfigureDatabase", "Configures the database.", critical: true)
			{
			}

			/// <summary>
			/// Every Log call passes through here. After probing, each message is also appended to
			/// the service log file.
			/// </summary>
			protected override void OnLog(string message)
			{
				base.OnLog(message);
				if (_logFileProbed)
				{
					LogToFile(message);
				}
			}

			/// <summary>
			/// An empty LogFilename disables file logging. Each call opens the file in append mode
			/// and closes it again. Failures are reported through base.OnLog rather than Log, so a
			/// broken file path does not re-enter this method.
			/// </summary>
			private void LogToFile(string message)
			{
				if (!(LogFilename == ""))
				{
					try
					{
						TextWriter textWriter = new StreamWriter(LogFilename, append: true);
						try
						{
							textWriter.WriteLine(message);
						}
						finally
						{
							textWriter.Close();
						}
					}
					catch (Exception ex)
					{
						base.OnLog("Failed logging to File. " + Environment.NewLine + ex.Message);
					}
				}
			}

			/// <summary>
			/// Skips Viewer installs. For other installs it throws when OriginalDatabase (used as
			/// the MSI path) or AssemblyPath is empty, or when DBLocation is missing from the
			/// config file. The relative-paths action normally writes DBLocation.
			/// </summary>
			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					string value = GetValue<string>(state, SERVER_TYPE);
					if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
					{
						return false;
					}
					if (GetValue<string>(state, Properties.OriginalDatabase).Length == 0)
					{
						throw new InvalidOperationException("OriginalDatabase not properly set");
					}
					if (GetValue<string>(state, Properties.AssemblyPath).Length == 0)
					{
						throw new InvalidOperationException("AssemblyPath not properly set");
					}
					string configFile = GetConfigFile(state);
					if (OpenConfigFile(configFile).AppSettings.Settings[SETTING_DB_LOCATION] == null)
					{
						throw new InvalidOperationException("DBLocation not available in app.config");
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Derives all working paths from AssemblyPath. For C:\App\svc.exe they become
			/// C:\App\Data\MLGDB.mdf, C:\App\Data\MLGDB_log.ldf, C:\App\Backup\MLGDB.bak,
			/// C:\App\Backup\MLGDB_success.bak and a copy of the MSI under C:\App\Backup.
			/// </summary>
			protected sealed override void OnExecute(IDictionary state)
			{
				ConfigurationFileLocation = GetConfigFile(state);
				Configuration = OpenConfigFile(ConfigurationFileLocation);
				MsiPath = GetValue<string>(state, Properties.OriginalDatabase);
				AssemblyPath = GetValue<string>(state, Properties.AssemblyPath);
				AssemblyFolder = Path.GetDirectoryName(AssemblyPath);
				DataFolder = Path.Combine(AssemblyFolder, PATH_DATA);
				DataDbLocation = Path.Combine(DataFolder, MLG_DATABASE_MDF);
				DataLogLocation = Path.Combine(DataFolder, MLG_DATABASE_LDF);
				BackupFolder = Path.Combine(AssemblyFolder, PATH_BACKUP);
				BackupDbBackupLocation = Path.Combine(BackupFolder, MLG_DATABASE_BAK);
				BackupDbBackupSuccessLocation = Path.Combine(BackupFolder, MLG_DATABASE_SUCCESS_BAK);
				BackupMsiLocation = Path.Combine(BackupFolder, FILENAME_MSI);
				XmlDocument xmlDocument = new XmlDocument();
				// A null XmlResolver stops the loader from fetching external DTDs or entities
				// referenced by the deploy agent config.
				xmlDocument.XmlResolver = null;
				LogFilename = "";
				PromptCleanDatabase = false;
				try
				{
					// The deploy agent config is looked up two levels above the MSI folder. For
					// example, C:\D\a\b\setup.msi gives C:\D\DeployAgent.exe.config. A missing
					// file or attribute throws, lands in the catch below and leaves the empty and
					// false defaults.
					xmlDocument.Load(Path.Combine(Directory.GetParent(Directory.GetParent(Path.GetDirectoryName(MsiPath)).FullName).FullName, "DeployAgent.exe.config"));
					foreach (XmlNode selectNode in xmlDocument.SelectNodes("/configuration/loggingConfiguration/listeners/add"))
					{
						if (selectNode.Attributes["name"].Value == "Deploy File Trace Listener")
						{
							LogFilename = selectNode.Attributes["fileName"].Value;
							Log("filename for logging found: {0}", LogFilename);
							break;
						}
					}
					foreach (XmlNode selectNode2 in xmlDocument.SelectNodes("/configuration/appSettings/add"))
					{
						if (selectNode2.Attributes["key"].Value == "PromptCleanDatabase")
						{
							// Only the exact text "1" turns the clean-database prompt on. Any
							// other value, including "true", leaves it off.
							PromptCleanDatabase = selectNode2.Attributes["value"].Value == "1";
							Log("PromptCleanDatabase value: {0}", PromptCleanDatabase.ToString());
							break;
						}
					}
				}
				catch (Exception ex)
				{
					Log("failure reading properties from DeployAgent.exe.config: {0}", ex.Message);
				}
				// For "C:\Logs\deploy.log" this gives "C:\Logs\deploy_Service.log". An empty name
				// stays empty, so file logging remains off.
				LogFilename = LogFilename.Replace(".log", "_Service.log");
				_logFileProbed = true;
				Log("filename for logging edited: {0}", LogFilename);
				LogToFile("Started session at: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
				if (!Directory.Exists(DataFolder))
				{
					FolderUtils.TryCreatePath(DataFolder);
				}
				if (!Directory.Exists(BackupFolder))
				{
					FolderUtils.TryCreatePath(BackupFolder);
				}
				SqlHost = Configuration.AppSettings.Settings[SETTING_DB_LOCATION].Value;
				// The application catalog is reached with a SQL login, while master is reached
				// with the Windows identity running the installer. Existence checks and drops
				// therefore depend on that identity's rights.
				ConnectionString = $"Data Source={SqlHost};Initial Catalog=MLGDB;Persist Security Info=True;User ID=mlgdb_user;Password='<database-password>'";
				MasterConnectionString = $"Data Source={SqlHost};Initial Catalog=master;Integrated Security=True";
				Log("User account: {0}", WindowsIdentity.GetCurrent().Name);
				// The order matters. A leftover MLGDB.bak means an earlier update did not finish,
				// and both the clean prompt and the restoration step look for it.
				// EnsureDbBackupCleaned runs after the compatibility step so that a backup made
				// during a successful upgrade is renamed to _success.bak and is not mistaken for a
				// failure next time.
				EnsureAuthenticationRegistrySettings();
				EnsureIdentityIsSqlAdmin();
				EnsureUserCanCleanDb();
				EnsureDbExists();
				EnsureDbRestoration();
				EnsureDbCompatibility();
				EnsureDbBackupCleaned();
				EnsureSelfBackup();
			}

			/// <summary>
			/// Runs only when PromptCleanDatabase is set and a database or a leftover backup
			/// exists. The message depends on which exists: both means a failed update, only the
			/// database means an existing install, and only the backup means a failed creation.
			/// Answering No changes nothing.
			/// </summary>
			private void EnsureUserCanCleanDb()
			{
				if (PromptCleanDatabase)
				{
					Log("PromptCleanDatabase flag set to 1");
					bool databaseExists = EngineHelper.DatabaseExists(MLG_DATABASE, MasterConnectionString);
					bool backupExists = new FileInfo(BackupDbBackupLocation).Exists;
					if (databaseExists || backupExists)
					{
						Log("There is a database available or a previous installation failed.");
						string message = null;
						if (databaseExists && backupExists)
						{
							message = "Updating the database failed during previous installation.";
						}
						else if (databaseExists)
						{
							message = "There is already a database available.";
						}
						else if (backupExists)
						{
							message = "Creating the database failed during previous installation.";
						}
						message += " Do you wish to clean the database?";
						if (Prompt.Popup(message, "Database management", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
						{
							Log("The user opted for cleaning the database.");
							try
							{
								if (backupExists)
								{
									DeleteFile(BackupDbBackupLocation);
								}
								// The backup file is removed before the drop, so the later
								// restoration step finds nothing to restore. Any failure here
								// aborts the action.
								EnsureDbDeleted();
							}
							catch (Exception ex)
							{
								Log("failure cleaning database: {0}", ex.Message);
								throw new InvalidOperationException("failure cleaning database: " + ex.Message, ex);
							}
						}
					}
				}
			}

			/// <summary>
			/// Before EnsureDbExists deletes stray .mdf or .ldf files that the server no longer
			/// lists, this copies them into Data\CorruptBackup. Each copy is attempted separately,
			/// so one failure does not prevent the other.
			/// </summary>
			private void EnsureCorruptDbBackup()
			{
				if (File.Exists(DataDbLocation) || File.Exists(DataLogLocation))
				{
					Prompt.Popup("Database is corrupted, a new database will be created. Please contact Cynerix to retreive the corrupted data.", "Database management", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					string corruptBackupFolder = Path.Combine(DataFolder, "CorruptBackup");
					string corruptDbLocation = Path.Combine(corruptBackupFolder, MLG_DATABASE_MDF);
					string corruptLogLocation = Path.Combine(corruptBackupFolder, MLG_DATABASE_LDF);
					FolderUtils.TryCreatePath(corruptBackupFolder);
					if (Directory.Exists(corruptBackupFolder))
					{
						Log("Creating backup of corrupted database files");
						if (File.Exists(DataDbLocation))
						{
							try
							{
								Log("Creating backup of corrupted database file");
								File.Copy(DataDbLocation, corruptDbLocation, overwrite: true);
							}
							catch (Exception ex)
							{
								Log("Failed creating backup of corrupted database file with message: " + ex.Message);
							}
						}
						if (File.Exists(DataLogLocation))
						{
							try
							{
								Log("Creating backup of corrupted database log file");
								File.Copy(DataLogLocation, corruptLogLocation, overwrite: true);
							}
							catch (Exception ex)
							{
								Log("Failed creating backup of corrupted database log file with message: " + ex.Message);
							}
						}
					}
					else
					{
						Log("Unable to create directory to save backup of corrupted database files");
					}
				}
			}

			/// <summary>
			/// Handles three cases. If the database is missing from master, its files are cleared
			/// and it is rebuilt from four scripts. If master lists it but either file is missing
			/// on disk, it is dropped and this method runs again, now taking the first branch.
			/// Otherwise nothing changes.
			/// </summary>
			private void EnsureDbExists()
			{
				Log("Checking master database for {0} ..", MLG_DATABASE);
				if (!EngineHelper.DatabaseExists(MLG_DATABASE, MasterConnectionString))
				{
					EnsureCorruptDbBackup();
					DeleteFile(DataDbLocation);
					DeleteFile(DataLogLocation);
					string createDatabaseScript = EngineHelper.CreateTempScript("CreateDatabaseAndUser.sql");
					string createTableScript = EngineHelper.CreateTempScript("CreateTable.sql");
					string initialDataScript = EngineHelper.CreateTempScript("InitialData.sql");
					string initialDataTelegramsScript = EngineHelper.CreateTempScript("InitialDataTelegrams.sql");
					Log("{0} is not available. Creating database ..", MLG_DATABASE);
					try
					{
						// The scripts run in order, because tables and data need the database and
						// user created by the first. sqlcmd is given only a server and an input
						// file, and any non-zero exit code aborts the sequence.
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{createDatabaseScript}\"");
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{createTableScript}\"");
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{initialDataScript}\"");
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{initialDataTelegramsScript}\"");
						Log("Database created");
					}
					catch (Exception ex)
					{
						Log("failure creating database: {0}", ex.Message);
						throw new InvalidOperationException("failure creating database: " + ex.Message, ex);
					}
					finally
					{
						DeleteFile(createDatabaseScript);
						DeleteFile(createTableScript);
						DeleteFile(initialDataScript);
						DeleteFile(initialDataTelegramsScript);
					}
					// A successful sqlcmd exit is not taken as proof that the database exists, so
					// master is checked again.
					if (!EngineHelper.DatabaseExists(MLG_DATABASE, MasterConnectionString))
					{
						throw new InvalidOperationException($"{MLG_DATABASE} did not get properly created");
					}
				}
				else if (!File.Exists(DataDbLocation) || !File.Exists(DataLogLocation))
				{
					Log("{0} is available in master, but the database file or its log file could not be located.", MLG_DATABASE);
					Prompt.Popup("Database is corrupted, a new database will be created. All data will be lost.", "Database management", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					EnsureDbDeleted();
					EnsureDbExists();
				}
				else
				{
					Log("{0} is available in master and the database exists on disk", MLG_DATABASE);
				}
			}

			/// <summary>
			/// Acts only when MLGDB.bak exists. Cancel aborts the install. No drops the database,
			/// renames the backup to _success.bak and creates a fresh database. Yes runs the
			/// restore script and then renames the backup the same way.
			/// </summary>
			private void EnsureDbRestoration()
			{
				if (File.Exists(BackupDbBackupLocation))
				{
					Log("A database backup script is found. This means a previous installation failed during update of the database.");
					DialogResult dialogResult = Prompt.Popup("A previous installation failed during update of the database. Before continueing installation, the database must be restored. Do you wish to restore the database ? Press Yes to restore, No to create a new database or Cancel to abort installation.", "Database warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
					if (dialogResult == DialogResult.Cancel)
					{
						Log("The user opted for aborting the installation.");
						throw new InvalidOperationException("user aborted installation");
					}
					if (dialogResult == DialogResult.No)
					{
						Log("The user opted not to restore the database, instead to create a new database.");
						EnsureDbDeleted();
						EnsureDbBackupCleaned();
						EnsureDbExists();
						return;
					}
					string sqlScriptFile = EngineHelper.CreateTempScript("RestoreDatabase.sql");
					Log("Restoring database ..");
					try
					{
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{sqlScriptFile}\"");
						Log("Database restored");
						EnsureDbBackupCleaned();
						// Clears the connection pool so that the version check that follows opens
						// new connections instead of reusing ones from before the restore.
						SqlConnection.ClearPool(new SqlConnection(ConnectionString));
					}
					catch (Exception ex)
					{
						Log("failure restoring database: {0}", ex.Message);
						throw new InvalidOperationException("failure restoring database: " + ex.Message, ex);
					}
					finally
					{
						DeleteFile(sqlScriptFile);
					}
				}
			}

			/// <summary>
			/// Compares the database version with the engine version after padding both to four
			/// parts, then upgrades or downgrades as needed. It then re-reads both versions and
			/// throws unless they now compare equal, which also covers a comparison result that
			/// matches no case.
			/// </summary>
			private void EnsureDbCompatibility()
			{
				Log("Checking database and software compatibility ..");
				Version dbVersion = EngineHelper.GetDbVersion(ConnectionString);
				Version engineVersion = EngineHelper.GetEngineVersion();
				Log("Database version = {0}", dbVersion.ToString());
				Log("Engine version = {0}", engineVersion.ToString());
				switch (CompareVersion(dbVersion, engineVersion))
				{
				case -1:
					EnsureDbUpgraded();
					break;
				case 1:
					EnsureDbDowngraded();
					break;
				case 0:
					Log("The database and software are compatible.");
					break;
				}
				dbVersion = EngineHelper.GetDbVersion(ConnectionString);
				engineVersion = EngineHelper.GetEngineVersion();
				if (CompareVersion(dbVersion, engineVersion) != 0)
				{
					throw new InvalidOperationException($"Database not compliant with software: Engine = {engineVersion}, Database = {dbVersion}");
				}
			}

			/// <summary>
			/// A backup is taken before upgrading. If the upgrade fails, MLGDB.bak remains, and the
			/// next run offers to restore from it.
			/// </summary>
			private void EnsureDbUpgraded()
			{
				EnsureDbBackup();
				try
				{
					Log("Upgrading database ..");
					EngineHelper.UpdateDatabaseExt(ConnectionString, SqlHost, Assembly.GetAssembly(typeof(EngineHelper)), Log);
					Log("Database upgraded.");
				}
				catch (Exception ex)
				{
					Log("Failure upgrading database: " + ex.Message);
					throw new InvalidOperationException("Failure upgrading database: " + ex.Message, ex);
				}
			}

			/// <summary>
			/// Downgrading means recreating the database empty, so anything but Yes aborts. After
			/// confirmation it backs up, drops, recreates, and repeats the compatibility check
			/// against the new database.
			/// </summary>
			private void EnsureDbDowngraded()
			{
				if (Prompt.Popup("The software is not forward-compliant to the database. A downgrade of the database or an upgrade of the software is required. This installation can only downgrade the database. However, all your data will be lost. Do you wish to downgrade the database ? Press No or Cancel to keep your data, but installation will fail.", "Database warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) != DialogResult.Yes)
				{
					Log("The user opted for aborting the installation.");
					throw new InvalidOperationException("The user aborted installation. Run a more recent installation of the software if you don't want to lose data.");
				}
				EnsureDbBackup();
				EnsureDbDeleted();
				EnsureDbExists();
				EnsureDbCompatibility();
			}

			/// <summary>
			/// Backs up only when no MLGDB.bak exists yet, so an older backup from an unfinished
			/// run is kept. Afterwards it expects the backup script to have written that exact path
			/// and throws if the file is absent.
			/// </summary>
			private void EnsureDbBackup()
			{
				if (!File.Exists(BackupDbBackupLocation))
				{
					string sqlScriptFile = EngineHelper.CreateTempScript("BackupDatabase.sql");
					Log("Creating database backup ..");
					try
					{
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{sqlScriptFile}\"");
						Log("Database backup created");
					}
					catch (Exception ex)
					{
						Log("failure creating database backup: {0}", ex.Message);
						throw new InvalidOperationException("failure creating database backup: " + ex.Message, ex);
					}
					finally
					{
						DeleteFile(sqlScriptFile);
					}
					if (!File.Exists(BackupDbBackupLocation))
					{
						throw new FileNotFoundException($"Backup script not found: {BackupDbBackupLocation}");
					}
				}
			}

			/// <summary>
			/// Moves MLGDB.bak to MLGDB_success.bak, replacing any earlier success copy. Errors are
			/// only logged, so a failed rename does not stop the install.
			/// </summary>
			private void EnsureDbBackupCleaned()
			{
				try
				{
					if (new FileInfo(BackupDbBackupLocation).Exists)
					{
						if (new FileInfo(BackupDbBackupSuccessLocation).Exists)
						{
							DeleteFile(BackupDbBackupSuccessLocation);
						}
						File.Move(BackupDbBackupLocation, BackupDbBackupSuccessLocation);
					}
				}
				catch (Exception ex)
				{
					Log("EnsureDbBackupCleaned Failed: {0}", ex.Message);
				}
			}

			/// <summary>
			/// Drops the database only if master lists it, checks that the drop took effect, and
			/// then deletes the data and log files, which may remain on disk.
			/// </summary>
			private void EnsureDbDeleted()
			{
				if (EngineHelper.DatabaseExists(MLG_DATABASE, MasterConnectionString))
				{
					string sqlScriptFile = EngineHelper.CreateTempScript("DropDatabaseAndUser.sql");
					Log("Dropping database ..");
					try
					{
						MonitorProcess("sqlcmd.exe", $"-S \"{SqlHost}\" -i \"{sqlScriptFile}\"");
						Log("Database dropped");
					}
					catch (Exception ex)
					{
						Log("failure dropping database: {0}", ex.Message);
						throw new InvalidOperationException("failure dropping database: " + ex.Message, ex);
					}
					finally
					{
						DeleteFile(sqlScriptFile);
					}
					if (EngineHelper.DatabaseExists(MLG_DATABASE, MasterConnectionString))
					{
						throw new InvalidOperationException($"{MLG_DATABASE} did not get properly dropped");
					}
					DeleteFile(DataDbLocation);
					DeleteFile(DataLogLocation);
				}
			}

			private void EnsureIdentityIsSqlAdmin()
			{
			}

			/// <summary>
			/// Keeps one copy of the running MSI in the Backup folder. The read-only flag is
			/// cleared first because File.Delete refuses read-only files. The new copy is made
			/// without overwrite, which is why the old copy is removed beforehand.
			/// </summary>
			private void EnsureSelfBackup()
			{
				if (File.Exists(BackupMsiLocation))
				{
					if (new FileInfo(BackupMsiLocation).IsReadOnly)
					{
						new FileInfo(BackupMsiLocation).IsReadOnly = false;
					}
					File.Delete(BackupMsiLocation);
					Log("MSI of previous version deleted: {0}", BackupMsiLocation);
				}
				File.Copy(MsiPath, BackupMsiLocation);
				Log("MSI backup created: FROM {0} ; TO {1}", MsiPath, BackupMsiLocation);
			}

			/// <summary>
			/// Sets the LoginMode value to 2 under the default-instance MSSQLServer key. A missing
			/// key makes OpenSubKey return null, so nothing is written and the success line is
			/// still logged. Failures are logged but not rethrown.
			/// </summary>
			private void EnsureAuthenticationRegistrySettings()
			{
				RegistryKey registryKey = null;
				try
				{
					Log("Editing HKEY_LOCALMACHINE\\Software\\Microsoft\\MSSQLServer\\MSSQLServer#LoginMode=2");
					registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\MSSQLServer\\MSSQLServer", writable: true);
					registryKey?.SetValue("LoginMode", 2, RegistryValueKind.DWord);
					Log("Registry key edited.");
				}
				catch (Exception ex)
				{
					Log("Failure editing registry key: " + ex.Message);
				}
				finally
				{
					registryKey?.Close();
				}
			}

			/// <summary>
			/// Streams each line of standard output into the log while the process runs, then reads
			/// all of standard error. A non-zero exit code is raised as a Win32Exception that
			/// carries the exit code and the stderr text, and the callers wrap that exception.
			/// </summary>
			private void MonitorProcess(string command, string args)
			{
				Log("Executing {0} with {1}", command, args);
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo = new ProcessStartInfo(command);
				process.StartInfo.Arguments = args;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.Verb = "runas";
				process.Start();
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
				{
					Log(line);
				}
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				int exitCode = process.ExitCode;
				if (exitCode != 0)
				{
					throw new System.ComponentModel.Win32Exception(exitCode, error);
				}
			}

			/// <summary>
			/// Returns true both when the file was deleted and when it did not exist. It returns
			/// false on any exception instead of throwing.
			/// </summary>
			private bool DeleteFile(string file)
			{
				try
				{
					FileInfo fileInfo = new FileInfo(file);
					if (fileInfo.IsReadOnly)
					{
						fileInfo.IsReadOnly = false;
					}
					if (fileInfo.Exists)
					{
						fileInfo.Delete();
					}
					return true;
				}
				catch
				{
					return false;
				}
			}

			private int CompareVersion(Version x, Version y)
			{
				return NormalizeVersion(x).CompareTo(NormalizeVersion(y));
			}

			private Version NormalizeVersion(Version value)
			{
				string str = value.ToString();
				switch (CountCharacterOccurence(str, '.'))
				{
				case 0:
					str += ".0.0.0";
					break;
				case 1:
					str += ".0.0";
					break;
				case 2:
					str += ".0";
					break;
				}
				return new Version(str);
			}

			private static int CountCharacterOccurence(string value, char character)
			{
				int count = 0;
				if (value != null)
				{
					for (int i = 0; i < value.Length; i++)
					{
						if (value[i] == character)
						{
							count++;
						}
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Starts the installed service during commit for non-Viewer installs, but only if the
		/// service is currently in the Stopped state.
		/// </summary>
		private sealed class PrivateCustomActionRunService : CustomActionServiceInstallerAware
		{
			public PrivateCustomActionRunService(Installer installer, ServiceInstaller serviceInstaller)
				: base(installer, serviceInstaller, "PrivateRunService", "Runs a service.", critical: false)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				string value = GetValue<string>(state, SERVER_TYPE);
				if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
				{
					return false;
				}
				// Any state other than Stopped, such as Running or StartPending, throws instead of
				// returning false. The base check runs only after this state test.
				ServiceController serviceController = new ServiceController(base.ServiceInstaller.ServiceName);
				ServiceControllerStatus status = serviceController.Status;
				if (status != ServiceControllerStatus.Stopped)
				{
					throw new InvalidOperationException($"Unable to start service because it is not in the 'stopped' state: {base.ServiceInstaller.ServiceName} [state = {status.ToString()}]");
				}
				return base.OnShouldExecute(state);
			}

			protected sealed override void OnExecute(IDictionary state)
			{
				ServiceController serviceController = new ServiceController(base.ServiceInstaller.ServiceName);
				serviceController.Start();
			}
		}

		/// <summary>
		/// Applies the base firewall action unchanged, except that Viewer installs skip it.
		/// </summary>
		private sealed class PrivateCustomActionAllowFirewallServicePorts : CustomActionAllowFirewallServicePorts
		{
			public PrivateCustomActionAllowFirewallServicePorts(Installer installer)
				: base(installer)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					string value = GetValue<string>(state, SERVER_TYPE);
					if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Same Viewer exclusion as the service-port wrapper, applied to the remote desktop
		/// firewall rule.
		/// </summary>
		private sealed class PrivateCustomActionAllowFirewallRemoteDesktop : CustomActionAllowFirewallRemoteDesktop
		{
			public PrivateCustomActionAllowFirewallRemoteDesktop(Installer installer)
				: base(installer)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					string value = GetValue<string>(state, SERVER_TYPE);
					if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Same Viewer exclusion again, applied to the executable firewall rule.
		/// </summary>
		private sealed class PrivateCustomActionAllowFirewallExecutable : CustomActionAllowFirewallExecutable
		{
			public PrivateCustomActionAllowFirewallExecutable(Installer installer)
				: base(installer)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					string value = GetValue<string>(state, SERVER_TYPE);
					if (value.Length > 0 && SERVER_TYPE_VIEWER.ToLower().Equals(value.ToLower()))
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// For every install type, creates the assembly folder and its Log subfolder and grants the
		/// world SID full control, inherited by their files and subfolders.
		/// </summary>
		private sealed class PrivateCustomActionAuthorizeFolders : CustomAction
		{
			public PrivateCustomActionAuthorizeFolders(Installer installer)
				: base(installer, "PrivateAuthorizeFolders", "Configures folders", critical: false)
			{
			}

			protected sealed override bool OnShouldExecute(IDictionary state)
			{
				if (base.OnShouldExecute(state))
				{
					if (GetValue<string>(state, Properties.AssemblyPath).Length == 0)
					{
						throw new InvalidOperationException("AssemblyPath not properly set");
					}
					return true;
				}
				return false;
			}

			protected override void OnExecute(IDictionary state)
			{
				string directoryName = Path.GetDirectoryName(GetValue<string>(state, Properties.AssemblyPath));
				string[] folders = new string[2]
				{
					directoryName,
					Path.Combine(directoryName, "Log")
				};
				foreach (string folder in folders)
				{
					ConfigureFolder(folder);
				}
			}

			/// <summary>
			/// Each folder is handled in its own try block, so a failure on the first folder is
			/// logged and the Log subfolder is still attempted.
			/// </summary>
			private void ConfigureFolder(string folder)
			{
				try
				{
					CreateFolder(folder);
					ConfigureFolderFullControlGuests(folder);
				}
				catch (Exception ex)
				{
					Log("failure configuring folder: " + ex);
				}
			}

			/// <summary>
			/// Walks up to the drive root before creating anything, so missing parents are created
			/// top-down. For C:\App\Log the root "C:\" trims to "C:". The recursion stops at C:\,
			/// then creates C:\App and then C:\App\Log if they are missing.
			/// </summary>
			public static void CreateFolder(string folder)
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(folder);
				string root = Path.GetPathRoot(directoryInfo.FullName);
				if (root != null)
				{
					root = root.TrimEnd('\\');
				}
				if (!directoryInfo.FullName.TrimEnd('\\').Equals(root))
				{
					CreateFolder(Directory.GetParent(directoryInfo.FullName).FullName);
					if (!directoryInfo.Exists)
					{
						directoryInfo.Create();
					}
				}
			}

			/// <summary>
			/// AddAccessRule adds to the folder's existing access list rather than replacing it,
			/// and SetAccessControl writes the combined list back.
			/// </summary>
			public static void ConfigureFolderFullControlGuests(string folder)
			{
				DirectorySecurity accessControl = Directory.GetAccessControl(folder);
				SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				accessControl.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
				Directory.SetAccessControl(folder, accessControl);
			}
		}

		/// <summary>
		/// State key, with the value that marks a Viewer install. All Viewer checks compare against
		/// this value ignoring case.
		/// </summary>
		internal const string SERVER_TYPE = "ServerType";

		internal const string SERVER_TYPE_VIEWER = "Viewer";

		private static readonly string _serviceName = "MLGService";

		private static readonly string _serviceDescription = "Multilab Global Service";

		private static readonly string _installerName = "MLGService Installer";

		/// <summary>
		/// Both installers are created in the constructor. ProcessWinServiceInterop may later
		/// detach them for Viewer installs.
		/// </summary>
		private ServiceProcessInstaller _process;

		private ServiceInstaller _service;

		public sealed override string Name => _installerName;

		/// <summary>
		/// Order carries dependencies. The relative-paths action writes DBLocation, which the
		/// database action's OnShouldExecute requires, and the presets action can overwrite LogDir
		/// after it. The service-start action is registered last in the commit list, after the two
		/// product configuration actions.
		/// </summary>
		protected sealed override void OnRegisterCustomActions()
		{
			base.OnRegisterCustomActions();
			_actionsBeforeInstall.Add(new Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.CustomActionConfigureServiceDisplayName(this, _service));
			_actionsAfterInstall.Add(new PrivateCustomActionConfigureRelativePaths(this));
			_actionsAfterInstall.Add(new PrivateCustomActionConfigureApplicationPresets(this));
			_actionsAfterInstall.Add(new PrivateCustomActionConfigureDatabase(this));
			_actionsAfterInstall.Add(new PrivateCustomActionConfigureHttpPermissions(this));
			_actionsAfterInstall.Add(new PrivateCustomActionAllowFirewallServicePorts(this));
			_actionsAfterInstall.Add(new PrivateCustomActionAllowFirewallRemoteDesktop(this));
			_actionsAfterInstall.Add(new PrivateCustomActionAllowFirewallExecutable(this));
			_actionsAfterInstall.Add(new PrivateCustomActionAuthorizeFolders(this));
			_actionsCommitted.Add(new Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.CustomActionConfigureProductDisplayName(this));
			_actionsCommitted.Add(new Cynerix.MultilabGlobal.Service.General.Deployment.CustomActions.CustomActionConfigureProductInstallLocation(this));
			_actionsCommitted.Add(new PrivateCustomActionRunService(this, _service));
		}

		/// <summary>
		/// The process installer must exist before InitializeServiceInstaller adds it to
		/// Installers, and _service must exist before OnRegisterCustomActions passes it to the
		/// actions.
		/// </summary>
		public ProjectInstaller()
		{
			InitializeServiceProcessInstaller();
			InitializeServiceInstaller();
			OnRegisterCustomActions();
		}

		/// <summary>
		/// Registers the service with the same service name and display name, automatic start, and
		/// two services that must be running first. The process installer is added ahead of the
		/// service installer.
		/// </summary>
		private void InitializeServiceInstaller()
		{
			_service = new ServiceInstaller();
			_service.StartType = ServiceStartMode.Automatic;
			_service.ServiceName = _serviceName;
			_service.DisplayName = _serviceName;
			_service.Description = _serviceDescription;
			base.Installers.Add(_process);
			base.Installers.Add(_service);
			_service.ServicesDependedOn = new string[2]
			{
				"TwinCAT System Service",
				"MSSQL$SQLEXPRESS"
			};
		}

		/// <summary>
		/// Runs the service under the local account named here; the ".\" prefix refers to the local
		/// machine.
		/// </summary>
		private void InitializeServiceProcessInstaller()
		{
			_process = new ServiceProcessInstaller();
			_process.Account = ServiceAccount.User;
			_process.Username = ".\\ServiceAccount";
			_process.Password = "<service-account-password>";
		}

		/// <summary>
		/// For Viewer installs, detaches the service process and service installers so that no
		/// Windows service is installed, rolled back, committed or removed. The Contains checks
		/// make repeated calls across phases harmless, and a missing or empty ServerType leaves
		/// both installers in place.
		/// </summary>
		private void ProcessWinServiceInterop(IDictionary cache)
		{
			if (GetValue<string>(cache, SERVER_TYPE).ToLower().Equals(SERVER_TYPE_VIEWER.ToLower()))
			{
				if (base.Installers.Contains(_process))
				{
					base.Installers.Remove(_process);
				}
				if (base.Installers.Contains(_service))
				{
					base.Installers.Remove(_service);
				}
			}
		}

		/// <summary>
		/// The detaching step must run before the base phase so that the child installers are gone
		/// before the base processes them. The same pattern is repeated for rollback, commit and
		/// uninstall.
		/// </summary>
		protected override void OnInstall(IDictionary cache)
		{
			ProcessWinServiceInterop(cache);
			base.OnInstall(cache);
		}

		protected override void OnRollback(IDictionary cache)
		{
			ProcessWinServiceInterop(cache);
			base.OnRollback(cache);
		}

		protected override void OnCommit(IDictionary cache)
		{
			ProcessWinServiceInterop(cache);
			base.OnCommit(cache);
		}

		protected override void OnUninstall(IDictionary cache)
		{
			ProcessWinServiceInterop(cache);
			base.OnUninstall(cache);
		}

		/// <summary>
		/// Stores ConfigFile as AssemblyPath plus ".config", for example C:\App\svc.exe.config. A
		/// missing ServerType parameter is stored as an empty string, which every Viewer check
		/// treats as a non-Viewer install.
		/// </summary>
		protected sealed override void CacheParameters(StringDictionary parameters, IDictionary cache)
		{
			base.CacheParameters(parameters, cache);
			SaveValue(cache, "ConfigFile", GetParameterValue(parameters, Properties.AssemblyPath) + ".config");
			try
			{
				SaveValue(cache, SERVER_TYPE, GetParameterValue(parameters, SERVER_TYPE));
			}
			catch (KeyNotFoundException)
			{
				SaveValue(cache, SERVER_TYPE, string.Empty);
			}
		}
	}
}
