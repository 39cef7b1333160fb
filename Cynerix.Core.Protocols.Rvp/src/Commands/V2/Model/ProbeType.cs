using System;

namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// The probe on a place. It travels as one character (see <see cref="ProbeTypeExtensions"/>).
    /// </summary>
    public enum ProbeType
    {
        None,
        Fns,
        Spectro,
        WioB100,
        WioT100,
        Eddy,
        Zero,
    }

    /// <summary>
    /// The character of each probe type on the wire (this build's choice, the same both ways).
    /// </summary>
    public static class ProbeTypeExtensions
    {
        private const string Characters = "NFSBTEZ";

        public static char Convert(this ProbeType probeType)
        {
            return Characters[(int)probeType];
        }

        public static ProbeType Parse(this char character)
        {
            var index = Characters.IndexOf(character);
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(character), character, "No probe type has this character.");
            }

            return (ProbeType)index;
        }
    }
}
