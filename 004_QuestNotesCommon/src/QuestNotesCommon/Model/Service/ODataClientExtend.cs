/*
 * Adds OData query helpers: two Load overloads that run the query inside TaskUtility.Run and
 * return a list, and filters that turn dotted property paths into OData paths and values into
 * literals through ODataParam.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Simple.OData.Client;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ODataクエリの拡張メソッドです。
    /// </summary>
    public static class ODataClientExtend
    {
        /// <summary>
        /// クエリを実行し、結果を非同期に取得します。
        /// </summary>
        public static Task<List<T>> Load<T>(this IClientWithCommand<T> client)
        {
            return PhoneGapSharpCore.Utility.TaskUtility.Run(() => client.FindEntries().ToList());
        }

        /// <summary>
        /// クエリを実行し、結果をTとして非同期に取得します。
        /// </summary>
        public static Task<List<T>> Load<T>(this IClientWithCommand client)
        {
            // A client that is already typed for T takes the typed path and skips the JSON round
            // trip.
            var typedClient = client as IClientWithCommand<T>;
            if (typedClient != null)
            {
                return typedClient.Load();
            }
            // Untyped entries are converted one by one through a JObject into T, so values land
            // only on members whose names match.
            return PhoneGapSharpCore.Utility.TaskUtility.Run(() => client.FindEntries().Select(p => JObject.FromObject(p).ToObject<T>()).ToList());
        }

        /// <summary>
        /// プロパティ(PlayerCharacter/Role のような関連先も可)の値が一致する条件を加えます。
        /// </summary>
        /// <param name="client">クエリ</param>
        /// <param name="path">プロパティのパス</param>
        /// <param name="value">値</param>
        public static IClientWithCommand<T> FilterDeepEqual<T>(this IClientWithCommand<T> client, string path, object value)
        {
            // For the path "PlayerCharacter.Role" and the value "GM", the filter reads
            // PlayerCharacter/Role eq 'GM'.
            return client.Filter(string.Format("{0} eq {1}", ToPath(path), ODataParam.ToLiteral(value)));
        }

        /// <summary>
        /// プロパティ(関連先も可)の文字列が語を含む条件を加えます。
        /// </summary>
        /// <param name="client">クエリ</param>
        /// <param name="path">プロパティのパス</param>
        /// <param name="word">語</param>
        public static IClientWithCommand<T> FilterContains<T>(this IClientWithCommand<T> client, string path, string word)
        {
            // Searching Name for "it's" gives contains(Name,'it''s'), because ToLiteral doubles
            // the quote.
            return client.Filter(string.Format("contains({0},{1})", ToPath(path), ODataParam.ToLiteral(word)));
        }

        private static string ToPath(string path)
        {
            return path.Replace('.', '/');
        }
    }
}
