namespace DeployAgent.Logging
{
    /// <summary>
    /// How urgent a log entry is; EnterpriseLogAdapter maps it to the Enterprise Library priority.
    /// </summary>
    public enum Priority
    {
        Low,
        Medium,
        High,
        Critical,
    }
}
