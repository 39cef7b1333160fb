/*
 * Provides a telegram block that carries fixed text and turns it into bytes through its format,
 * which is ASCII unless another format is given. The text is checked for control characters both
 * in the constructor and in the Text setter, so text rejected there is never stored.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Enums;

namespace Cynerix.MultilabGlobal.Telegrams
{
    [Serializable]
    public class TextBlock : TelegramBlockBaseFormat
    {
        #region Constructor
        /// <summary>
        /// This parameterless constructor, which XmlSerializer needs, starts with empty text and
        /// the ASCII format.
        /// </summary>
        public TextBlock ()
            : this (String.Empty)
        {
        }

        public TextBlock (String text)
            : this (text, null)
        {
        }

        private TelegramText _text;

        public TextBlock (string text, FormatBase format)
            : base (EnsureFormatSet (format))
        {
            // A null text throws a NullReferenceException here. Characters such as carriage
            // return, line feed or tab count as control characters and throw.
            string tempString = text.ToString ();
            for (int i = 0; i < tempString.Length; i++)
            {
                if (Char.IsControl (tempString[i]))
                {
                    throw new ArgumentException ("Text contains a control char.");
                }
            }
            // The string is stored through its conversion to TelegramText.
            _text = text;
        }

        private static FormatBase EnsureFormatSet (FormatBase format)
        {
            return format ?? new Ascii ();
        }

        #endregion

        #region Attributes

        public TelegramText Text
        {
            get { return _text; }
            set
            {
                // Only a differing value is checked, stored and announced through
                // OnPropertyChanged; assigning the current value does nothing.
                if (_text != value)
                {
                    string tempString = value.ToString ();
                    for (int i = 0; i < tempString.Length; i++)
                    {
                        if (Char.IsControl (tempString[i]))
                        {
                            throw new ArgumentException ("Text contains a control char.");
                        }
                    }

                    _text = value;
                    OnPropertyChanged ("Text");
                }
            }
        }
        #endregion

        #region Methods

        public override byte[] GetBytes (TelegramDataPlace data)
        {
            // Throws if Format is null at call time instead of returning no bytes.
            if (Format != null)
                return Format.GetBytes (Text);
            else
                throw new NullReferenceException ("No formatter specified");
        }

        public override Type[] GetAdvicedFormatters ()
        {
            return new Type[] { typeof (Ascii) };
        }

        /// <summary>
        /// The type id is fixed by the class, so it is kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public override TelegramBlockTypes TypeId
        {
            get { return TelegramBlockTypes.Text; }
        }

        /// <summary>
        /// Returns the translated label for the block kind, not the stored text.
        /// </summary>
        public override String ToString ()
        {
            return LocalizationManager.GetTranslatedText ("Text");
        }
        #endregion
    }
}
