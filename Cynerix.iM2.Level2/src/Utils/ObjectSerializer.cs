namespace Cynerix.iM2.Level2.Utils
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Provides methods that are related to serialization/deserilization.
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// Deserializes the specified instance of <see cref="string"/> into object graph.
        /// </summary>
        /// <typeparam name="T">Type of root object to be deserialized.</typeparam>
        /// <param name="value">An instance of <see cref="string"/> which represents xml.</param>
        /// <returns>Deserialized instance of <typeparamref name="T"/>.</returns>
        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        /// <summary>
        /// Deserializes the specified instance of <see cref="string"/> into object graph.
        /// </summary>
        /// <param name="value">An instance of <see cref="string"/> which represents xml.</param>
        /// <param name="type">Type of root object to be deserialized.</param>
        /// <returns>An instance of <see cref="object"/> that is deserializaed.</returns>
        public static object Deserialize(string value, Type type)
        {
            // create serializer
            XmlSerializer serializer = new XmlSerializer(type);

            // deserialize
            using (StringReader reader = new StringReader(value))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Serializes the value into string.
        /// </summary>
        /// <typeparam name="T">Type of root object to be serialized.</typeparam>
        /// <param name="value">An instance of <typeparamref name="T"/>.</param>
        /// <returns>An instance of <see cref="string"/> that represents xml.</returns>
        public static string Serialize<T>(T value)
        {
            return Serialize(value, typeof(T));
        }

        /// <summary>
        /// Serializes the value into string.
        /// </summary>
        /// <param name="value">An instance of <see cref="object"/>.</param>
        ///<returns>An instance of <see cref="string"/> that represents xml.</returns>
        public static string Serialize(object value)
        {
            // This uses the runtime type, so a derived instance is serialized with its own
            // members; a null value throws NullReferenceException here.
            return Serialize(value, value.GetType());
        }

        /// <summary>
        /// Serializes the value into string.
        /// </summary>
        /// <param name="value">An instance of <see cref="object"/>.</param>
        /// <param name="type">Type of object to be serizlized.</param>
        ///<returns>An instance of <see cref="string"/> that represents xml.</returns>
        public static string Serialize(object value, Type type)
        {
            // initialize builder instance
            var stringBuilder = new System.Text.StringBuilder();

            // serialize
            var serializer = new XmlSerializer(type);
            // Serializing into a StringWriter produces a document whose declaration says UTF-16,
            // whatever encoding the string is later written in.
            using (var stringWriter = new StringWriter(stringBuilder))
            {
                serializer.Serialize(stringWriter, value);
            }

            // return
            return stringBuilder.ToString();
        }
    }
}
