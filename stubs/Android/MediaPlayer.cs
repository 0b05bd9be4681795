// Stand-in for Android's Android.Media.MediaPlayer (the device's audio, not rebuilt here):
// it keeps the source, the volume and the playing state, and plays no sound.
using System;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Media
{
    public class MediaPlayer
    {
        public string DataSource { get; private set; }

        public bool IsPlaying { get; private set; }

        public float Volume { get; private set; }

        public event EventHandler Prepared;

        public void SetDataSource(string path)
        {
            DataSource = path;
        }

        public void SetDataSource(AssetFileDescriptor descriptor)
        {
            DataSource = descriptor.FileName;
        }

        /// <summary>
        /// the source is ready at once (a blank placeholder)
        /// </summary>
        public void PrepareAsync()
        {
            Task.Run(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Only leftVolume is kept, and rightVolume is ignored; Android's MediaPlayer sets the left
        /// and right volumes separately.
        /// </summary>
        public void SetVolume(float leftVolume, float rightVolume)
        {
            Volume = leftVolume;
        }

        public void Start()
        {
            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        /// <summary>
        /// no sound is played, so there is no position to move
        /// </summary>
        public void SeekTo(int msec)
        {
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Release()
        {
            IsPlaying = false;
            DataSource = null;
        }
    }
}
