using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Text;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// This block holds a control char which should be put in the telegram.
    /// </summary>
    [Serializable]
    public class ControlCharBlock : TelegramBlockBase
    {
        /// <summary>
        /// Holds only characters for which char.IsControl is true; both the constructor and the
        /// setter enforce this.
        /// </summary>
        private char _ctrlCharacter;

        /// <summary>
        /// Creates a new version of the ControlCharBlock
        /// </summary>
        public ControlCharBlock():this('\r')
        {}
        /// <summary>
        /// Gets the control character in this block.
        /// </summary>
        /// <value>
        /// The control character.
        /// </value>
        public char CtrlCharacter
        {
            get { return _ctrlCharacter; }
            set
            {
                // Setting the current value again skips validation and raises no change
                // notification.
                if (_ctrlCharacter != value)
                {
                    if (char.IsControl(value))
                    {
                        _ctrlCharacter = value;
                    }
                    else
                    {
                        // A rejected value leaves the previous character in place and raises no
                        // notification.
                        throw new ArgumentException("The argument is not a control character.");
                    };
                    OnPropertyChanged("CtrlCharacter");
                }
            }
        }

        /// <summary>
        /// Creates a ControlCharBlock that can be put in a telegram.
        /// </summary>
        /// <param name="ctrChar">The control character.</param>
        public ControlCharBlock(char ctrChar)
        {
            // The constructor validates directly instead of going through the setter, so
            // construction raises no property change.
            if (!char.IsControl(ctrChar))
                throw new ArgumentException("The argument is not a control character.");
            _ctrlCharacter = ctrChar;
        }
        /// <summary>
        /// Gets the new line block.
        /// </summary>
        /// <value>
        /// The new line block.
        /// </value>
        public static ControlCharBlock[] NewLine
        {
            // The pair is carriage return followed by line feed, in that order. A new array is
            // built on every access, so callers never share block instances.
            get { return new[] { new ControlCharBlock('\r'), new ControlCharBlock('\n') }; }
        }
        /// <summary>
        /// Gets the End of Text block.
        /// </summary>
        public static ControlCharBlock ETX
        {
            // End of Text is character 3; each access returns a new instance.
            get { return new ControlCharBlock('\x03'); }
        }

        /// <summary>
        /// Gets the Start of Text block.
        /// </summary>
        public static ControlCharBlock STX
        {
            // Start of Text is character 2; each access returns a new instance.
            get { return new ControlCharBlock('\x02'); }
        }
        /// <summary>
        /// Converts the specified object to a <see cref="byte[]"/> using the specified value.
        /// </summary>
        /// <param name="data">The object that should be converted.</param>
        /// <returns></returns>
        public override byte[] GetBytes(Data.TelegramDataPlace data)
        {
            // The output is always a single byte produced by ByteConverter; the configured
            // formatter is not used.
            return new[]{ByteConverter.Convert(CtrlCharacter)};
        }
        /// <summary>
        /// Gets all supported formatters for this block.
        /// </summary>
        /// <returns></returns>
        public override Type[] GetAdvicedFormatters()
        {
            return null;
        }
        /// <summary>
        /// Gets the type of the telegram block.
        /// </summary>
        /// <value>
        /// The type of the telegram block.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public override Enums.TelegramBlockTypes TypeId
        {
            get { return Enums.TelegramBlockTypes.ControlCharacter; }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return LocalizationManager.GetTranslatedText("Controlcharacter");
        }
    }
}
