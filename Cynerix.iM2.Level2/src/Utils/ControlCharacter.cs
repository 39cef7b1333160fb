/*
 * Pairs ASCII control characters with readable descriptions, and turns text tags such as "CC:lf"
 * into ASCII enum values. The static constructor fills a fixed table of pairs once, before the
 * class is first used. TryParse reads only the tag and the enum, never that table.
 */
using System;

namespace Cynerix.iM2.Level2.Utils
{
    /// <summary>
    /// Based on http://en.wikipedia.org/wiki/ASCII
    /// </summary>
    public class ControlCharacter
    {
        /// <summary>
        /// Tags must begin with this exact text, case-sensitively, or TryParse rejects them.
        /// </summary>
        public const string Prefix = "CC:";
        /// <summary>
        /// Only the static constructor sets this property, so callers can read the table but not
        /// replace it.
        /// </summary>
        public static ControlCharacter[] Collection { get; private set; }
        static ControlCharacter()
        {
            // Holds 32 entries in table order, from NULL through US.
            Collection = new ControlCharacter[]{ 
                new ControlCharacter(ASCII.NULL,"null"),
                new ControlCharacter(ASCII.SOH,"start of heading"),
                new ControlCharacter(ASCII.STX,"start of text"),
                new ControlCharacter(ASCII.ETX,"end of text"),
                new ControlCharacter(ASCII.EOT,"end of transmission"),
                new ControlCharacter(ASCII.ENQ,"enquiry"),
                new ControlCharacter(ASCII.ACK,"acknowledge"),
                new ControlCharacter(ASCII.BEL,"bell"),
                new ControlCharacter(ASCII.BS,"backspace"),
                new ControlCharacter(ASCII.TAB,"horizontal tab"),
                new ControlCharacter(ASCII.LF,"line feed"),
                new ControlCharacter(ASCII.VT,"vertical tab"),
                new ControlCharacter(ASCII.FF,"form feed"),
                new ControlCharacter(ASCII.CR,"carriage return"),
                new ControlCharacter(ASCII.SO,"shift out"),
                new ControlCharacter(ASCII.SI,"shift in"),
                new ControlCharacter(ASCII.DLE,"data link escape"),
                new ControlCharacter(ASCII.DC1,"device control 1"),
                new ControlCharacter(ASCII.DC2,"device control 2"),
                new ControlCharacter(ASCII.DC3,"device control 3"),
                new ControlCharacter(ASCII.DC4,"device control 4"),
                new ControlCharacter(ASCII.NAK,"negative acknowledge"),
                new ControlCharacter(ASCII.SYN,"synchronous idle"),
                new ControlCharacter(ASCII.ETB,"end of transmission block"),
                new ControlCharacter(ASCII.CAN,"cancel"),
                new ControlCharacter(ASCII.EM,"end of medium"),
                new ControlCharacter(ASCII.SUB,"substitute"),
                new ControlCharacter(ASCII.ESC,"escape"),
                new ControlCharacter(ASCII.FS,"file separator"),
                new ControlCharacter(ASCII.GS,"group separator"),
                new ControlCharacter(ASCII.RS,"record separator"),
                new ControlCharacter(ASCII.US,"unit separator")
            };

        }

        /// <summary>
        /// Tries to parse a string that may represent a control character
        /// (name prefixed by CC:)
        /// </summary>
        public static bool TryParse(string tag, out ASCII ascii)
        {
            bool returnValue = false;
            // An out parameter must be set on every path, so a rejected tag leaves ascii as NULL.
            ascii = ASCII.NULL;
            // A null tag throws here instead of returning false.
            if(tag.StartsWith(Prefix))
            {
                // Enum.TryParse is case-sensitive by default, so the name is uppercased first. For
                // example, "CC:esc" becomes "esc", then "ESC", which gives ASCII.ESC and returns
                // true.
                returnValue = Enum.TryParse(tag.Substring(Prefix.Length).ToUpper(), out ascii);
            }
            return returnValue;
        }

        public ASCII Value { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Both values are set only here, so an instance never changes after it is built.
        /// </summary>
        public ControlCharacter(ASCII value, string description)
        {
            Value = value;
            Description = description;
        }
    }
}
