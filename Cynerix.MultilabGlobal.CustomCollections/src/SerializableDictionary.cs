using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.CustomCollections
{
    /// <summary>
    /// A Dictionary that XmlSerializer (as item/key/value elements) and the binary formatter can write and read back.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// The binary formatter needs this constructor to read the entries back, since Dictionary
        /// stores them through ISerializable.
        /// </summary>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Entries read set the key through the indexer, so a derived class that fills its keys up front is
        /// overwritten rather than rejected.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // An empty element such as <dict/> has no end tag, so nothing is left to read after
            // the first Read.
            var empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;
            // Each entry must be item, then key, then value. Any other order or name throws from
            // ReadStartElement.
            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Only the entries are written here; the caller writes the outer element, and ReadXml
        /// reads past both of its tags.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
