using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Xunit;

namespace Cynerix.MultilabGlobal.CustomCollections.Tests
{
    public class Entity
    {
        public SerializableDictionary<string, object> Parameters { get; set; } = new SerializableDictionary<string, object>();
        public string Name { get; set; }
    }

    public class SerializableDictionaryTests
    {
        static SerializableDictionary<string, object> Sample()
        {
            // Int, string, DateTime and a null value, so the round trip must keep each value's
            // type and the null entry.
            return new SerializableDictionary<string, object> { { "id", 7 }, { "name", "ladle 3" }, { "at", new DateTime(2020, 5, 1, 8, 30, 0) }, { "none", null } };
        }

        [Fact]
        public void RoundTripsThroughXmlSerializerInsideAnEntity()
        {
            var serializer = new XmlSerializer(typeof(Entity));
            var writer = new StringWriter();
            // Name follows Parameters, so it also checks that reading the dictionary stops at its
            // end.
            serializer.Serialize(writer, new Entity { Parameters = Sample(), Name = "after" });

            var read = (Entity)serializer.Deserialize(new StringReader(writer.ToString()));

            // Sample() builds a new instance each time; the comparison is by content.
            Assert.Equal(Sample(), read.Parameters);
            Assert.Equal("after", read.Name);
        }

        [Fact]
        public void RoundTripsThroughBinaryFormatter()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, Sample());
            // Rewind, or Deserialize would start reading at the end of the stream.
            stream.Position = 0;

            Assert.Equal(Sample(), (SerializableDictionary<string, object>)new BinaryFormatter().Deserialize(stream));
        }
    }
}
