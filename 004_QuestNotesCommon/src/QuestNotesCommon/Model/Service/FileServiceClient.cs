/*
 * Builds storage URLs for uploaded files and sends upload, resource-upload and rollback requests,
 * each through a fresh web client from CreateWebClient. Request parameters travel as HTTP headers
 * rather than in the body, so ID and free-text values are percent-escaped first, and the body
 * carries only the file stream. Every request gets the device header and, when a user token
 * exists, the user token headers.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ファイル(画像・シナリオなど)をストレージにアップロードし、その参照URLを扱うクラスです。
    /// </summary>
    public class FileServiceClient
    {
        /// <summary>
        /// ストレージのルートURLです。ファイルは {StorageUrl}{アップロードの種類}/{ID} に置かれます。
        /// </summary>
        public const string StorageUrl = "https://storage.notes-app.example/";

        /// <summary>
        /// アップロードAPIのURLです。
        /// </summary>
        public const string UploadUrl = StorageUrl + "Api/Upload.ashx";

        /// <summary>
        /// データに紐づくリソースのアップロードAPIのURLです。
        /// </summary>
        public const string UploadResourceUrl = StorageUrl + "Api/UploadResource.ashx";

        /// <summary>
        /// 一つ前に保存したバージョンに戻すAPIのURLです。
        /// </summary>
        public const string RollbackUrl = StorageUrl + "Api/Rollback.ashx";

        /// <summary>
        /// アップロードしたファイルの参照URLを取得します。
        /// </summary>
        /// <param name="type">アップロードの種類</param>
        /// <param name="id">ファイルのID</param>
        public string GetPath(UploadType type, string id)
        {
            // The type name is lower-cased in the path, while the upload headers send it
            // unchanged. For a type named Image and ID "a b", this yields the storage root plus
            // "image/a%20b".
            return StorageUrl + type.ToString().ToLower() + "/" + Uri.EscapeDataString(id);
        }

        /// <summary>
        /// ファイルをアップロードします。
        /// </summary>
        /// <param name="key">アップロード先の所有者(キャラクターIDやシナリオID)</param>
        /// <param name="stream">ファイルの内容</param>
        /// <param name="type">アップロードの種類</param>
        /// <param name="id">ファイルのID</param>
        /// <param name="contentType">ファイルのContent-Type、nullならサーバーが判定する</param>
        public Task<string> Upload(string key, Stream stream, UploadType type, string id, string contentType = null)
        {
            // Key and ID are escaped so that any characters survive as header values. Both must be
            // non-null, because Uri.EscapeDataString throws on null.
            var client = this.CreateWebClient();
            client.Headers.Add("key", Uri.EscapeDataString(key));
            client.Headers.Add("type", type.ToString());
            client.Headers.Add("id", Uri.EscapeDataString(id));
            // Omitting the header, rather than sending it empty, leaves the content-type decision
            // to the server.
            if (!string.IsNullOrEmpty(contentType))
            {
                client.Headers.Add("contentType", contentType);
            }
            return client.UploadTaskAsync(UploadUrl, stream);
        }

        /// <summary>
        /// データ(スキル・アイテムなど)に紐づくリソースをアップロードします。
        /// </summary>
        /// <param name="id">データのID</param>
        /// <param name="type">リソースの種類</param>
        /// <param name="name">リソースの名前</param>
        /// <param name="description">リソースの説明</param>
        /// <param name="stream">ファイルの内容</param>
        public Task<string> UploadResource(string id, ResourceType type, string name, string description, Stream stream)
        {
            var client = this.CreateWebClient();
            client.Headers.Add("id", Uri.EscapeDataString(id));
            client.Headers.Add("type", type.ToString());
            // A null name or description becomes an empty string before escaping, so these two
            // fields are optional while id is not.
            client.Headers.Add("name", Uri.EscapeDataString(name ?? ""));
            client.Headers.Add("description", Uri.EscapeDataString(description ?? ""));
            return client.UploadTaskAsync(UploadResourceUrl, stream);
        }

        /// <summary>
        /// アップロードしたファイルを一つ前に保存したバージョンに戻します。
        /// </summary>
        /// <param name="key">アップロード先の所有者</param>
        /// <param name="type">アップロードの種類</param>
        /// <param name="id">ファイルのID</param>
        public Task<string> Rollback(string key, UploadType type, string id)
        {
            var client = this.CreateWebClient();
            client.Headers.Add("key", Uri.EscapeDataString(key));
            client.Headers.Add("type", type.ToString());
            client.Headers.Add("id", Uri.EscapeDataString(id));
            // Rollback posts no body; the target is identified entirely by the key, type and id
            // headers.
            return client.UploadTaskAsync(RollbackUrl);
        }

        /// <summary>
        /// ログイン中のユーザーのトークンをつけたHTTPクライアントを生成します。
        /// </summary>
        private IWebClient CreateWebClient()
        {
            // A new client per request keeps the headers of one call out of the next.
            var client = DependencyUtility.Current.CreateWebClient();
            var token = UserDataManager.UserToken;
            // Without a token, the user headers are skipped and the request goes out with only the
            // device header.
            if (token != null)
            {
                client.Headers.Add("userId", token.Id);
                client.Headers.Add("token", token.Key);
            }
            client.Headers.Add(DevicesExtend.DeviceHeaderName, DependencyUtility.Current.GetDeviceType().GetDeviceId());
            return client;
        }
    }
}
