/*
 * Gathers machine-wide facts for the agent as static properties on a class that cannot be
 * instantiated, and flattens them into a name/value StringDictionary through GetProperties. The
 * facts cover special folder paths, machine-level environment variables, and processor, OS and
 * drive details. Most properties read a variable with throwOnMissingVariable set to true, so an
 * absent value raises KeyNotFoundException. The property's own bare catch then turns that into a
 * fallback: another lookup, a framework value, an empty string, an empty array or zero. Nothing is
 * cached, so every read queries the environment again.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DeployAgent.Utils
{
    /// <summary>
    /// Holds only static members, and the private constructor below keeps callers from creating
    /// instances of it.
    /// </summary>
    public sealed class SystemInfo
    {
        private SystemInfo()
        {
        }

        /// <summary>
        /// Retrieves the path to the specified system folder. 
        /// </summary>
        /// <param name="flag"> The folder to retrieve.
        /// </param>
        /// <returns> Path to the specified folder.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetFolder(SpecialFolders flag)
        {
            // Passes the enum straight to FolderHelper, which decides what this returns or throws.
            // The folder properties below wrap each call in a catch, so a failure there becomes a
            // fallback value instead of an exception.
            return FolderHelper.GetFolder(flag);
        }

        /// <summary>
        /// Retrieves the path to the specified system folder. 
        /// </summary>
        /// <param name="flag"> The folder to retrieve.
        /// </param>
        /// <returns> Path to the specified folder.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetFolder(Environment.SpecialFolder flag)
        {
            // Environment.GetFolderPath returns an empty string rather than throwing when the
            // folder does not exist on the machine, so a catch-based fallback in a caller does not
            // run in that case. It throws ArgumentException for a value outside the enum.
            return Environment.GetFolderPath(flag);
        }

        /// <summary>
        /// Retrieves all environment variables. 
        /// </summary>
        /// <returns> A dictionary with the names and values of the environment variables.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static StringDictionary GetEnvironmentVariables()
        {
            // Environment.GetEnvironmentVariables returns a non-generic IDictionary for the
            // current process. It is handed whole to the StringDictionary constructor, and that
            // type decides how keys and values are stored.
            var variables = Environment.GetEnvironmentVariables();
            return new StringDictionary(variables);
        }

        /// <summary>
        /// Retrieves all environment variables of the specified target. 
        /// </summary>
        /// <returns> A dictionary with the names and values of the environment variables.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static StringDictionary GetEnvironmentVariables(EnvironmentVariableTarget target)
        {
            // Same as the parameterless overload but scoped to the Process, User or Machine store.
            // An undefined target value makes Environment throw ArgumentException.
            var variables = Environment.GetEnvironmentVariables(target);
            return new StringDictionary(variables);
        }

        /// <summary>
        /// Retrieves information about the specified environment setting. 
        /// </summary>
        /// <param name="variable">environment variable
        /// </param>
        /// <returns>System information for the specified environment setting.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetEnvironmentVariable(string variable)
        {
            // Delegates with throwOnMissingVariable false, so an unset variable comes back as null
            // rather than as an exception.
            return GetEnvironmentVariable(variable, false);
        }

        /// <summary>
        /// Retrieves information about the specified environment setting. 
        /// </summary>
        /// <param name="variable">environment variable
        /// </param>
        /// <returns>System information for the specified environment setting.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetEnvironmentVariable(string variable, bool throwOnMissingVariable)
        {
            // A null name makes Environment throw ArgumentNullException before the missing-value
            // check is reached, whatever the flag says.
            string value = Environment.GetEnvironmentVariable(variable);
            if (value == null)
            {
                // Only a null result counts as missing, and with the flag false that null is
                // returned unchanged. Example: with FOO unset and the flag true, the call throws
                // KeyNotFoundException with the message "no environment variable found with key
                // FOO".
                if (throwOnMissingVariable)
                {
                    throw new System.Collections.Generic.KeyNotFoundException("no environment variable found with key " + variable);
                }
            }
            return value;
        }

        /// <summary>
        /// Retrieves information about the specified environment variable. 
        /// </summary>
        /// <param name="variable">environment variable
        /// </param>
        /// <param name="target">target</param>
        /// <returns>System information for the specified environment variable.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target)
        {
            // Same lookup against an explicit store with throwing disabled, so a missing variable
            // returns null.
            return GetEnvironmentVariable(variable, target, false);
        }

        /// <summary>
        /// Retrieves information about the specified environment variable. 
        /// </summary>
        /// <param name="variable">environment variable
        /// </param>
        /// <param name="target">target</param>
        /// <returns>System information for the specified environment variable.
        /// </returns>
        [System.Diagnostics.DebuggerHidden]
        public static string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target, bool throwOnMissingVariable)
        {
            // With target Machine this reads the machine-wide store rather than this process's
            // environment block. Values set only for the current process or user are therefore not
            // seen.
            string value = Environment.GetEnvironmentVariable(variable, target);
            if (value == null)
            {
                // The property getters below pass true, which routes a missing variable into their
                // catch block and its fallback. With false they would receive null, and their
                // Split or Int32.Parse calls would then fail on it instead.
                if (throwOnMissingVariable)
                {
                    throw new System.Collections.Generic.KeyNotFoundException("no environment variable found with key " + variable);
                }
            }
            return value;
        }

        /// <summary>
        /// Builds a new dictionary by reading each listed property once, in list order, and uses
        /// the property's own name as each key. Most properties catch their own failures. Tick
        /// count, endianness, newline, platform identifier and platform version make plain
        /// framework calls with no catch. Numeric, boolean and enum values are stored through their
        /// own ToString.
        /// </summary>
        public static StringDictionary GetProperties()
        {
            return new StringDictionary
            {
                { "BitBucketFolder", BitBucketFolder },
                { "ClassPath", ToString(ClassPath) },
                { "CommandLocation", CommandLocation },
                { "CommonAdminToolsFolder", CommonAdminToolsFolder },
                { "CommonAltStartupFolder", CommonAltStartupFolder },
                { "CommonAppDataFolder", CommonAppDataFolder },
                { "CommonDesktopFolder", CommonDesktopFolder },
                { "CommonDocumentsFolder", CommonDocumentsFolder },
                { "CommonFavoritesFolder", CommonFavoritesFolder },
                { "CommonMusicFolder", CommonMusicFolder },
                { "CommonOEMLinksFolder", CommonOEMLinksFolder },
                { "CommonPicturesFolder", CommonPicturesFolder },
                { "CommonProgramsFolder", CommonProgramsFolder },
                { "CommonProgramsX86Folder", CommonProgramsX86Folder },
                { "CommonStartMenuFolder", CommonStartMenuFolder },
                { "CommonStartupFolder", CommonStartupFolder },
                { "CommonTempFolder", CommonTempFolder },
                { "CommonTemplatesFolder", CommonTemplatesFolder },
                { "CommonVideoFolder", CommonVideoFolder },
                { "ComputerName", ComputerName },
                { "ComputersNearMeFolder", ComputersNearMeFolder },
                { "ComputerTickCount", ComputerTickCount.ToString() },
                { "ConnectionsFolder", ConnectionsFolder },
                { "ControlPanelFolder", ControlPanelFolder },
                { "IsLittleEndian", IsLittleEndian.ToString() },
                { "JavaHomeFolder", JavaHomeFolder },
                { "LocalizedResourcesFolder", LocalizedResourcesFolder },
                { "LogicalDrives", ToString(LogicalDrives) },
                { "MyComputerFolder", MyComputerFolder },
                { "Newline", Newline },
                { "OSIdentifier", OSIdentifier },
                { "OSPlatformDescription", OSPlatformDescription },
                { "OSPlatformIdentifier", OSPlatformIdentifier.ToString() },
                { "OSPlatformServicePack", OSPlatformServicePack },
                { "OSPlatformVersion", OSPlatformVersion.ToString() },
                { "Path", ToString(Path) },
                { "PathExt", ToString(PathExt) },
                { "PrintersFolder", PrintersFolder },
                { "ProcessorArchitecture", ProcessorArchitecture },
                { "ProcessorCount", ProcessorCount.ToString() },
                { "ProcessorIdentifier", ProcessorIdentifier },
                { "ProcessorLevel", ProcessorLevel.ToString() },
                { "ProcessorRevision", ProcessorRevision },
                { "ProgramFilesFolder", ProgramFilesFolder },
                { "ProgramFilesX86Folder", ProgramFilesX86Folder },
                { "PSModulePath", PSModulePath },
                { "ResourcesFolder", ResourcesFolder },
                { "SystemDrive", SystemDrive },
                { "SystemName", SystemName },
                { "SystemRootFolder", SystemRootFolder },
                { "VS10CommonToolsFolder", VS10CommonToolsFolder },
                { "VS8CommonToolsFolder", VS8CommonToolsFolder },
                { "VS9CommonToolsFolder", VS9CommonToolsFolder },
                { "WinFolder", WinFolder },
                { "WinSystemFolder", WinSystemFolder },
                { "WinSystemX86Folder", WinSystemX86Folder },
            };
        }

        /// <summary>
        /// Appends each item followed by ", " and then calls TrimEnd with a null array, which trims
        /// only trailing white-space characters. For {"C:\", "D:\"} the builder holds "C:\, D:\, "
        /// and the result is "C:\, D:\,". An empty array yields an empty string.
        /// </summary>
        private static string ToString(string[] array)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var item in array)
            {
                sb.Append(item + ", ");
            }
            return sb.ToString().TrimEnd((char[])null);
        }

        [System.Diagnostics.DebuggerHidden]
        public static int ComputerTickCount
        {
            // Environment.TickCount is the milliseconds since system start as a signed 32-bit
            // value. It therefore wraps to a negative number after about 24.9 days of uptime.
            get { return Environment.TickCount; }
        }

        [System.Diagnostics.DebuggerHidden]
        public static String SystemName
        {
            get
            {
                // Reads USERNAME from the machine-wide store, not from the process environment. A
                // missing value or any other exception yields an empty string.
                try
                {
                    return GetEnvironmentVariable("USERNAME", EnvironmentVariableTarget.Machine, true);
                }
                catch
                {
                    return String.Empty;
                }
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static String Newline
        {
            get
            {
                // Environment.NewLine is "\r\n" on Windows and "\n" on Unix-like systems, and it
                // is stored as those raw characters.
                return Environment.NewLine;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String[] LogicalDrives
        {
            get
            {
				// Environment.GetLogicalDrives can throw IOException or
				// UnauthorizedAccessException. The fallback is a one-item array holding
				// SystemDrive, and that item is an empty string if SYSTEMDRIVE is unset.
				try
				{
					return Environment.GetLogicalDrives();
				}
				catch
				{
					return new String[] { SystemDrive };
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String[] Path
        {
            get
            {
				try
				{
					// Splitting on ';' keeps empty entries, so "C:\A;C:\B;" gives three items and
					// the last one is empty. An unset machine PATH throws KeyNotFoundException
					// inside the helper and ends here as an empty array.
					return GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine, true).Split(new char[] { ';' });
				}
				catch
                {
					return new String[] { };
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String[] ClassPath
        {
            get
            {
                try
                {
					// Same pattern as Path, applied to the machine-level CLASSPATH. Both exits
					// return a non-null array, which the ToString helper in GetProperties relies
					// on when it enumerates the result.
					return GetEnvironmentVariable("CLASSPATH", EnvironmentVariableTarget.Machine, true).Split(new char[] { ';' });
				}
				catch
                {
					return new String[] { };
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String[] PathExt
        {
            get
            {
				try
				{
					// PATHEXT is split the same way, so ".COM;.EXE" gives two items.
					return GetEnvironmentVariable("PATHEXT", EnvironmentVariableTarget.Machine, true).Split(new char[] { ';' });
				}
				catch
                {
					return new String[] { };
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommandLocation
        {
            get
            {
				try
				{
					// COMSPEC comes from the machine-wide store, and an unset value gives an empty
					// string.
					return GetEnvironmentVariable("COMSPEC", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String OSIdentifier
        {
            get
            {
				try
				{
					// When OS is not set at machine level, the value falls back to the framework
					// platform name, for example "Win32NT".
					return GetEnvironmentVariable("OS", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return OSPlatformIdentifier.ToString();
				}
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static PlatformID OSPlatformIdentifier
        {
            get
            {
                // Environment.OSVersion is the operating system as the runtime reports it. Its
                // Platform enum is printed by name both here in GetProperties and in the
                // OSIdentifier fallback.
                return Environment.OSVersion.Platform;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static String OSPlatformServicePack
        {
            get
            {
                try
                {
                    // ServicePack is an empty string when no service pack is installed. The catch
                    // only comes into play if reading OSVersion itself fails.
                    return Environment.OSVersion.ServicePack;
                }
                catch
                {
                    return String.Empty;
                }
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static Version OSPlatformVersion
        {
            get
            {
                // GetProperties stores Version.ToString(), which gives the dotted form with as
                // many parts (major, minor, build, revision) as are defined.
                return Environment.OSVersion.Version;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static String OSPlatformDescription
        {
            get
            {
                try
                {
                    // VersionString combines platform, version and service pack into one string.
                    // If reading it fails, the bare platform name is used instead.
                    return Environment.OSVersion.VersionString;
                }
                catch
                {
                    return OSPlatformIdentifier.ToString();
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String PSModulePath
        {
            get
            {
				try
				{
					// Only the machine-level PSMODULEPATH is read, so entries added for the user
					// or the process are not included.
					return GetEnvironmentVariable("PSMODULEPATH", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String WinFolder
        {
            get
            {
				try
				{
                    // Three-step chain: the machine-level WINDIR, then the CSIDL_WINDOWS lookup
                    // through FolderHelper, then an empty string. Each step runs only when the one
                    // before it threw.
                    return GetEnvironmentVariable("WINDIR", EnvironmentVariableTarget.Machine, true);
                }
				catch
				{
					try
					{
						return GetFolder(SpecialFolders.CSIDL_WINDOWS);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String WinSystemFolder
        {
            get
            {
                try
                {
                    // The catch path tries CSIDL_SYSTEM next and ends with
                    // Environment.SystemDirectory. An empty result from GetFolderPath does not
                    // trigger either fallback.
                    return Environment.GetFolderPath(Environment.SpecialFolder.System);
                }
                catch
                {
					try
					{
						return GetFolder(SpecialFolders.CSIDL_SYSTEM);
					}
					catch
					{
						return Environment.SystemDirectory;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String WinSystemX86Folder
        {
            get
            {
                try
                {
					// When the CSIDL_SYSTEMX86 lookup throws, the value repeats WinSystemFolder
					// with its own fallback chain, so the two keys can hold the same path.
					return GetFolder(SpecialFolders.CSIDL_SYSTEMX86);
				}
				catch
				{
					return WinSystemFolder;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String MyComputerFolder
        {
            get
            {
                try
                {
                    // GetFolderPath yields an empty string for MyComputer because that folder has
                    // no file system path, so this entry is normally empty.
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                }
                catch
                {
					return String.Empty;
                }
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static String CommonAppDataFolder
        {
            get
            {
                try
                {
                    // Framework lookup first, then CSIDL_COMMON_APPDATA, then an empty string.
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch
                {
                    try
                    {
                        return GetFolder(SpecialFolders.CSIDL_COMMON_APPDATA);
                    }
                    catch
                    {
                        return String.Empty;
                    }
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonTempFolder
        {
            get
            {
                try
                {
					// TMP is tried before TEMP, and both come from the machine-wide store. The
					// user's own temp settings are not consulted.
					return GetEnvironmentVariable("TMP", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					try
					{
						return GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine, true);
					}
					catch
                    {
                        return String.Empty;
                    }
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ProgramFilesFolder
        {
            get
            {
                try
                {
                    // Order: the machine PROGRAMFILES variable, then GetFolderPath(ProgramFiles),
                    // then CSIDL_PROGRAM_FILES, then an empty string. Each step runs only if the
                    // previous one threw.
                    return GetEnvironmentVariable("PROGRAMFILES", EnvironmentVariableTarget.Machine, true);
                }
                catch
                {
					try
					{
						return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
					}
					catch
					{
						try
						{
							return GetFolder(SpecialFolders.CSIDL_PROGRAM_FILES);
						}
						catch
						{
							return String.Empty;
						}
					}
				}
            }
        }


		[System.Diagnostics.DebuggerHidden]
		public static String ProgramFilesX86Folder
        {
            get
            {
                try
                {
					// If the CSIDL_PROGRAM_FILESX86 lookup throws, the whole ProgramFilesFolder
					// chain runs instead, so both keys can end up with the same path.
					return GetFolder(SpecialFolders.CSIDL_PROGRAM_FILESX86);
				}
				catch
				{
					return ProgramFilesFolder;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonProgramsFolder
        {
            get
            {
                try
                {
					// Same three-step order as ProgramFilesFolder, using COMMONPROGRAMFILES, then
					// the framework's CommonProgramFiles folder, then CSIDL_PROGRAM_FILES_COMMON.
					return GetEnvironmentVariable("COMMONPROGRAMFILES", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					try
					{
						return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
					}
					catch
					{
						try
						{
							return GetFolder(SpecialFolders.CSIDL_PROGRAM_FILES_COMMON);
						}
						catch
						{
							return String.Empty;
						}
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonProgramsX86Folder
        {
            get
            {
                try
                {
					// A CSIDL_PROGRAM_FILES_COMMONX86 lookup that throws falls back to the full
					// CommonProgramsFolder chain.
					return GetFolder(SpecialFolders.CSIDL_PROGRAM_FILES_COMMONX86);
				}
				catch
				{
					return CommonProgramsFolder;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String SystemDrive
        {
            get
            {
                try
                {
                    // Uses the two-argument overload, so SYSTEMDRIVE is read from this process's
                    // environment rather than the machine store. LogicalDrives leans on this value
                    // as its own fallback.
                    return GetEnvironmentVariable("SYSTEMDRIVE", true);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ProcessorRevision
        {
            get
            {
                try
                {
					// The revision is kept as the raw string, unlike ProcessorLevel, which is
					// parsed to a number.
					return GetEnvironmentVariable("PROCESSOR_REVISION", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ProcessorArchitecture
        {
            get
            {
                try
                {
					return GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ProcessorIdentifier
        {
            get
            {
                try
                {
					return GetEnvironmentVariable("PROCESSOR_IDENTIFIER", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Int32 ProcessorLevel
        {
            get
            {
                try
                {
					// Int32.Parse throws on a non-numeric or out-of-range value as well as in the
					// missing-key case, and every such failure gives 0. For example, "6" gives 6
					// and "x6" gives 0.
					return Int32.Parse(GetEnvironmentVariable("PROCESSOR_LEVEL", EnvironmentVariableTarget.Machine, true));
				}
				catch
				{
					return 0;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Int32 ProcessorCount
        {
            get
            {
                try
                {
					// Unlike ProcessorLevel, a missing or unparsable NUMBER_OF_PROCESSORS falls
					// back to Environment.ProcessorCount, the count the runtime reports, instead
					// of 0.
					return Int32.Parse(GetEnvironmentVariable("NUMBER_OF_PROCESSORS", EnvironmentVariableTarget.Machine, true));
				}
				catch
				{
                    return Environment.ProcessorCount;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String JavaHomeFolder
        {
            get
            {
                try
                {
					return GetEnvironmentVariable("JAVAHOME", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String VS10CommonToolsFolder
        {
            get
            {
                try
                {
					// Each VS*CommonToolsFolder property reads a single machine-level variable and
					// returns an empty string when it is unset.
					return GetEnvironmentVariable("VS100COMNTOOLS", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String VS9CommonToolsFolder
        {
            get
            {
                try
                {
					return GetEnvironmentVariable("VS90COMNTOOLS", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String VS8CommonToolsFolder
        {
            get
            {
                try
                {
					return GetEnvironmentVariable("VS80COMNTOOLS", EnvironmentVariableTarget.Machine, true);
				}
				catch
				{
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String SystemRootFolder
        {
            get
            {
                try
                {
					// This is a process-level lookup like SystemDrive and ComputerName, not a read
					// of the machine store.
					return GetEnvironmentVariable("SYSTEMROOT", true);
				}
				catch
                {
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ComputerName
        {
            get
            {
                try
                {
					// Falls back to Environment.MachineName when COMPUTERNAME is missing from the
					// process environment.
					return GetEnvironmentVariable("COMPUTERNAME", true);
				}
				catch
                {
					return Environment.MachineName;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Boolean IsLittleEndian
        {
			// BitConverter.IsLittleEndian reports the byte order of the running architecture and
			// does not change during the process.
			get { return BitConverter.IsLittleEndian; }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonAdminToolsFolder
        {
			get
            {
                try
                {
					// From here to the end of the class, each folder property goes straight to
					// FolderHelper through GetFolder with no framework lookup first, and any
					// exception becomes an empty string.
					return GetFolder(SpecialFolders.CSIDL_COMMON_ADMINTOOLS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonAltStartupFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_ALTSTARTUP);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonDesktopFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_DESKTOPDIRECTORY);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonDocumentsFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_DOCUMENTS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonFavoritesFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_FAVORITES);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonMusicFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_MUSIC);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonOEMLinksFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_OEM_LINKS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonPicturesFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_PICTURES);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonStartMenuFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_STARTMENU);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonStartupFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_STARTUP);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonTemplatesFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_TEMPLATES);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CommonVideoFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMMON_VIDEO);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ComputersNearMeFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_COMPUTERSNEARME);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ConnectionsFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_CONNECTIONS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ResourcesFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_RESOURCES);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String LocalizedResourcesFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_RESOURCES_LOCALIZED);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ControlPanelFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_CONTROLS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String PrintersFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_PRINTERS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String BitBucketFolder
        {
			get
            {
                try
                {
					return GetFolder(SpecialFolders.CSIDL_BITBUCKET);
				}
				catch
				{
					return String.Empty;
				}
            }
        }
    }
}
