/*
 * Converts objects and lists to and from text, as XML through XmlSerializer and as JSON through
 * Json.NET, behind the ISerializer interface. The serializing methods let exceptions propagate.
 * Every deserializing method catches any exception and returns default(T) or null instead, so a
 * caller cannot tell bad input from a stored default. All members are virtual, so a subclass can
 * replace one format and keep the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace QuestNotesCommon.Utility
{
    public class DefaultSerializer : ISerializer
    {
        #region ISerializer メンバ

        public virtual string Serialize<T>(T targetObject)
        {
            // Because a StringWriter reports UTF-16 as its encoding, the XML declaration written
            // here names utf-16.
            StringWriter stringWriter = new StringWriter();
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stringWriter, targetObject);
            string s = stringWriter.ToString();
            stringWriter.Dispose();
            return s;
        }

        public virtual T Deserialize<T>(string elem)
        {
            try
            {
                // Null or empty text skips parsing and falls through to default(T), the same
                // result that malformed XML gives.
                if (!String.IsNullOrEmpty(elem))
                {
                    StringReader sr = new StringReader(elem);
                    return (T)(new XmlSerializer(typeof(T)).Deserialize(sr));
                }
            }
            catch (Exception)
            {
            }
            return default(T);
        }


        public virtual string SerializeList<T>(IEnumerable<T> enumerable)
        {
            // The sequence is enumerated once into a concrete List<T>, because the serializer is
            // built for List<T> and writes a list root element.
            var list = new List<T>(enumerable);
            StringWriter stringWriter = new StringWriter();
            var serializer = new XmlSerializer(typeof(List<T>));
            serializer.Serialize(stringWriter, list);
            string s = stringWriter.ToString();
            stringWriter.Dispose();
            return s;
        }


        public virtual List<T> DeserializeList<T>(string elem)
        {
            try
            {
                // Text that does not begin with '<', including text with leading whitespace,
                // returns null rather than an empty list.
                if (elem != null && elem.StartsWith("<"))//適切にシリアライズされてない場合を紛れ込ませたらExcpetionになる
                {
                    StringReader sr = new StringReader(elem);
                    return (List<T>)(new XmlSerializer(typeof(List<T>)).Deserialize(sr));
                }
            }
            catch (Exception)
            {
            }
            return null;
        }


        public virtual string SerializeJson<T>(T targetObject)
        {
            return JsonConvert.SerializeObject(targetObject);
        }

        public virtual T DeserializeJson<T>(string elem)
        {
            if (String.IsNullOrEmpty(elem))
                return default(T);
            try
            {
                return (JsonConvert.DeserializeObject<T>(elem));
            }
            catch (Exception)
            {
            }
            return default(T);

        }
        #endregion
    }
}
