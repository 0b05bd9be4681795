/*
 * Plays one sound through an Android MediaPlayer. SetSource creates the player, loads the source
 * from the assets or a file path, and prepares it asynchronously; the Prepared event raises
 * OnOpened. Playback calls are ignored while no player exists, that is before SetSource or after
 * Delete. Volume and mute are kept in fields and applied to the player whenever either changes.
 */
using Android.Content.Res;
using Android.Media;
using QuestNotesCommon.Media;

namespace QuestNotesAndroid.Dependency
{
    /// <summary>
    /// 端末のメディアプレイヤーで再生するサウンドです。
    /// </summary>
    public class MediaItem : MediaItemBase
    {
        private MediaPlayer _player;

        private double _volume;

        private bool _isMuted;

        /// <summary>
        /// アプリに同梱したファイル(相対パス)を開くアセット
        /// </summary>
        public AssetManager AssetManager { get; set; }

        public override double Volume
        {
            get { return _volume; }
            set
            {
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
            if (_player != null)
            {
                _player.Start();
            }
        }

        public override void Stop()
        {
            if (_player != null)
            {
                if (_player.IsPlaying)
                {
                    _player.Pause();
                }
                // Pausing only when playing and then seeking to 0 makes the next Play start from
                // the beginning.
                _player.SeekTo(0);
            }
        }

        public override void Pause()
        {
            if (_player != null)
            {
                _player.Pause();
            }
        }

        public override void Delete()
        {
            if (_player != null)
            {
                _player.Release();
                // Cleared after Release so later calls see no player.
                _player = null;
            }
        }

        public override void SetSource(string fileName, bool isRelative)
        {
            _player = new MediaPlayer();
            _player.Prepared += (s, e) => OnOpened();
            if (isRelative)
            {
                // Relative names are opened as asset file descriptors, so AssetManager must be set
                // before this call.
                _player.SetDataSource(AssetManager.OpenFd(fileName));
            }
            else
            {
                _player.SetDataSource(fileName);
            }
            SetVolume();
            _player.PrepareAsync();
        }

        public override string GetSourcePath()
        {
            return _player == null ? null : _player.DataSource;
        }

        private void ApplyVolume()
        {
            if (_player != null)
            {
                // Muting forces 0 without losing the stored volume. Example: volume 0.5 gives 0.5f
                // on both channels once unmuted.
                var volume = IsMuted ? 0f : (float)_volume;
                _player.SetVolume(volume, volume);
            }
        }
    }
}
