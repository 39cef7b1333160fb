namespace Cynerix.iM2.General.Installation
{
    /// <summary>
    /// How a custom action failure counts: Verbose only logs it, Critical stops the run, Warning is
    /// collected and the user is asked whether to continue.
    /// </summary>
    public enum CustomActionSeverity
    {
        Verbose,
        Warning,
        Critical,
    }
}
