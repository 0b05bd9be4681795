/*
 * Stores key/value data through a page-side IndexedDB view added to the root control. Get, Set and
 * Clear forward to the current view, so Initialize must have been called first.
 */
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesClientHtml.View;
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// Webページのデータベース(IndexedDB)を使うローカルデータベースマネージャーです。
    /// </summary>
    public class LocalDatabaseManager : ILocalDatabaseManager
    {
        private IndexDbClientView _view;

        /// <summary>
        /// データベースのビューをルートに追加し、読み込みが終わるまで待ちます。
        /// ルートのコントロールを消した後(タイトルに戻る時)にも呼び出します。
        /// </summary>
        public Task Initialize()
        {
            // The previous view is detached first, so re-initializing leaves only one database
            // view on the page.
            if (_view != null && _view.Parent != null)
            {
                _view.Parent.Remove(_view);
            }

            var taskSource = new TaskCompletionSource<bool>();
            var view = new IndexDbClientView();
            // The task completes on the view's Loaded event, and TrySetResult tolerates the event
            // firing more than once.
            view.Loaded += (s, e) => taskSource.TrySetResult(true);
            _view = view;
            BindManager.Instance.WebView.RootControl.Add(view);
            return taskSource.Task;
        }

        public Task<T> Get<T>(string key)
        {
            return _view.Get<T>(key);
        }

        public void Set<T>(string key, T value)
        {
            _view.Set(key, value);
        }

        public void Clear()
        {
            _view.ClearRecords();
        }
    }
}
