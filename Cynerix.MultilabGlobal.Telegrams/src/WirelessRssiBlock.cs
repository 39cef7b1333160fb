/*
 * Emits the wireless RSSI of a telegram data record through a formatter that defaults to
 * IntegerBinary. A missing RSSI value gives the formatter's output for null rather than an
 * exception. Each instance also gets one predefined DoubleText preset in PredefinedFormats.
 */
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [System.Serializable]
    public class WirelessRssiBlock : TelegramBlockBaseFormat
    {
        public WirelessRssiBlock()
            : this(null)
        {
        }

        public WirelessRssiBlock(FormatBase format)
            : base(format ?? new IntegerBinary())
        {
            // Preset: DoubleText with FixedLength 3, PreChar '0', no decimals and
            // ParamatersVisible false; it is created on every construction, whatever format was
            // passed.
            PredefinedFormats = new FormatBase[]
                                    {
                                        new DoubleText
                                            {
                                                FixedLength = 3, 
                                                PreChar = '0',
                                                NrDecimals = 0,
                                                ParamatersVisible = false
                                            }
                                    };
        }

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (Format != null)
            {
                // WirelessRssi is optional; null is passed on so the formatter decides what a
                // missing value looks like.
                if (data.WirelessRssi == null)
                {
                    return Format.GetBytes(null);
                }

                // The unwrapped value is passed to the formatter unscaled.
                return Format.GetBytes(data.WirelessRssi.Value);
            }

            throw new System.NullReferenceException("No formatter specified");
        }

        public override System.Type[] GetAdvicedFormatters()
        {
            // IntegerBinary, the constructor default, is offered along with DoubleText and the
            // smaller integer formats.
            return new[]
                {
                    typeof (DoubleText),
                    typeof (IntegerBinary),
                    typeof (Int16Binary),
                    typeof (Int8Binary)
                };
        }

        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.WirelessRssi;
            }
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "RSSI");
        }
    }
}
