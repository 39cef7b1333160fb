/*
 * Reads the process arguments at startup into static flags and values that Program reads later:
 * whether to show help, skip the confirmation prompt, open a command prompt on exit, resume from a
 * named task item, and which package factory to use. Parse must run before any of these properties
 * is read; until it runs they hold their defaults of false, null and 0. HelpText puts the usage
 * template together with the running assembly's version.
 */
using System;
using System.Windows.Forms;
using DeployAgent.View;

namespace DeployAgent
{
    internal static class Commandline
    {
        internal static void Parse(string[] args)
        {
            // Null or empty arguments leave every property at its default.
            if (args == null || args.Length == 0) { return; }

            for (int n = 0; n < args.Length; n++)
            {
                // Switches are matched case-insensitively, so -S and -s are the same. Tokens that
                // match no case are ignored, and that includes the values after -t, -f and -i when
                // the loop reaches them.
                switch (args[n].ToLowerInvariant())
                {
                    case "-s":

                        SuppressConfirmation = true;
                        break;

                    case "-p":

                        CmdOnExit = true;
                        break;

                    case "-t":

                        // A trailing -t with no value after it is ignored, so the array is never
                        // read past its end.
                        if (args.Length > n + 1)
                        {
                            TaskItemFrom = args[n + 1].Trim('"');
                        }

                        break;

                    case "-f":

                        if (args.Length > n + 1)
                        {
                            // Example: -f "~\Foo.Factory" becomes DeployAgent.App.Foo.Factory once
                            // the quotes are trimmed and each ~\ sequence is replaced.
                            PackageFactory = args[n + 1]
                                .Trim('"')
                                .Replace("~\\", "DeployAgent.App.");

                        }

                        break;

                    case "-i":

                        if (args.Length > n + 1)
                        {
                            // A value that is not an integer makes int.Parse throw here, before
                            // Main has attached its exception handlers.
                            TaskItemFlag = int.Parse(args[n + 1].Trim());
                        }

                        break;

                    case "-help":
                    case "-?":
                    case "-h":
                        DisplayHelpText = true;
                        break;
                        
                }
            }
        }

        #region help text

        const string PARAMETER_DOCS =
@"    -t  <taskItem>      starts deploying from the task item
    -i  <taskItemFlag>  flag to remember state for current taskItem, depends on -t
    -f  <packageFactory>        uses the package factory provided
    -s          supresses confirmation before installing the package
    -p          prompts cmd.exe on exit";

        const string HELP_TEXT = @"DeployAgent [-s] [-p] [-t <taskItem>] [-i <taskItemFlag>] [-f <packageFactory>] 

Description:
    This setup installs a deployment package.

Version = {0}

Help Text:
    DeployAgent -[h|help|?]

Parameter List:
{1}";

        internal static string HelpText
        {
            get
            {
                // The version is taken from the assembly that contains Program, so it is the
                // executable's version. It fills {0} in HELP_TEXT and the parameter list fills
                // {1}.
                var currentVersion = System.Reflection.Assembly.GetAssembly(typeof(Program)).GetName().Version.ToString();
                return string.Format(HELP_TEXT, currentVersion, PARAMETER_DOCS);
            }
        }

        #endregion


        #region parameters

        internal static bool DisplayHelpText { get; set; } 
        internal static string PackageFactory { get; set; } // tilde is shortcut to DeployAgent.App., must be full namespace quality otherwise
        internal static int TaskItemFlag { get; set; }
        internal static string TaskItemFrom { get; set; }
        internal static bool SuppressConfirmation { get; set; }
        internal static bool CmdOnExit { get; set; }

        #endregion
    }
}
