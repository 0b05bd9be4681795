/*
 * Wraps a value as JSON together with its runtime type name, so a receiver that only knows a base
 * type can rebuild the concrete subclass. Create records GetType().FullName beside the serialized
 * value. Deserialize reads that envelope back, and ResolveType turns the name into a Type, falling
 * back to the requested T whenever the name is missing, cannot be found or is not assignable to T.
 */
using System;
using Newtonsoft.Json;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// 型名つきのJSONです。
    /// 受け取った側は型名から実際の型(メッセージの派生クラスなど)に戻します。
    /// </summary>
    public class TypedJsonObject
    {
        /// <summary>
        /// 値の型の名前(名前空間つき)を取得または設定します。
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 値のJSONを取得または設定します。
        /// </summary>
        public string Json { get; set; }

        /// <summary>
        /// 値から型名つきのJSONを作成します。
        /// </summary>
        /// <param name="value">値</param>
        public static TypedJsonObject Create(object value)
        {
            // A null value gives a null TypeName, and Json.NET writes it as the text "null".
            return new TypedJsonObject
            {
                TypeName = value == null ? null : value.GetType().FullName,
                Json = JsonConvert.SerializeObject(value),
            };
        }

        /// <summary>
        /// 型名つきのJSONの文字列から値を取り出します。
        /// </summary>
        /// <typeparam name="T">受け取る型(型名の型はこの型かその派生型)</typeparam>
        /// <param name="content">型名つきのJSONの文字列</param>
        public static T Deserialize<T>(string content)
        {
            // Empty input and an envelope without Json both give default(T) instead of throwing.
            if (string.IsNullOrEmpty(content))
            {
                return default(T);
            }
            var typedJson = JsonConvert.DeserializeObject<TypedJsonObject>(content);
            if (typedJson == null || typedJson.Json == null)
            {
                return default(T);
            }
            var type = ResolveType(typedJson.TypeName, typeof(T));
            return (T)JsonConvert.DeserializeObject(typedJson.Json, type);
        }

        private static Type ResolveType(string typeName, Type baseType)
        {
            // No stored name, or a name equal to T itself, needs no lookup.
            if (string.IsNullOrEmpty(typeName) || typeName == baseType.FullName)
            {
                return baseType;
            }
            // Type.GetType with a namespace-qualified name only searches the calling assembly and
            // mscorlib, so T's own assembly is tried next and then every loaded assembly, stopping
            // at the first hit.
            var type = Type.GetType(typeName) ?? baseType.Assembly.GetType(typeName);
            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            // Rejecting unrelated types keeps the cast in Deserialize valid; for example, a name
            // that resolves to a type not derived from T is read as T instead.
            if (type == null || !baseType.IsAssignableFrom(type))
            {
                return baseType;
            }
            return type;
        }
    }
}
