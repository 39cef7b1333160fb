/*
 * Wraps a string so that XML serialization writes it as a CDATA section and reads it back from
 * one. Implicit conversions in both directions let code treat it like a string. A null string
 * converts to a null reference, not to a wrapper. Equality and hashing compare only the wrapped
 * text, using ordinal string comparison.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Telegrams
{
    /// <summary>
    /// Wrapper to handle CDATA Strings in Telegrams
    /// </summary>
    public class TelegramText : IXmlSerializable, IEquatable<TelegramText>, IEquatable<string>
    {
        private string _text;

        private TelegramText()
        {
        }

        public TelegramText(string value)
        {
            _text = value;
        }

        /// <summary>
        /// A null string stays null, so a missing value never becomes a wrapper around null.
        /// </summary>
        public static implicit operator TelegramText(string value)
        {
            if (value == null)
            {
                return null;
            }

            return new TelegramText(value);
        }

        public static implicit operator string(TelegramText value)
        {
            if (value == null)
            {
                return null; ;
            }

            return value._text;
        }

        public static TelegramText operator +(TelegramText first, TelegramText second)
        {
            return new TelegramText(first._text + second._text);
        }

        public static bool operator ==(TelegramText first, TelegramText second)
        {
            // If both are surely null or are the same reference
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            // If one is null
            if (ReferenceEquals(first, null) || ReferenceEquals(second, null))
            {
                return false;
            }

            // Otherwise do a value check
            return string.Equals(first._text, second._text);
        }

        public static bool operator !=(TelegramText first, TelegramText second)
        {
            return !(first == second);
        }

        public bool Equals(TelegramText other)
        {
            // This calls the overloaded == operator, which handles the null case through reference
            // checks.
            if (other == null)
            {
                return false;
            }

            return string.Equals(_text, other._text);
        }
        public bool Equals(string other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(_text, other);
        }

        /// <summary>
        /// A plain string argument returns false here even when the text matches. Only
        /// Equals(string) compares against strings.
        /// </summary>
        public override bool Equals(object other)
        {
            // if other is surely null they can't be equal
            if (other == null)
            {
                return false;
            }

            // if other is not surely an instance of telegram text
            var typedOther = other as TelegramText;
            if (typedOther == null)
            {
                return false;
            }

            return string.Equals(_text, typedOther._text);
        }

        public override int GetHashCode()
        {
            // Null text hashes to 0, which matches == treating two null texts as equal.
            return _text?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return _text;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // IsEmptyElement must be read before ReadStartElement moves the reader. For <x/> there
            // is no end element to consume, and _text stays null.
            bool wasEmpty = reader.IsEmptyElement;

            reader.ReadStartElement(); // start

            if (!wasEmpty) // catches null strings
            {
                // Only CDATA content is taken. Plain text content is skipped by the loop below,
                // and _text keeps its previous value.
                if (reader.NodeType == XmlNodeType.CDATA)
                {
                    _text = reader.ReadContentAsString();
                }

                // Skips any remaining nodes so that ReadEndElement lands on this element's closing
                // tag.
                while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
                {
                    reader.Skip();
                }

                reader.ReadEndElement(); // end
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteCData(_text);
        }

        #endregion        
    }
}
