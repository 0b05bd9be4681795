/*
 * Logs a user in against the game server's authenticate endpoint and, on success, records the
 * credentials and a token in UserDataManager. AuthenticateAsync returns a TaskCompletionSource
 * task that the upload's continuation completes, so callers can await the server's answer. Empty
 * input gives false with no request sent, an empty reply body gives false, and a transport fault
 * becomes the task's exception.
 */
using System;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ユーザーIDとパスワードでゲームサーバーの認証を行い、通信に使うトークンを受け取るクラスです。
    /// </summary>
    public class ServiceAuthenticator
    {
        /// <summary>
        /// 認証APIのURLです。ヘッダーのid・password・deviceで認証し、本文でトークンのキーを返します(失敗時は空)。
        /// </summary>
        public const string AuthenticateUrl = "https://www.game-host.example/Api/authenticate.ashx";

        /// <summary>
        /// 認証します。成功した場合は UserDataManager の UserId・Password・UserToken を設定します。
        /// </summary>
        /// <param name="id">ユーザーID</param>
        /// <param name="password">パスワード</param>
        /// <returns>認証できた場合はtrue。通信に失敗した場合は例外で終わります。</returns>
        public Task<bool> AuthenticateAsync(string id, string password)
        {
            var taskSource = new TaskCompletionSource<bool>();
            // An empty id or password never reaches the server: the task comes back already
            // completed with false.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(password))
            {
                taskSource.SetResult(false);
                return taskSource.Task;
            }

            // The device is read once and used both for the request header and for the stored
            // token, so the two always match.
            var device = DependencyUtility.Current.GetDeviceType();
            var client = DependencyUtility.Current.CreateWebClient();
            client.Headers.Add("id", id);
            client.Headers.Add("password", password);
            client.Headers.Add(DevicesExtend.DeviceHeaderName, device.GetDeviceId());
            client.UploadTaskAsync(AuthenticateUrl).ContinueWith(p =>
            {
                if (p.Exception != null)
                {
                    // Passing InnerExceptions removes one AggregateException layer, so an awaiting
                    // caller sees the transport error itself.
                    taskSource.SetException(p.Exception.InnerExceptions);
                    return;
                }
                // The body is trimmed first, so a reply made only of whitespace or a newline
                // counts as a refusal rather than a key.
                var key = p.Result == null ? null : p.Result.Trim();
                if (string.IsNullOrEmpty(key))
                {
                    taskSource.SetResult(false);
                    return;
                }
                // UserDataManager is written only on success, so a failed attempt leaves any
                // earlier login in place.
                UserDataManager.UserId = id;
                UserDataManager.Password = password;
                UserDataManager.UserToken = new IdentifyToken { Id = id, Key = key, Device = device };
                taskSource.SetResult(true);
            });
            return taskSource.Task;
        }
    }
}
