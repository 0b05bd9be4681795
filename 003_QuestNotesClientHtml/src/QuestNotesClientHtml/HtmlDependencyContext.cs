/*
 * Implements the shared dependency context for the HTML client. Notices, detail views and text
 * inputs are shown as views of this client, and loading indicators are popups tracked by generated
 * ids. The service client and scenario loaders are also created here. Both notify methods open the
 * same modal dialog and return its task. The loading dictionary is only touched under a lock on
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesClientHtml.View;
using QuestNotesClientHtml.View.Common;
using QuestNotesClientHtml.View.Main.Panel;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Service.ScenarioLoader;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesClientHtml
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// HTMLクライアントのコンテキストです。
    /// 画面表示と通信はHTMLクライアントのビューで行い、端末にしか分からないこと
    /// (端末の種類、バージョン、リソースのパス、HTTP通信、ページを開く、ファイル選択)は端末ごとの派生クラスで実装します。
    /// </summary>
    public abstract class HtmlDependencyContext : DependencyContextBase
    {
        /// <summary>
        /// 表示中のローディング(IDごと)
        /// </summary>
        private readonly Dictionary<string, Popup> _loadings = new Dictionary<string, Popup>();

        public override Task<bool?> ShowModalNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null)
        {
            return DialogView.ShowModalDialogTaskAsync(message, button, type, character);
        }

        public override Task<bool?> ShowNotifyTaskAsync(string message, NotifyWindowButton button = NotifyWindowButton.OK, NotifyWindowType type = NotifyWindowType.Info, Character character = null)
        {
            // HTMLクライアントの通知はダイアログで表示する
            return DialogView.ShowModalDialogTaskAsync(message, button, type, character);
        }

        public override Task ShowDetailViewTaskAsync(IDetailData data, TimeSpan? closeTime = null)
        {
            DetailView.Show(data);
            // With no closeTime, the view stays open until something else closes it. With one, the
            // returned task is the delay followed by closing the view on the dispatcher, so it
            // completes only after the view is closed.
            if (closeTime == null)
            {
                return TaskUtility.True;
            }
            return UserDataManager.AsyncContext.Delay(closeTime.Value)
                .ContinueWithOnDispatcher(p => DetailView.Close());
        }

        public override Task<string> ShowInputViewTaskAsync(string text)
        {
            var inputView = new InputView();
            inputView.Header = text;
            return ShowInputView(inputView);
        }

        public override Task<string> ShowPasswordInputViewTaskAsync()
        {
            var inputView = new InputView();
            inputView.Title = "パスワードの確認";
            inputView.Header = "パスワードを入力してください。";
            inputView.InputType = InputType.Password;
            return ShowInputView(inputView);
        }

        private static Task<string> ShowInputView(InputView inputView)
        {
            // A true dialog result yields the typed value, and any other result (false or null)
            // yields null.
            return inputView.Show().ContinueWith(p => p.Result == true ? inputView.Value : null);
        }

        public override string ShowLoading(string text)
        {
            // A new GUID gives each loading its own key, so several loadings can be open and
            // closed independently.
            var loadingId = Guid.NewGuid().ToString();
            var loadingView = new LoadingView();
            loadingView.Text = text;
            var popup = new Popup();
            popup.IsVisibleHeader = false;
            popup.Add(loadingView);
            lock (_loadings)
            {
                // The popup is registered before it is shown, so the id can be closed as soon as
                // it is returned.
                _loadings.Add(loadingId, popup);
            }
            // The show task is not awaited. The id is returned at once and the popup stays until
            // CloseLoading.
            popup.ShowTaskAsync();
            return loadingId;
        }

        public override void CloseLoading(string loadingId = null)
        {
            List<Popup> popups;
            lock (_loadings)
            {
                // A null id closes all open loadings at once.
                if (loadingId == null)
                {
                    popups = _loadings.Values.ToList();
                    _loadings.Clear();
                }
                else
                {
                    Popup popup;
                    if (!_loadings.TryGetValue(loadingId, out popup))
                    {
                        // An unknown or already closed id is ignored.
                        return;
                    }
                    _loadings.Remove(loadingId);
                    popups = new List<Popup> { popup };
                }
            }
            // Popups are closed outside the lock, so the lock is not held while view code runs.
            foreach (var popup in popups)
            {
                popup.Close();
            }
        }

        public override IServiceClient CreateService()
        {
            return new ScriptSignalRJsonClient();
        }

        public override T CreateScenarioLoader<T>()
        {
            // T needs a public parameterless constructor, or Activator throws.
            return Activator.CreateInstance<T>();
        }
    }
}
