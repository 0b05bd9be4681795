/*
 * Converts objects to and from text in two ways. The JSON methods and the generic
 * Serialize/Deserialize/list extensions forward to a swappable ISerializer held in a static
 * property. The DataContract methods build XML directly with DataContractSerializer. The static
 * constructor installs DefaultSerializer, so the forwarding methods work before anything else
 * assigns Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
namespace QuestNotesCommon.Utility
{
    public static class SerializeUtility
    {
        public static string SerializeJson(object obj)
        {
            return Serializer.SerializeJson(obj);
        }
        public static T DeserializeJson<T>(string json)
        {
            return Serializer.DeserializeJson<T>(json);
        }


        /// <summary>各種データにコンバートするメソッド</summary>
        public static string SerializeDataContract<T>(T obj)
        {
            // The using block disposes the XmlWriter before the builder is read, which flushes its
            // buffered output; reading the builder inside the block could return partial XML.
            var contentBuilder = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(contentBuilder))
            {
                var serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(xmlWriter, obj);
            }
            return contentBuilder.ToString();
        }
        /// <summary>各種データにコンバートするメソッド</summary>
        public static object DeserializeDataContract(string elem, Type targetType)
        {
            // Null or empty input, malformed XML and a mismatched root type all end up returning
            // null, so a caller cannot tell a failed parse from a serialized null.
            try
            {
                if (!string.IsNullOrEmpty(elem))
                {
                    using (var sr = new StringReader(elem))
                    using (var reader = XmlReader.Create(sr))
                    {
                        var serializer = new DataContractSerializer(targetType);
                        return serializer.ReadObject(reader);
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return null;
        }
        /// <summary>各種データにコンバートするメソッド</summary>
        public static T DeserializeDataContract<T>(string elem)
        {
            try
            {
                if (!string.IsNullOrEmpty(elem))
                {
                    using (var sr = new StringReader(elem))
                    using (var reader = XmlReader.Create(sr))
                    {
                        var serializer = new DataContractSerializer(typeof(T));
                        return (T)serializer.ReadObject(reader);
                    }
                }
            }
            catch (System.Exception)
            {

            }
            // Same rule as the untyped overload: any failure yields default(T), which is 0 or
            // false rather than null for value types.
            return default(T);
        }

        static SerializeUtility()
        {
            Serializer = new DefaultSerializer();
        }

        /// <summary>
        /// Every forwarding call reads this property, so assigning a new serializer changes all
        /// later calls at once, including the extension methods below.
        /// </summary>
        public static ISerializer Serializer { get; set; }

        public static string Serialize<T>(this T targetObject)
        {
            return Serializer.Serialize(targetObject);
        }
        public static T Deserialize<T>(this string elem)
        {
            return Serializer.Deserialize<T>(elem);
        }

        public static string SerializeList<T>(this IEnumerable<T>enumerable)
        {
            return Serializer.SerializeList(enumerable);
        }
        public static List<T> DeserializeList<T>(this string elem)
        {
            return Serializer.DeserializeList<T>(elem);
        }
    }
}
