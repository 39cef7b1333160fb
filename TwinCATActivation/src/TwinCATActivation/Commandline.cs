/*
 * Holds the parsed command-line state in static properties that Program reads after one Parse
 * call, and builds the usage text with the running assembly's version. Parsing only ever sets
 * flags, never clears them, and ignores unrecognised arguments.
 */
using System;
using System.Reflection;

namespace TwinCATActivation
{
    static class Commandline
    {
        #region Properties

        internal static String HelpText
        {
            get
            {
                return String.Format(
@"TwinCATActivate [-c <fullPathToTSM>]

Description:
    This commandline tool activates the TSM file specified in the path with the c parameter.

Version = {0}

Help Text:
    TwinCATActivate -[h|help|?]

Parameter List:
    -c  <fullPathToTSM>      activates the TwinCAT TSM file specified in the path", Assembly.GetAssembly(typeof(Program)).GetName().Version.ToString());
            }
        }

        
        internal static bool DisplayHelpText { get; set; }
        internal static bool ConfigTwincat { get; set; }

        internal static String FullPathToTSM { get; set; }
        #endregion

        #region Functions
        /// <summary>
        /// Switches are compared case-insensitively, so "-C" also matches; if "-c" appears twice,
        /// the later path wins.
        /// </summary>
        internal static void Parse(String[] args)
        {
            if (args != null && args.Length > 0)
            {
                for (int arg = 0; arg < args.Length; arg++)
                {
                    String sArg = args[arg];

                    switch (sArg.ToLowerInvariant())
                    {
                        case "-h":
                        case "-help":
                        case "-?":
                            DisplayHelpText = true;
                            break;
                        case "-c":
                            ConfigTwincat = true;
                            // If -c is the last argument, no path follows, so FullPathToTSM stays
                            // null and Program later exits with ERROR_FAILED_READ. The path token
                            // is also checked by the switch on the next pass of the loop.
                            if (args.Length > arg + 1)
                            {
                                FullPathToTSM = args[arg + 1].Trim('"');
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
