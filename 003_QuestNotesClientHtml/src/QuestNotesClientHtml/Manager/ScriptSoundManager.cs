/*
 * Manages sounds played through one page-side audio view. Initialize discards existing sounds,
 * replaces the view and waits for it to load. Create hands out items with unique ids such as
 * audio1 and audio2, and each item registers itself once it is given a source. The view's loaded,
 * ended and error events carry an audio id, which Dispatch looks up and forwards to the matching
 * item on the framework context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneGapSharpCore;
using QuestNotesClientHtml.View;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Media;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// Webページのオーディオ(AudioClientView)で再生するサウンド管理クラスです。
    /// </summary>
    public class ScriptSoundManager : SoundManagerBase
    {
        private AudioClientView _view;

        /// <summary>
        /// オーディオのIDごとのサウンド
        /// </summary>
        private Dictionary<string, ScriptMediaItem> _items = new Dictionary<string, ScriptMediaItem>();

        private int _serialId;

        /// <summary>
        /// オーディオのビューをルートに追加し、読み込みが終わるまで待ちます。
        /// ルートのコントロールを消した後(タイトルに戻る時)にも呼び出します。
        /// </summary>
        public Task Initialize()
        {
            // 前のビューのサウンドは再生できないので破棄する
            ClearAll();
            // The old view is detached, so only the new audio view remains under the root.
            if (_view != null && _view.Parent != null)
            {
                _view.Parent.Remove(_view);
            }

            var taskSource = new TaskCompletionSource<bool>();
            var view = new AudioClientView();
            // Handlers are attached before the view is added to the root.
            view.MediaLoaded += (s, e) => Dispatch(e, item => item.OnMediaLoaded());
            view.MediaEnded += (s, e) => Dispatch(e, item => item.OnMediaEnded());
            view.MediaError += (s, e) => Dispatch(e, item => item.OnMediaError());
            view.Loaded += (s, e) => taskSource.TrySetResult(true);
            _view = view;
            BindManager.Instance.WebView.RootControl.Add(view);
            return taskSource.Task;
        }

        protected override MediaItemBase Create(bool isRelative)
        {
            string audioId;
            lock (_items)
            {
                // The counter is incremented under the dictionary's lock, so concurrent Create
                // calls get distinct ids. Initialize does not reset it, so ids stay unique across
                // views.
                _serialId++;
                audioId = "audio" + _serialId;
            }
            // The item captures the current view, so an item created before a later Initialize
            // keeps the older view.
            return new ScriptMediaItem(this, _view, audioId);
        }

        internal void Register(ScriptMediaItem item)
        {
            lock (_items)
            {
                _items[item.AudioId] = item;
            }
        }

        internal void Unregister(ScriptMediaItem item)
        {
            lock (_items)
            {
                _items.Remove(item.AudioId);
            }
        }

        private void Dispatch(EventArgs<string> e, System.Action<ScriptMediaItem> action)
        {
            ScriptMediaItem item;
            lock (_items)
            {
                // Events for ids that are unknown or already unregistered are dropped.
                if (!_items.TryGetValue(e.Value, out item))
                {
                    return;
                }
            }
            // The item callback runs on the framework context, outside the lock.
            TaskContext.RunOnContext(() => action(item));
        }
    }
}
