using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Wpf.Client.Assets.Helpers
{
    /// <summary>
    /// An ASCII control character (codes 0-31 and 127) with its standard two- or three-letter
    /// identifier, e.g. STX, CR, LF. Telegram editors show control characters by the identifier.
    /// </summary>
    public class ControlChar
    {
        private static readonly string[] Names =
        {
            "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS", "HT", "LF", "VT", "FF", "CR", "SO", "SI",
            "DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", "SUB", "ESC", "FS", "GS", "RS", "US"
        };

        private const string DeleteName = "DEL";

        public ControlChar(char ch)
        {
            if (ch >= Names.Length && ch != (char)127)
                throw new ArgumentOutOfRangeException("ch", "Not an ASCII control character.");
            Char = ch;
        }

        public char Char { get; private set; }

        public int Code
        {
            get { return Char; }
        }

        public string Identifier
        {
            get { return Char == (char)127 ? DeleteName : Names[Char]; }
        }

        /// <summary>All 33 ASCII control characters, in code order (for selection lists).</summary>
        public static IList<ControlChar> All
        {
            get { return Enumerable.Range(0, Names.Length).Select(i => new ControlChar((char)i)).Concat(new[] { new ControlChar((char)127) }).ToList(); }
        }

        /// <summary>The control character with this identifier (case-insensitive, optional &lt;&gt;).</summary>
        /// <exception cref="ArgumentException">No control character has this identifier.</exception>
        public static ControlChar FromIdentifier(string identifier)
        {
            if (identifier == null) throw new ArgumentNullException("identifier");
            string id = identifier.Trim().Trim('<', '>').ToUpperInvariant();
            if (id == DeleteName) return new ControlChar((char)127);
            int index = Array.IndexOf(Names, id);
            if (index < 0) throw new ArgumentException("Unknown control character identifier: " + identifier);
            return new ControlChar((char)index);
        }

        public static bool IsControlChar(char ch)
        {
            return ch < Names.Length || ch == (char)127;
        }

        public override string ToString()
        {
            return Identifier;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ControlChar;
            return other != null && other.Char == Char;
        }

        public override int GetHashCode()
        {
            return Char.GetHashCode();
        }
    }
}
