/*
 * Holds three independent on/off flags (status, DIO and wireless display) packed into one integer,
 * which is the only serialized data member. Code outside the struct cannot change a value in
 * place: each Set method returns a new copy with one bit changed, so calls can be chained. For
 * example, None.SetDio(true).SetStatus(true) gives Bits 3.
 */
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [DataContract]
    public struct AutomationDataMode
    {
        /// <summary>
        /// The default struct has Bits 0, so every flag reads false.
        /// </summary>
        public static readonly AutomationDataMode None = default(AutomationDataMode);
        /// <summary>
        /// 7 is binary 111, which sets all three masks.
        /// </summary>
        public static readonly AutomationDataMode All = new AutomationDataMode(7);

        const int StatusBitMask = 1 << 0;
        const int DioBitMask = 1 << 1;
        const int WirelessDisplayBitMask = 1 << 2;

        [DataMember]
        int Bits { get; set; }

        AutomationDataMode(int bits)
        {
            Bits = bits;
        }

        public bool HasStatus => (Bits & StatusBitMask) != 0;
        public bool HasDio => (Bits & DioBitMask) != 0;
        public bool HasWirelessDisplay => (Bits & WirelessDisplayBitMask) != 0;

        public AutomationDataMode SetStatus(bool f)
        {
            // When true, the bit is ORed in. When false, the bit is cleared with the inverted
            // mask. For example, 7 with SetStatus(false) gives 6, and the other bits keep their
            // values.
            return new AutomationDataMode(f ? Bits | StatusBitMask : Bits & ~StatusBitMask);
        }

        public AutomationDataMode SetDio(bool f)
        {
            return new AutomationDataMode(f ? Bits | DioBitMask : Bits & ~DioBitMask);
        }

        public AutomationDataMode SetWirelessDisplay(bool f)
        {
            return new AutomationDataMode(f ? Bits | WirelessDisplayBitMask : Bits & ~WirelessDisplayBitMask);
        }
    }
}
