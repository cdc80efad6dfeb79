using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Tekla.XmlSerialization
{
    /// <summary>
    /// Provides extensions methods for serializing Xml.
    /// </summary>
    public static class XmlSerializationExtensions
    {
        /// <summary>
        /// One serializer is cached per type and reused for the process lifetime, because
        /// constructing an XmlSerializer generates code and is costly. The concurrent dictionary
        /// lets several threads share the cache.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Shared by every stream write. Entitize writes line breaks inside text as character
        /// references, so they survive a later read instead of being normalized.
        /// </summary>
        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings
        {
            Indent = true,
            IndentChars = "  ",
            NewLineHandling = NewLineHandling.Entitize
        };

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="stream"/> to an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the returned object. 
        /// </typeparam>
        /// <param name="stream">
        /// A <see cref="Stream"/> that contains Xml to deserialize.
        /// </param>
        /// <returns>
        /// An object of type <typeparamref name="T"/>.
        /// </returns>
        public static T ReadXml<T>(this Stream stream)
        {
            // The cast throws when type T and the deserialized object do not agree, for example
            // when T is a base type registered without XmlInclude.
            return (T)ReadXml(stream, typeof(T));
        }

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="reader"/> to an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the returned object. 
        /// </typeparam>
        /// <param name="reader">
        /// A <see cref="TextReader"/> that contains Xml to deserialize.
        /// </param>
        /// <returns>
        /// An object of type <typeparamref name="T"/>.
        /// </returns>
        public static T ReadXml<T>(this TextReader reader)
        {
            return (T)ReadXml(reader, typeof(T));
        }

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="reader"/>  to an object of type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the returned object. 
        /// </typeparam>
        /// <param name="reader">
        /// An <see cref="XmlReader"/> that contains Xml to deserialize.
        /// </param>
        /// <returns>
        /// An object of type <typeparamref name="T"/>.
        /// </returns>
        public static T ReadXml<T>(this XmlReader reader)
        {
            return (T)ReadXml(reader, typeof(T));
        }

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="stream"/> to an object of the specified <paramref name="type"/>.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream"/> that contains Xml to deserialize.
        /// </param>
        /// <param name="type">
        /// The type the object to deserialize to. 
        /// </param>
        /// <returns>
        /// An object of the specified <paramref name="type"/>.
        /// </returns>
        public static object ReadXml(this Stream stream, Type type)
        {
            // The reader wrapping the stream is disposed when deserialization ends, so the
            // stream's position is only as far as the reader buffered.
            using (var reader = XmlReader.Create(stream))
            {
                // The serializer must be for the same type that was written, or the root element
                // will not match and deserialization throws.
                return GetXmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="reader"/> to an object of the specified <paramref name="type"/>.
        /// </summary>
        /// <param name="reader">
        /// A <see cref="TextReader"/> that contains Xml to deserialize.
        /// </param>
        /// <param name="type">
        /// The type the object to deserialize to. 
        /// </param>
        /// <returns>
        /// An object of the specified <paramref name="type"/>.
        /// </returns>
        public static object ReadXml(this TextReader reader, Type type)
        {
            // The TextReader and XmlReader overloads use the caller's reader directly and leave
            // disposing it to the caller.
            return GetXmlSerializer(type).Deserialize(reader);
        }

        /// <summary>
        /// Deserializes Xml from the specified <paramref name="reader"/> to an object of the specified <paramref name="type"/>.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="XmlReader"/> that contains Xml to deserialize.
        /// </param>
        /// <param name="type">
        /// The type the object to deserialize to. 
        /// </param>
        /// <returns>
        /// An object of the specified <paramref name="type"/>.
        /// </returns>
        public static object ReadXml(this XmlReader reader, Type type)
        {
            return GetXmlSerializer(type).Deserialize(reader);
        }

        /// <summary>
        /// Serializes the specified <paramref name="item"/> to the specified <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="Stream"/> to serialize the item to.
        /// </param>
        /// <param name="item">
        /// The object to serialize.
        /// </param>
        public static void WriteXml(this Stream stream, object item)
        {
            // Disposing the XmlWriter flushes it into the stream; the stream itself is left to the
            // caller.
            using (var writer = XmlWriter.Create(stream, XmlWriterSettings))
            {
                // The runtime type of item is used, not the declared type, so a derived instance
                // is written with its own serializer. A null item throws here before anything is
                // written.
                GetXmlSerializer(item.GetType()).Serialize(writer, item);
            }
        }

        /// <summary>
        /// Serializes the specified <paramref name="item"/> to the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="TextWriter"/> to serialize the item to.
        /// </param>
        /// <param name="item">
        /// The item to serialize.
        /// </param>
        public static void WriteXml(this TextWriter writer, object item)
        {
            GetXmlSerializer(item.GetType()).Serialize(writer, item);
        }

        /// <summary>
        /// Serializes the specified <paramref name="item"/> to the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="XmlWriter"/> to serialize the item to.
        /// </param>
        /// <param name="item">
        /// The item to serialize.
        /// </param>
        public static void WriteXml(this XmlWriter writer, object item)
        {
            GetXmlSerializer(item.GetType()).Serialize(writer, item);
        }

        /// <summary>
        /// Gets an <see cref="XmlSerializer"/> for the specified <paramref name="type"/>. 
        /// </summary>
        /// <param name="type">
        /// The type to get the <see cref="XmlSerializer"/> for. 
        /// </param>
        /// <returns>
        /// An <see cref="XmlSerializer"/> for the specified <paramref name="type"/>.
        /// </returns>
        public static XmlSerializer GetXmlSerializer(this Type type)
        {
            // GetOrAdd may run the factory more than once when threads race on a new type; only
            // one instance is stored and every caller then gets that one.
            return Serializers.GetOrAdd(type, missingType =>
                new XmlSerializer(missingType));
        }
    }
}
