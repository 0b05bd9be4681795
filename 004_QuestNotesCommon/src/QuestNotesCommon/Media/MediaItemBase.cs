/*
 * Abstract base for one playable sound. It holds the sound's id, base volume, repeat flag,
 * requested operation and completion source. Subclasses provide Play, Stop, Pause, Delete and
 * source loading, and call the protected OnOpened, OnEnded and OnFailed hooks from their media
 * events. The sound manager creates items and returns TaskSource's task. OnOpened and OnFailed
 * complete that task once loading succeeds or fails.
 */
using System.Threading.Tasks;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Media
{
    /// <summary>
    /// サウンド表示オブジェクトのベースクラス
    /// </summary>
    public abstract class MediaItemBase
    {
        /// <summary>
        /// 音量
        /// </summary>
        public abstract double Volume { get; set; }

        /// <summary>
        /// 再生しているか
        /// </summary>
        public bool IsPlaying { get; internal set; }

        /// <summary>
        /// サウンドIDを取得または設定する。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// リピートするか。
        /// </summary>
        public virtual bool IsRepeat { get; set; }

        /// <summary>
        /// 基本音量
        /// </summary>
        public double BaseVolume { get; set; }

        /// <summary>
        /// 現在の操作
        /// </summary>
        public SoundOperation CurrentOperation { get; set; }

        /// <summary>
        /// タスク処理
        /// </summary>
        public TaskCompletionSource<bool> TaskSource { get; set; }

        /// <summary>
        /// 音量を設定する
        /// </summary>
        protected virtual void SetVolume()
        {
            // The effective volume is BaseVolume times the manager's BGM or sound-effect volume,
            // chosen by whether Id is a BGM id. For example, a sound effect with BaseVolume 0.5
            // and BaseSoundVolume 0.7 plays at 0.35.
            if(UserDataManager.SoundManager.IsBgm(Id))
            {
                Volume = BaseVolume * UserDataManager.SoundManager.BaseVolume;
            }
            else
            {
                Volume = BaseVolume * UserDataManager.SoundManager.BaseSoundVolume;
            }
        }

        /// <summary>
        /// サウンドが終了した場合の処理
        /// </summary>
        protected void OnEnded()
        {
            // A repeating sound restarts itself. Otherwise the manager's Clear(Id) stops the item,
            // removes it from the active items and deletes it.
            if (IsRepeat)
            {
                Play();
            }
            else
            {
                UserDataManager.SoundManager.Clear(Id);
            }
        }

        /// <summary>
        /// サウンドファイルが開いた際の処理
        /// </summary>
        protected void OnOpened()
        {
            // Loading finishes later than the request, so the operation recorded before the file
            // opened is applied now. Play starts the sound, and any other operation, Pause
            // included, results in Stop.
            if(CurrentOperation == SoundOperation.Play)
            {
                Play();
            }
            else
            {
                Stop();
            }
            if(TaskSource != null)
            {
                // Completes the awaiting caller only after the requested operation has been
                // applied. TrySetResult does nothing if the task has already finished.
                TaskSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// サウンドファイルに失敗した際の処理
        /// </summary>
        protected void OnFailed()
        {
            if (TaskSource != null)
            {
                // A failure also completes the task with true, not false, so callers go on exactly
                // as after a successful load.
                TaskSource.TrySetResult(true);
            }
            // With no main view the failure is not logged anywhere.
            if (UserDataManager.MainView == null)
            {
                return;
            }
            string message = "サウンドファイルの読み込みに失敗しました。";
            UserDataManager.MainView.LogView.AddMessage(message);
        }

        /// <summary>
        /// ミュートフラグ
        /// 再生状態は変更しない
        /// </summary>
        public virtual bool IsMuted { get; set; }

        /// <summary>
        /// サウンドを再生する
        /// </summary>
        public abstract void Play();

        /// <summary>
        /// サウンドを停止する。
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// サウンドを一時停止する。
        /// </summary>
        public abstract void Pause();

        /// <summary>
        /// サウンド表示オブジェクトを削除する。
        /// </summary>
        public abstract void Delete();

        /// <summary>
        /// 音声ファイルを設定する
        /// </summary>
        /// <param name="fileName">ファイル</param>
        public abstract void SetSource(string fileName, bool isRelative);

        /// <summary>
        /// 音声のパスを取得する。
        /// メモリストリーム等は該当なしで問題なし
        /// </summary>
        /// <returns></returns>
        public abstract string GetSourcePath();
    }
}
