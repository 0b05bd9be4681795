/*
 * Represents one sound played by an audio element on the page, identified by AudioId. SetSource
 * registers the item with its manager and creates the element with the current volume. Before
 * that, and after Delete, playback and volume calls only update local state and are not sent to
 * the page. The manager routes page events back through the OnMedia methods, which raise the base
 * class's opened, ended and failed notifications.
 */
using QuestNotesClientHtml.View;
using QuestNotesCommon.Media;

namespace QuestNotesClientHtml.Manager
{
    /// <summary>
    /// Webページのオーディオ要素ひとつ分のサウンドです。
    /// </summary>
    internal class ScriptMediaItem : MediaItemBase
    {
        private readonly ScriptSoundManager _manager;

        private readonly AudioClientView _view;

        private string _source;

        /// <summary>
        /// Set by SetSource and cleared by Delete. Together with the view being loaded, it decides
        /// whether script calls are sent.
        /// </summary>
        private bool _isCreated;

        private double _volume;

        private bool _isMuted;

        public ScriptMediaItem(ScriptSoundManager manager, AudioClientView view, string audioId)
        {
            _manager = manager;
            _view = view;
            AudioId = audioId;
        }

        /// <summary>
        /// ページのオーディオ要素のID
        /// </summary>
        public string AudioId { get; private set; }

        public override double Volume
        {
            get { return _volume; }
            set
            {
                // Volume and mute are kept separately and combined when applied, so unmuting
                // restores the last volume. For example, volume 0.8 sends 0 while muted and 0.8
                // again once unmuted.
                _volume = value;
                ApplyVolume();
            }
        }

        public override bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                _isMuted = value;
                ApplyVolume();
            }
        }

        public override void Play()
        {
            if (CanInvoke())
            {
                _view.Play(AudioId);
            }
        }

        public override void Stop()
        {
            if (CanInvoke())
            {
                _view.Stop(AudioId);
            }
        }

        public override void Pause()
        {
            if (CanInvoke())
            {
                _view.Pause(AudioId);
            }
        }

        public override void Delete()
        {
            // Unregistered first, so page events for this id are no longer dispatched to the item.
            _manager.Unregister(this);
            if (CanInvoke())
            {
                _view.ClearSound(AudioId);
            }
            _isCreated = false;
        }

        public override void SetSource(string fileName, bool isRelative)
        {
            // 相対パスもページから読めるパスなので、そのままオーディオ要素に渡す
            _source = fileName;
            SetVolume();
            _manager.Register(this);
            // The element is created with the mute-adjusted volume, so a mute set before the
            // source is applied still takes effect.
            _view.Create(AudioId, fileName, GetActualVolume());
            // Marked created only after the script call, so no play or volume call is sent before
            // the element exists.
            _isCreated = true;
        }

        public override string GetSourcePath()
        {
            return _source;
        }

        internal void OnMediaLoaded()
        {
            OnOpened();
        }

        internal void OnMediaEnded()
        {
            OnEnded();
        }

        internal void OnMediaError()
        {
            OnFailed();
        }

        private double GetActualVolume()
        {
            return _isMuted ? 0 : _volume;
        }

        private void ApplyVolume()
        {
            if (CanInvoke())
            {
                _view.SetVolume(AudioId, GetActualVolume());
            }
        }

        /// <summary>
        /// ページにオーディオ要素があるかどうか
        /// </summary>
        private bool CanInvoke()
        {
            // Both conditions must hold, or the call is skipped without any error.
            return _isCreated && _view.IsLoaded;
        }
    }
}
