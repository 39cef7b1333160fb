namespace DeployAgent.Logging
{
    /// <summary>
    /// How serious a log entry is, mildest first; EnterpriseLogAdapter maps it to a TraceEventType.
    /// </summary>
    public enum Severity
    {
        Verbose,
        Trace,
        Debug,
        Information,
        Notice,
        Warning,
        Error,
        Alert,
        Critical,
        Fatal,
    }
}
