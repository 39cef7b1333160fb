using System;

namespace Cynerix.iM2.General.Installation
{
    /// <summary>
    /// The msiexec /l logging modes, one flag per mode letter (i w e a r u c m p v + ! *).
    /// </summary>
    [Flags]
    public enum WindowsInstallerLogOptions
    {
        None = 0,
        StatusMessages = 1 << 0,
        NonFatalWarnings = 1 << 1,
        AllErrorMessages = 1 << 2,
        StartupOfActions = 1 << 3,
        ActionSpecificRecords = 1 << 4,
        UserRequests = 1 << 5,
        InitialUserInterfaceParameters = 1 << 6,
        OutOfMemory = 1 << 7,
        TerminalProperties = 1 << 8,
        VerboseOutput = 1 << 9,
        AppendToExistingFile = 1 << 10,
        ClearEachLineInFile = 1 << 11,
        Wildcard = 1 << 12,
    }
}
