/*
 * Holds register-telegram blocks and nested collections keyed by offset, and passes Reset,
 * CheckForChanges and byte-order changes down through that tree. It implements IXmlSerializable by
 * hand. WriteXml emits the collection's settings in a fixed element order, followed by a
 * BlockItems list in which each item carries its offset, the child's runtime type name and the
 * child serialized by an XmlSerializer for that type. ReadXml reads the same order back, resolves
 * each type by name and re-adds the child at its offset. A dictionary created per call caches one
 * XmlSerializer per child type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Level2.Utils;
using System.Xml.Serialization;

namespace Cynerix.iM2.Level2.Configuration.RegisterTelegrams
{
    /// <summary>
    /// Describes a <see cref="RegisterTelegramBlockCollection"/>, which consist of key/value pairs,
    /// where the key represents the offset relative to the containing Parent and value a <see cref="DataObjectBase"/> instance.
    /// </summary>
    public class RegisterTelegramBlockCollection : DataCollection, IXmlSerializable
    {
        #region CONSTRUCTION

        /// <summary>
        /// Creates a new <see cref="RegisterTelegramBlockCollection"/> instance
        /// </summary>
        public RegisterTelegramBlockCollection()
        {
            // The GUID suffix gives each new collection a distinct default name: the type name, an
            // underscore and a new GUID. ReadXml later overwrites it with the stored name.
            Name = string.Format("{0}_{1}", GetType().Name, Guid.NewGuid());
        }

        #endregion CONSTRUCTION

        #region MEMBERS

        /// <summary>
        /// Does a reset.
        /// </summary>
        public void Reset(Level2.DataLayer.Data level2Data)
        {
            // Direct blocks are reset before nested collections, and each nested collection
            // repeats that order over its own children, so the whole subtree is visited
            // depth-first. Children of any other type are skipped by the OfType filters.
            foreach (RegisterTelegramBlock registerTelegramBlock in this.OfType<RegisterTelegramBlock>())
            {
                registerTelegramBlock.Reset(level2Data);
            }
            foreach (RegisterTelegramBlockCollection registerTelegramCollection in this.OfType<RegisterTelegramBlockCollection>())
            {
                registerTelegramCollection.Reset(level2Data);
            }
        }

        /// <summary>
        /// Checks the contained blocks and collections for changes.
        /// </summary>
        public void CheckForChanges(Level2.DataLayer.Data level2Data)
        {
            // Uses the same traversal as Reset: direct blocks first, then nested collections
            // recurse, and children of other types are not checked.
            foreach (RegisterTelegramBlock registerTelegramBlock in this.OfType<RegisterTelegramBlock>())
            {
                registerTelegramBlock.CheckForChanges(level2Data);
            }
            foreach (RegisterTelegramBlockCollection registerTelegramCollection in this.OfType<RegisterTelegramBlockCollection>())
            {
                registerTelegramCollection.CheckForChanges(level2Data);
            }
        }

        /// <summary>
        /// Gives this collection and every block in it, nested collections included, the byte order.
        /// </summary>
        public void SetByteOrder(ByteOrder byteOrder)
        {
            ByteOrder = byteOrder;
            foreach (DataObjectBase child in this)
            {
                // Nested collections get the order through a recursive call, so their own children
                // are reached as well. Any other child only has its ByteOrder property set.
                var collection = child as RegisterTelegramBlockCollection;
                if (collection != null)
                {
                    collection.SetByteOrder(byteOrder);
                }
                else
                {
                    child.ByteOrder = byteOrder;
                }
            }
        }

        #endregion MEMBERS

        #region ISerializable members

        /// <summary>
        /// Returns an XML Schema representation of this instance.
        /// <see cref="System.Xml.Serialization.IXmlSerializable"/>
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Creates an instance from an Xml Reader.
        /// <see cref="System.Xml.Serialization.IXmlSerializable"/>
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // This cache is local to the call. A nested collection deserialized below runs its own
            // ReadXml and builds its own cache.
            Dictionary<Type, XmlSerializer> xmlSerializerDictionaryCache = new Dictionary<Type, XmlSerializer>();
            // Skips ahead to Name. The settings after it must appear in exactly the order WriteXml
            // writes them, because each ReadElementContentAsString consumes the current element
            // whatever its name. bool.Parse and Enum.Parse throw on text they cannot parse.
            reader.ReadToFollowing("Name");
            Name = reader.ReadElementContentAsString();
            IsGuarding = bool.Parse(reader.ReadElementContentAsString());
            IsCollating = bool.Parse(reader.ReadElementContentAsString());
            ByteSwappingMode = (ByteSwappingMode)Enum.Parse(typeof(ByteSwappingMode), reader.ReadElementContentAsString());
            ByteOrder = (ByteOrder)Enum.Parse(typeof(ByteOrder), reader.ReadElementContentAsString());
            Capacity = int.Parse(reader.ReadElementContentAsString());
            reader.MoveToContent();
            // An empty BlockItems element has no end tag, so IsEmptyElement is captured before
            // ReadStartElement consumes it. In that case the loop never runs.
            bool hasBlockItems = !reader.IsEmptyElement;
            reader.ReadStartElement("BlockItems");
            while (hasBlockItems)
            {
                int offset = 0;
                Type blockType = null;
                DataObjectBase dataObjectBase = null;
                // The closing BlockItems element ends the loop, so only this collection's own
                // items are read.
                if (reader.MoveToContent() != System.Xml.XmlNodeType.Element)
                {
                    reader.ReadEndElement();
                    break;
                }
                reader.ReadStartElement("BlockItem");
                // Each BlockItem must hold Offset, then BlockType, then a Block wrapper.
                // Type.GetType is called with throwOnError true and a case-sensitive match, so a
                // type name that cannot be resolved throws instead of yielding null.
                offset = int.Parse(reader.ReadElementContentAsString()); 
                blockType = Type.GetType(reader.ReadElementContentAsString(), true, false);
                // Enters the Block element. The serializer then reads the child's own root
                // element, and the two ReadEndElement calls close Block and then BlockItem.
                reader.ReadStartElement();
                dataObjectBase = (DataObjectBase)GetSerializer(blockType, ref xmlSerializerDictionaryCache).Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // The child goes back at its stored offset. For example, an item written with
                // Offset 4 is re-added under key 4.
                Add(dataObjectBase, offset);
            }
            // Consumes the end tag of the element that wraps this collection, leaving the reader
            // positioned after it.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes this instance to an Xml Writer.
        /// <see cref="System.Xml.Serialization.IXmlSerializable"/>
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            Dictionary<Type, XmlSerializer> xmlSerializerDictionaryCache = new Dictionary<Type, XmlSerializer>();
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("IsGuarding", IsGuarding.ToString());
            writer.WriteElementString("IsCollating", IsCollating.ToString());
            writer.WriteElementString("ByteSwappingMode", ByteSwappingMode.ToString());
            writer.WriteElementString("ByteOrder", ByteOrder.ToString());
            writer.WriteElementString("Capacity", Capacity.ToString());
            writer.WriteStartElement("BlockItems");
            // When _childsByOffset is null an empty BlockItems element is written, and ReadXml
            // handles that through its IsEmptyElement check.
            if (_childsByOffset != null)
            {
                foreach (KeyValuePair<int, DataObjectBase> childByOffset in _childsByOffset)
                {
                    writer.WriteStartElement("BlockItem");
                    writer.WriteElementString("Offset", childByOffset.Key.ToString());
                    // The runtime type's full name is stored so that ReadXml can choose the
                    // matching serializer for each derived block type. The serializer writes its
                    // own root element inside Block.
                    writer.WriteElementString("BlockType", childByOffset.Value.GetType().FullName);
                    writer.WriteStartElement("Block");
                    GetSerializer(childByOffset.Value.GetType(), ref xmlSerializerDictionaryCache).Serialize(writer, childByOffset.Value);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        #endregion ISerializable members

        #region XML Helper MEMBERS

        /// <summary>
        /// Gets a certain serializer.
        /// </summary>
        protected XmlSerializer GetSerializer<T>(ref Dictionary<Type, XmlSerializer> serializers)
        {
            // Generic shortcut to the Type overload below.
            return GetSerializer(typeof(T), ref serializers);
        }

        /// <summary>
        /// Get a certain serializer.
        /// </summary>
        protected XmlSerializer GetSerializer(Type type, ref Dictionary<Type, XmlSerializer> serializers)
        {
            // Each type's serializer is built at most once per dictionary and reused afterwards.
            // The ref parameter is never reassigned here.
            if (!serializers.ContainsKey(type))
            {
                serializers.Add(type, new XmlSerializer(type));
            }
            return serializers[type];
        }

        #endregion XML Helper MEMBERS
    }
}
