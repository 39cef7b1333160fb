using Cynerix.iM2.Wireless.CommandParser.Enum;

namespace Cynerix.iM2.Wireless.CommandParser.Command.Obsolete
{
    /// <summary>
    /// full restart of module to load new configuration
    /// </summary>
    public class ResetCommandObsolete : ResetCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ResetCommandObsolete"/> class.</summary>
        /// <param name="common">if set to <see langword="true" /> perform common reset else perform general reset.</param>
        public ResetCommandObsolete(ResetCommon common) : base(common)
        {
            // Behaves like the base reset but without a sequence number.
            DisableSequenceNumber();
        }
    }
}
