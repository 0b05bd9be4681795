/*
 * Turns the service client's callback-style calls into Tasks and chains a full reconnect. Most
 * Get* methods create a TaskCompletionSourceExtend, queue the client call through
 * UserDataManager.AsyncContext.RequestAsync with the flag true, and return the source's task at
 * once. The client then completes that source. CreateAndRelogin chains four steps: close the
 * connection, authenticate, open a new client and log in. ForwardFailure copies any fault or
 * cancellation from each step onto the returned task. Credentials, the user token, the favorites
 * list and the log view all come from the shared static UserDataManager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Message;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Extend
{
    /// <summary>
    /// サーバクライアント拡張クラス
    /// </summary>
    public static class ServiceClientExtend
    {
        /// <summary>
        /// お気に入りに追加完了時通知
        /// </summary>
        /// <param name="favorite">追加したお気に入り</param>
        public static void AddFavoriteCompleted(Favorite favorite)
        {
            //お気に入りに追加しました
            UserDataManager.MainView.LogView.AddMessage(string.Format("{0}をブックマークに追加しました。", favorite.ToString()));
            //お気に入りに加える
            UserDataManager.User.Favorite.Add(favorite);
        }

        /// <summary>
        /// 接続を閉じ、再認証して新しいクライアントでログインし直します
        /// </summary>
        /// <param name="client">現在のクライアント</param>
        /// <param name="characterId">ログインするキャラクターID</param>
        public static Task<IServiceClient> CreateAndRelogin(this IServiceClient client, string characterId)
        {
            // The returned task completes successfully only when LoginAsync calls back with the
            // new client. A fault or cancellation in authentication or opening reaches it through
            // ForwardFailure.
            TaskCompletionSource<IServiceClient> taskSource = new TaskCompletionSource<IServiceClient>();

            //今の接続を閉じる
            if (client != null)
                client.CloseConnection();

            //認証し直す
            ServiceAuthenticator authenticator = new ServiceAuthenticator();
            // UserId and Password are read from UserDataManager at call time, so the values stored
            // there at that moment are the ones used.
            var authTask = authenticator.AuthenticateAsync(UserDataManager.UserId, UserDataManager.Password);
            // Without this forwarding, a failed authentication would leave the returned task
            // pending forever, because the continuation below just returns on failure.
            ForwardFailure(authTask, taskSource);
            // ContinueWithHandled runs for every final state of authTask, so success has to be
            // checked inside the continuation.
            authTask.ContinueWithHandled(result =>
                {
                    // On fault or cancellation, ForwardFailure has already set the outcome, so
                    // nothing more happens here.
                    if (authTask.Status != TaskStatus.RanToCompletion)
                        return;
                    // A fresh client comes from the dependency provider, and the old client is not
                    // reused after CloseConnection.
                    IServiceClient newClient = DependencyUtility.Current.CreateService();
                    var openTask = newClient.Open();
                    // Same pattern as authentication: a failed or canceled Open faults or cancels
                    // the returned task rather than leaving it pending.
                    ForwardFailure(openTask, taskSource);
                    openTask.ContinueWithHandled(task2 =>
                        {
                            if (openTask.Status != TaskStatus.RanToCompletion)
                                return;
                            // The login runs with the token held in UserDataManager.UserToken and
                            // the given character ID. The callback hands newClient to the caller
                            // through the task.
                            newClient.LoginAsync(UserDataManager.UserToken, characterId, () => taskSource.SetResult(newClient));
                        });
                });

            // Returned before any of the steps finish, so the caller waits on this task.
            return taskSource.Task;
        }

        /// <summary>
        /// With NotOnRanToCompletion, the continuation runs only for canceled or faulted tasks. A
        /// canceled task becomes TrySetCanceled. A faulted task passes its unwrapped
        /// InnerExceptions, so a single failure surfaces as that exception and not as a nested
        /// AggregateException. The Try* calls do not throw if the source is already completed.
        /// </summary>
        private static void ForwardFailure<T>(Task task, TaskCompletionSource<T> source)
        {
            task.ContinueWith(t =>
                {
                    if (t.IsCanceled)
                        source.TrySetCanceled();
                    else
                        source.TrySetException(t.Exception.InnerExceptions);
                }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// 部屋にいるキャラクターを取得します
        /// </summary>
        public static Task<IEnumerable<string>> GetRoomCharacterTaskAsync(this IServiceClient client, string id)
        {
            // The source itself is passed to the client as the completion target. The request is
            // queued through RequestAsync, so the task may be returned before the client call has
            // even started.
            TaskCompletionSourceExtend<IEnumerable<string>> taskCompSource = new TaskCompletionSourceExtend<IEnumerable<string>>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    // The client call is expected to complete taskCompSource with the room's
                    // character list or with an error.
                    client.GetRoomCharacterAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// アイテムシリーズを取得します
        /// </summary>
        public static Task<ItemSeries> GetItemSeriesTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the ItemSeries for the given ID.
            TaskCompletionSourceExtend<ItemSeries> taskCompSource = new TaskCompletionSourceExtend<ItemSeries>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetItemSeriesAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// プレイヤーキャラクターを取得します
        /// </summary>
        public static Task<PlayerCharacter> GetPlayerCharacterTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the PlayerCharacter for the given ID.
            TaskCompletionSourceExtend<PlayerCharacter> taskCompSource = new TaskCompletionSourceExtend<PlayerCharacter>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetPlayerCharacterAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// キャラクターの基本情報を取得します
        /// </summary>
        public static Task<CharacterBase> GetCharacterBaseTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the CharacterBase for the given ID.
            TaskCompletionSourceExtend<CharacterBase> taskCompSource = new TaskCompletionSourceExtend<CharacterBase>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetCharacterBaseAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// キャラクターのシナリオを取得します
        /// </summary>
        public static Task<CharacterScenario> GetCharacterScenarioTaskAsync(this IServiceClient client, string id)
        {
            TaskCompletionSourceExtend<CharacterScenario> taskCompSource = new TaskCompletionSourceExtend<CharacterScenario>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    // This overload always sends the current UserDataManager.UserToken with
                    // isActive false. The overload below takes both values explicitly.
                    client.GetCharacterScenarioAsync(UserDataManager.UserToken, id, false, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// アイテムを取得します
        /// </summary>
        public static Task<Item> GetItemTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Item for the given ID.
            TaskCompletionSourceExtend<Item> taskCompSource = new TaskCompletionSourceExtend<Item>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetItemAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// スキルを取得します
        /// </summary>
        public static Task<Skill> GetSkillTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Skill for the given ID.
            TaskCompletionSourceExtend<Skill> taskCompSource = new TaskCompletionSourceExtend<Skill>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetSkillAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// キャラクターを取得します
        /// </summary>
        public static Task<Character> GetCharacterTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Character for the given ID.
            // GetCharacterWithFlagTaskAsync selects parts of it with a flag.
            TaskCompletionSourceExtend<Character> taskCompSource = new TaskCompletionSourceExtend<Character>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetCharacterAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// キャラクターのスキルを取得します
        /// </summary>
        public static Task<CharacterSkill> GetCharacterSkillTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the CharacterSkill for the given ID.
            TaskCompletionSourceExtend<CharacterSkill> taskCompSource = new TaskCompletionSourceExtend<CharacterSkill>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetCharacterSkillAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// シナリオを取得します
        /// </summary>
        public static Task<Scenario> GetScenarioTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Scenario for the given ID.
            TaskCompletionSourceExtend<Scenario> taskCompSource = new TaskCompletionSourceExtend<Scenario>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetScenarioAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// トークンを指定してキャラクターのシナリオを取得します
        /// </summary>
        public static Task<CharacterScenario> GetCharacterScenarioTaskAsync(this IServiceClient client, IdentifyToken token, string id, bool isActive)
        {
            TaskCompletionSourceExtend<CharacterScenario> taskCompSource = new TaskCompletionSourceExtend<CharacterScenario>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    // The token and isActive are passed through unchanged, so a caller can query
                    // with another user's token or with the active flag set.
                    client.GetCharacterScenarioAsync(token, id, isActive, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// キャラクターのアイテムを取得します
        /// </summary>
        public static Task<CharacterItem> GetCharacterItemTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the CharacterItem for the given ID.
            TaskCompletionSourceExtend<CharacterItem> taskCompSource = new TaskCompletionSourceExtend<CharacterItem>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetCharacterItemAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// クラスを取得します
        /// </summary>
        public static Task<Class> GetClassTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Class for the given ID.
            TaskCompletionSourceExtend<Class> taskCompSource = new TaskCompletionSourceExtend<Class>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetClassAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// パーティを取得します
        /// </summary>
        public static Task<Party> GetPartyTaskAsync(this IServiceClient client, string id)
        {
            // Same queued pattern, completing with the Party for the given ID.
            TaskCompletionSourceExtend<Party> taskCompSource = new TaskCompletionSourceExtend<Party>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetPartyAsync(id, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }

        /// <summary>
        /// 返信メッセージを送り、完了を待つタスクを返します
        /// </summary>
        public static Task SendReplyMessageAsTask(this IServiceClient client, MessageBase message)
        {
            // Unlike the Get* methods, this sends directly without RequestAsync. The bool result
            // only marks that the send callback ran.
            TaskCompletionSourceExtend<bool> taskCompSource = new TaskCompletionSourceExtend<bool>();
            client.SendReplyMessage(message, () => taskCompSource.SetResult(true), false);
            return taskCompSource.Task;
        }

        /// <summary>
        /// ローディングを表示して画面遷移のメッセージを送ります
        /// </summary>
        /// <param name="loadText">ローディングに表示する文字列</param>
        /// <param name="navigationType">遷移の種類</param>
        public static void SendReturnMessage(this IServiceClient client, string loadText, NavigateSpecialType navigationType)
        {
            // Completing MainViewLoadTask releases anything waiting on the main view load.
            // TrySetResult keeps repeated calls from throwing.
            UserDataManager.AsyncContext.MainViewLoadTask.TrySetResult(true);
            // The returned loading ID is kept so that exactly this indicator is closed later.
            string loadingId = DependencyUtility.Current.ShowLoading(loadText);
            // Cached character scenarios are cleared before the navigation, so later reads fetch
            // fresh data.
            DataContainerManager.CharacterScenarioContainer.Clear();

            //送信後にローディングを閉じる
            Action closeLoading = () => DependencyUtility.Current.CloseLoading(loadingId);
            NavigateSpecialMessage message = new NavigateSpecialMessage();
            message.Type = navigationType;
            // closeLoading is the send-completion callback, so the loading indicator stays visible
            // until the message has been sent.
            client.SendReplyMessage(message, closeLoading, false);
        }

        /// <summary>
        /// 取得するデータをフラグで指定してキャラクターを取得します
        /// </summary>
        public static Task<Character> GetCharacterWithFlagTaskAsync(this IServiceClient client, string characterId, GetCharacterDataFlag flag)
        {
            // The flag tells the server which parts of the character to include. Otherwise this
            // follows the same queued pattern as the other Get* methods.
            TaskCompletionSourceExtend<Character> taskCompSource = new TaskCompletionSourceExtend<Character>();
            UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    client.GetCharacterWithFlagAsync(characterId, flag, taskCompSource);
                }, true);
            return taskCompSource.Task;
        }
    }
}
