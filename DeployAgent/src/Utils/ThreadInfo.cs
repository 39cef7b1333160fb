/*
 * Reports facts about the calling thread and the current user as static read-only properties.
 * These cover identity, culture, apartment and scheduling state, and per-user special folders.
 * GetProperties flattens the ones that read well as text into a StringDictionary. Thread
 * properties all go through Current, which is Thread.CurrentThread read at call time, so values
 * describe whichever thread calls them. Folder properties try Environment.GetFolderPath and, for
 * some, SystemInfo.GetFolder with a SpecialFolders value, and a lookup that throws ends in an
 * empty string.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace DeployAgent.Utils
{
    /// <summary>
    /// Static-only like SystemInfo, and the private constructor blocks instances.
    /// </summary>
    public sealed class ThreadInfo
    {
        private ThreadInfo()
        {
        }

        /// <summary>
        /// Reads each listed property once on the calling thread, and keys follow the property
        /// names with one exception. Name is stored under ThreadName, with null turned into an
        /// empty string. Current, ExecutionContext and CurrentStackTrace are left out. The two
        /// culture entries use DisplayName and fall back to an empty string when the culture is
        /// null.
        /// </summary>
        public static StringDictionary GetProperties()
        {
            return new StringDictionary
            {
                { "AdminToolsFolder", AdminToolsFolder },
                { "AltStartupFolder", AltStartupFolder },
                { "ApartmentState", ApartmentState.ToString() },
                { "ApplicationDataFolder", ApplicationDataFolder },
                { "CDBurnFolder", CDBurnFolder },
                { "CookiesFolder", CookiesFolder },
                { "CultureInfo", (CultureInfo != null) ? CultureInfo.DisplayName : String.Empty },
                { "DesktopFolder", DesktopFolder },
                { "FavoritesFolder", FavoritesFolder },
                { "HistoryFolder", HistoryFolder },
                { "InternetCacheFolder", InternetCacheFolder },
                { "IsAlive", IsAlive.ToString() },
                { "IsBackground", IsBackground.ToString() },
                { "IsThreadPoolThread", IsThreadPoolThread.ToString() },
                { "LocalApplicationDataFolder", LocalApplicationDataFolder },
                { "ManagedThreadId", ManagedThreadId.ToString() },
                { "MyDocumentsFolder", MyDocumentsFolder },
                { "MyMusicFolder", MyMusicFolder },
                { "MyPicturesFolder", MyPicturesFolder },
                { "ThreadName", Name ?? String.Empty },
                { "PersonalDocumentsFolder", PersonalDocumentsFolder },
                { "PrintHoodFolder", PrintHoodFolder },
                { "Priority", Priority.ToString() },
                { "ProgramsFolder", ProgramsFolder },
                { "RecentFolder", RecentFolder },
                { "SendToFolder", SendToFolder },
                { "StartMenuFolder", StartMenuFolder },
                { "StartupFolder", StartupFolder },
                { "TemplatesFolder", TemplatesFolder },
                { "ThreadState", ThreadState.ToString() },
                { "UICultureInfo", (UICultureInfo != null) ? UICultureInfo.DisplayName : String.Empty },
                { "UserDomain", UserDomain },
                { "UserInteractive", UserInteractive.ToString() },
                { "UserName", UserName },
            };
        }

        [System.Diagnostics.DebuggerHidden]
        public static String UserDomain
        {
            get
            {
                // Environment.UserDomainName is the domain name of the account that runs the
                // process.
                return Environment.UserDomainName;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String UserName
        {
            get
            {
                return Environment.UserName;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Boolean UserInteractive
        {
            get
            {
                // UserInteractive is false when the process runs without a desktop, such as a
                // Windows service. GetProperties records it as True or False.
                return Environment.UserInteractive;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Thread Current
        {
            get
            {
                // Every thread-specific property reads through here, so the same property called
                // from two threads can give two different answers.
                return Thread.CurrentThread;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static System.Threading.ApartmentState ApartmentState
        {
            get
            {
                // GetApartmentState returns STA, MTA or Unknown, and GetProperties stores the enum
                // name.
                return Current.GetApartmentState();
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static System.Globalization.CultureInfo CultureInfo
        {
            get
            {
                // CurrentCulture governs how numbers and dates are formatted. The UI culture below
                // is separate and governs resource lookup.
                return Current.CurrentCulture;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static System.Globalization.CultureInfo UICultureInfo
        {
            get
            {
                return Current.CurrentUICulture;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static System.Threading.ExecutionContext ExecutionContext
        {
            get
            {
                // ExecutionContext is not a text value and is not part of GetProperties.
                return Current.ExecutionContext;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Boolean IsAlive
        {
            get
            {
                // Read on the calling thread, so inside GetProperties this describes the thread
                // that is executing the call.
                return Current.IsAlive;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Boolean IsBackground
        {
            get
            {
                return Current.IsBackground;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Boolean IsThreadPoolThread
        {
            get
            {
                return Current.IsThreadPoolThread;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static Int32 ManagedThreadId
        {
            get
            {
                // ManagedThreadId is assigned by the runtime and stays the same for the life of
                // the thread.
                return Current.ManagedThreadId;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String Name
        {
            get
            {
                // Null until a name is assigned to the thread, and GetProperties substitutes an
                // empty string.
                return Current.Name;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static ThreadPriority Priority
        {
            get
            {
                return Current.Priority;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static ThreadState ThreadState
        {
            get
            {
                // ThreadState is a flags enum, so its ToString can list several names joined by
                // commas.
                return Current.ThreadState;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CurrentStackTrace
        {
            get
            {
				// Environment.StackTrace captures the stack at the moment of the read, so each
				// call builds a new string.
				return Environment.StackTrace;
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String DesktopFolder
        {
            get
            {
                try
                {
                    // DesktopDirectory is the physical desktop folder. A missing folder makes
                    // GetFolderPath return an empty string without reaching the catch.
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                }
                catch
                {
					return String.Empty;
                }
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ProgramsFolder
        {
            get
            {
                try
                {
                    // Tries the framework enum first and the CSIDL_PROGRAMS lookup only if that
                    // throws. StartupFolder, RecentFolder, SendToFolder, StartMenuFolder and
                    // TemplatesFolder follow the same two-step chain with their own CSIDL values.
                    return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_PROGRAMS);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String PersonalDocumentsFolder
        {
            get
            {
                try
                {
                    // Reads the same SpecialFolder.Personal value as MyDocumentsFolder, so the two
                    // GetProperties entries come from one source.
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String MyDocumentsFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String FavoritesFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String StartupFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_STARTUP);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String RecentFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Recent);

                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_RECENT);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String SendToFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_SENDTO);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String StartMenuFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_STARTMENU);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String MyMusicFolder
        {
            get
            {
                try
                {
                    // MyMusicFolder, like the other single-step folder properties, has no CSIDL
                    // fallback and returns an empty string when GetFolderPath throws.
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String TemplatesFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Templates);
                }
                catch
				{
					try
					{
                        return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_TEMPLATES);
					}
					catch
					{
						return String.Empty;
					}
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String ApplicationDataFolder
        {
            get
            {
                try
                {
                    // ApplicationData is the roaming per-user folder, while
                    // LocalApplicationDataFolder below is the machine-local one.
                    return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String LocalApplicationDataFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String InternetCacheFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CookiesFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String HistoryFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.History);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String MyPicturesFolder
        {
            get
            {
                try
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String AdminToolsFolder
        {
			get
            {
                try
                {
					// These last four properties have no framework lookup here. They go straight
					// to SystemInfo.GetFolder and return an empty string on any exception.
					return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_ADMINTOOLS);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String AltStartupFolder
        {
			get
            {
                try
                {
					return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_ALTSTARTUP);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String CDBurnFolder
        {
			get
            {
                try
                {
					return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_CDBURN_AREA);
				}
				catch
				{
					return String.Empty;
				}
            }
        }

		[System.Diagnostics.DebuggerHidden]
		public static String PrintHoodFolder
        {
			get
            {
                try
                {
					return Utils.SystemInfo.GetFolder(SpecialFolders.CSIDL_PRINTHOOD);
				}
				catch
				{
					return String.Empty;
				}
            }
        }
    }
}
