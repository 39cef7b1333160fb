/*
 * Converts between the numeric sub-identifier of a PAN id and its letter, with 0 to 3 matching 'A'
 * to 'D', and also maps a place to its letter.
 */
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Clients.InternalClients.Scoreboards
{
    internal class PanIdSubIdentifierHelper
    {
        /// <summary>
        /// Values above 3 give '?' instead of throwing, so FromCharacter cannot read that result
        /// back.
        /// </summary>
        internal static char ToCharacter(byte panIdSubIdentifier)
        {
            // (See WCP_CentralUnitFacts in iM2.Wireless.CommandParser)
            if (panIdSubIdentifier == 0)
            {
                return 'A';
            }

            if (panIdSubIdentifier == 1)
            {
                return 'B';
            }

            if (panIdSubIdentifier == 2)
            {
                return 'C';
            }

            if (panIdSubIdentifier == 3)
            {
                return 'D';
            }
            
            return '?';
        }

        /// <summary>
        /// Case-insensitive, so 'c' gives 2; any other character, including '?', throws
        /// InvalidOperationException.
        /// </summary>
        internal static byte FromCharacter(char c)
        {
            string s = c.ToString().ToUpperInvariant();

            // (See WCP_CentralUnitFacts in iM2.Wireless.CommandParser)
            if (s == "A")
            {
                return 0;
            }

            if (s == "B")
            {
                return 1;
            }

            if (s == "C")
            {
                return 2;
            }

            if (s == "D")
            {
                return 3;
            }

            throw new System.InvalidOperationException("PanIdSubIdentifier '" + s + "' not supported");
        }
        

        /// <summary>
        /// Only Place1 and Place2 have letters, 'A' and 'B'; every other place gives '?'.
        /// </summary>
        public static char ToCharacter(Places place)
        {
            if (place == Places.Place1)
            {
                return 'A';
            }

            if (place == Places.Place2)
            {
                return 'B';
            }
            
            return '?';
        }
    }
}
