namespace Cynerix.iM2.General.Installation
{
    /// <summary>
    /// The msiexec /q user interface levels: /qn, /qn+, /qb, /qb+, /qb-, /qr, /qf.
    /// </summary>
    public enum WindowsInstallerUILevel
    {
        None,
        Marginal,
        Basic,
        BasicPlus,
        BasicMinus,
        Reduced,
        Full,
    }
}
