/*
 * Unpacks a 16-bit settings word into three boolean flags. From outside the class, Parse is the
 * only way to build an instance, because the constructor is private.
 */
namespace Cynerix.iM2.Wireless.CommandParser.Argument
{
    public class EnSonicSampleSettings
    {
        /// <summary>
        /// Parses the EnSonic settings
        /// </summary>
        /// <param name="settings">The settings.</param>
        public static EnSonicSampleSettings Parse(ushort settings)
        {
            return new EnSonicSampleSettings(settings);
        }


        public bool ThermoCoupleIsUsed
        {
            get;
            private set;
        }

        public bool IsRepeatedValue
        {
            get;
            private set;
        }
        
        public bool IsUltraSonicSample
        {
            get;
            private set;
        }

        private EnSonicSampleSettings(ushort settings)
        {
            // Each flag reads one of bits 0 to 2, and higher bits are ignored. For example, 0x5
            // sets ThermoCoupleIsUsed and IsUltraSonicSample only.
            ThermoCoupleIsUsed =  (settings & 0x1) == 0x1;
            IsRepeatedValue = (settings & 0x2) == 0x2;
            IsUltraSonicSample = (settings & 0x4) == 0x4;
        }
        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("ThermoCoupleIsUsed={0};IsRepeatedValue={1};IsUltraSonicSample={2}", ThermoCoupleIsUsed, IsRepeatedValue, IsUltraSonicSample);
        }
    }
}
