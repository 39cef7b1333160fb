/*
 * Emits a text chosen by the processing state of the telegram data record: one configurable text
 * each for status available, evaluation found and calculations done. noData and any other state
 * give the formatter's output for null. The default texts are assigned from string literals, which
 * needs TelegramText to accept an implicit conversion from string. Format defaults to ASCII, and
 * Ascii is the only offered formatter.
 */
using System;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    [HiddenBlock]
    public class WhenBlock : TelegramBlockBaseFormat
    {
        public WhenBlock():this(null)
        {
            
        }

        /// <summary>
        /// Backing field of TextOnStatusChange, used for the statusAvailable state.
        /// </summary>
        private TelegramText _telegramText ="Status change";
        private TelegramText _textAfterEvaluation="After evaluation";
        private TelegramText _textAfterCalculation = "After calculation";

        /// <summary>
        /// EnsureFormatSet runs before the base constructor, so the base receives a non-null
        /// formatter and no notification fires.
        /// </summary>
        public WhenBlock(FormatBase format) : base(EnsureFormatSet(format))
        {
        }
      private static FormatBase EnsureFormatSet(FormatBase format)
        {
            // Default ASCII formatter with no length settings.
            return format ?? new Ascii();
        }

        public TelegramText TextOnStatusChange
        {
            get { return _telegramText; }
            set
            {
                if (_telegramText != value)
                {
                    _telegramText = value;
                    OnPropertyChanged("TextOnStatusChange");
                }
            }
        }

        public TelegramText TextAfterEvaluation
        {
            get { return _textAfterEvaluation; }
            set
            {
                if (_textAfterEvaluation != value)
                {
                    _textAfterEvaluation = value;
                    OnPropertyChanged("TextAfterEvaluation");
                }
            }
        }

        public TelegramText TextAfterCalculation
        {
            get { return _textAfterCalculation; }
            set
            {
                if (_textAfterCalculation != value)
                {
                    _textAfterCalculation = value;
                    OnPropertyChanged("TextAfterCalculation");
                }
            }
        }

       

        public override byte[] GetBytes(TelegramDataPlace data)
        {
            if (Format != null)
            {
                // Each recognized state maps to its own text; changing a text property changes the
                // bytes for that state only.
                switch (data.State)
                {

                    case StateEnum.statusAvailable:
                        return Format.GetBytes(TextOnStatusChange);

                    case StateEnum.evaluationFound:
                        return Format.GetBytes(TextAfterEvaluation);

                    case StateEnum.calculationsDone:
                        return Format.GetBytes(TextAfterCalculation);

                    // The default label shares the noData section, so unlisted states write the
                    // same null output as noData.
                    default:


                    case StateEnum.noData:
                        return Format.GetBytes(null);


                }
            }

            throw new System.NullReferenceException("No formatter specified");
        }

        public override Type[] GetAdvicedFormatters()
        {
            // Only Ascii is offered, matching the text content of this block.
            return new[]
                {
                    typeof (Ascii)
                };
        }

        [System.Xml.Serialization.XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get
            {
                return TelegramBlockTypes.When;
            }
        }

       

        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText( "When");
        }
    }
}
