/*
 * Manages all active sounds in a dictionary keyed by media id. Three ids are reserved for BGM
 * (default, active and system), and sound effects use a small set of rotating ids. Play is the
 * main entry point. It mutes non-BGM sounds while the player is busy. For default and active BGM
 * it uses the board round to decide whether the track should play or only load stopped. It then
 * reuses an existing item when the same source is already loaded, or replaces it with a new one
 * from the subclass's Create factory. The returned task finishes once the item opens or fails.
 * PlayBgm picks the BGM from board state, and the two base-volume properties rescale active items
 * whenever they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Command;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Media
{
    /// <summary>
    /// サウンド管理クラス基底
    /// </summary>
    public abstract class SoundManagerBase
    {
        /// <summary>
        /// サウンド実装
        /// </summary>
        /// <param name="isRelative">相対パスかどうか</param>
        /// <returns></returns>
        protected abstract MediaItemBase Create(bool isRelative);

        #region フィールド
        /// <summary>
        /// 開始番号
        /// </summary>
        private const int SystemSoundMediaStartId = 500;

        /// <summary>
        /// サウンド数
        /// </summary>
        private const int MaxSoundMediaCount = 2;

        /// <summary>
        /// リソース用BGMのID
        /// </summary>
        public const string ResourcePreviewBgmId = "__resource";

        /// <summary>
        /// システムBGMのID
        /// </summary>
        public const string SystemBgmId = "__system";

        /// <summary>
        /// サウンドID
        /// </summary>
        public const string SoundId = "__sound";

        /// <summary>
        /// デフォルトBGM
        /// </summary>
        public const string DefaultBgmId = "default";

        /// <summary>
        /// アクティブBGM
        /// </summary>
        public const string ActiveBgmId = "active";

        /// <summary>
        /// サウンド表示オブジェクト辞書
        /// </summary>
        protected Dictionary<string, MediaItemBase> _activeMediaItems;

        /// <summary>
        /// 一時停止アイテム
        /// </summary>
        private HashSet<MediaItemBase> _suspendItems = new HashSet<MediaItemBase>();

        /// <summary>
        /// 現在のBGMのID
        /// </summary>
        private string _currentBgmId;

        /// <summary>
        /// システムサウンドのメディアID
        /// </summary>
        private int _systemSoundMediaId;

        /// <summary>
        /// 基本音量
        /// </summary>
        private double _baseVolume = 0.7;

        /// <summary>
        /// 基本音量（効果音）
        /// </summary>
        private double _baseSoundVolume = 0.7;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoundManagerBase()
        {
            _activeMediaItems = new Dictionary<string, MediaItemBase>();
            // The counter starts at the base number. GetSystemSoundId increments it before use, so
            // the first id handed out is "__sound501".
            _systemSoundMediaId = SystemSoundMediaStartId;
        }
        #endregion

        #region Suspend(), Restore()

        /// <summary>
        /// サウンドを一時停止する。
        /// </summary>
        public void Suspend()
        {
            // Only items marked IsPlaying are paused and remembered. Their IsPlaying flag stays
            // true, and Restore replays exactly this set.
            _suspendItems.Clear();
            foreach (var pair in _activeMediaItems)
            {
                if(pair.Value.IsPlaying)
                {
                    _suspendItems.Add(pair.Value);
                    pair.Value.Pause();
                }
            }
        }

        /// <summary>
        /// サウンドを再開する。
        /// </summary>
        public void Restore()
        {
            // Restore calls Play on each remembered item and then forgets them. ClearAll also
            // empties this set, so cleared items are never resumed.
            foreach (var item in _suspendItems)
            {
                item.Play();
            }
            _suspendItems.Clear();
        }
        #endregion

        #region Play(), Stop(), Clear(), ClearAll()

        /// <summary>
        /// 再生する。
        /// </summary>
        /// <param name="mediaId">メディアID</param>
        private void Play(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                MediaItemBase item = _activeMediaItems[mediaId];
                // Starting through this overload also removes any mute set by Mute. An id with no
                // item is ignored.
                item.IsMuted = false;
                item.Play();
            }
        }

        /// <summary>
        /// 停止する。
        /// </summary>
        /// <param name="mediaId">メディアID</param>
        public void Stop(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                var item = _activeMediaItems[mediaId];
                item.Stop();
                // Setting CurrentOperation to Stop means that an item still opening is stopped by
                // OnOpened instead of starting.
                item.IsPlaying = false;
                item.CurrentOperation = SoundOperation.Stop;
            }
        }

        /// <summary>
        /// クリアする。
        /// </summary>
        /// <param name="mediaId">メディアID</param>
        public void Clear(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                var item = _activeMediaItems[mediaId];
                // The item is stopped, removed from the dictionary, and only then deleted. An
                // unknown id does nothing.
                item.Stop();
                _activeMediaItems.Remove(mediaId);
                item.Delete();
            }
        }

        /// <summary>
        /// 全てのメディアデータをクリアする。
        /// 一時停止対象のメディアデータは削除するため復帰は不可
        /// </summary>
        public void ClearAll()
        {
            _suspendItems.Clear();
            // Loops over a copy of the keys, because Clear removes entries from the dictionary
            // during the loop.
            foreach (var mediaId in _activeMediaItems.Keys.ToList())
            {
                Clear(mediaId);
            }
        }

        public void Mute(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                 // Muting only sets the flag. Play state and volume are left as they are.
                 _activeMediaItems[mediaId].IsMuted = true;
            }
        }
        #endregion

        #region Pause(), Resume(), OnBaseVolumeChanged(), OnBaseSoundVolumeChanged()

        /// <summary>
        /// 一時停止する。
        /// </summary>
        /// <param name="mediaId">メディアID</param>
        public void Pause(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                var item = _activeMediaItems[mediaId];
                item.IsPlaying = false;
                item.Pause();
                // OnOpened treats Pause like Stop, so an item paused while still opening stays
                // stopped once it opens.
                item.CurrentOperation = SoundOperation.Pause;
            }
        }

        /// <summary>
        /// 再生再開する。
        /// </summary>
        /// <param name="mediaId">メディアID</param>
        public void Resume(string mediaId)
        {
            if (_activeMediaItems.ContainsKey(mediaId))
            {
                var item = _activeMediaItems[mediaId];
                item.Play();
                // Setting the operation back to Play means an item that is still opening will
                // start as soon as it opens.
                item.CurrentOperation = SoundOperation.Play;
            }
        }

        /// <summary>
        /// ベース音量が変更された場合の処理
        /// </summary>
        protected void OnBaseVolumeChanged()
        {
            foreach (var item in _activeMediaItems.Where(p => IsBgm(p.Key)).Select(p => p.Value))
            {
                // Only BGM items are rescaled, using the same formula as MediaItemBase.SetVolume.
                // For example, an item with BaseVolume 0.5 and a new BaseVolume of 0.7 ends up at
                // 0.35.
                item.Volume = item.BaseVolume * BaseVolume;
            }
        }

        /// <summary>
        /// 効果音のベース音量が変更された場合の処理
        /// </summary>
        protected void OnBaseSoundVolumeChanged()
        {
            foreach (var item in _activeMediaItems.Where(p => !IsBgm(p.Key)).Select(p => p.Value))
            {
                // All non-BGM items, including "__sound" and "__resource" ids, are rescaled with
                // the sound-effect volume.
                item.Volume = item.BaseVolume * BaseSoundVolume;
            }
        }
        #endregion
        
        #region GetCurrentBgmId(), PlaySystemSound(), IsBusy()

        /// <summary>
        /// 現在のBGMのIDをを取得する。
        /// </summary>
        /// <returns></returns>
        public string GetCurrentBgmId()
        {
            return _currentBgmId;
        }

        /// <summary>
        /// システム音楽を再生する（ダイス振るときの音楽とか）
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<bool> PlaySystemSound(string fileName, double volume = 1)
        {
            // A system sound is a resource file played once under the next rotating id, with the
            // path marked as relative.
            return Play(DependencyUtility.Current.GetResourcePath(fileName), false, UserDataManager.SoundManager.GetSystemSoundId(), volume, true);
        }

        /// <summary>
        /// BUSY状態かどうか。
        /// </summary>
        /// <returns></returns>
        private bool IsBusy()
        {
            // With no current character the player is never treated as busy.
            if (UserDataManager.Character == null)
            {
                return false;
            }
            return UserDataManager.Character.CharacterBase.PlayerCharacter.LoginStatus == LoginStatus.Busy;
        }

        /// <summary>
        /// サウンドを再生する
        /// </summary>
        /// <param name="fileName">サウンド</param>
        public Task<bool> Play(string fileName, bool repeat, string mediaId, double volume = 1, bool isRelative = false)
        {
            // BUSY状態ならBGM以外音を流さない
            if (!IsBgm(mediaId) && IsBusy())
            {
                // A busy player gets volume 0 for non-BGM sounds, but the sound is still loaded
                // and a task is returned, so callers waiting on it still continue.
                volume = 0;
            }
            
            // Starts as Play. The BGM branches below may change it to Stop, so the track is loaded
            // or updated but stays silent.
            var soundOperation = SoundOperation.Play;
            //=================================================
            // デフォルトBGM/アクティブBGMの挙動
            //=================================================
            // デフォルトBGM の Play()
            if (mediaId == DefaultBgmId)
            {
                _currentBgmId = mediaId;
                // アクティブの場合はBOARDに再生を合わせるのでここでは止める
                if (UserDataManager.Character.Board.Round != -1)
                {
                    // Round -1 counts as an inactive board. While the board is active, the default
                    // BGM is only recorded and kept stopped, because the active BGM plays instead.
                    soundOperation = SoundOperation.Stop;
                }
                else //非アクティブの場合はデフォルトに戻る
                {
                    Stop(ActiveBgmId);
                }
            }
            if (mediaId == ActiveBgmId)
            {
                _currentBgmId = mediaId;
                // アクティブの場合は設定を置き換え
                if (UserDataManager.Character.Board.Round != -1)
                {
                    // The active BGM is the mirror case: on an active board it replaces the
                    // default track, and on an inactive board it loads stopped.
                    Stop(DefaultBgmId);
                }
                else //非アクティブの場合はデフォルトに戻る
                {
                    soundOperation = SoundOperation.Stop;
                }
            }
            if (mediaId == SystemBgmId)
            {
                _currentBgmId = mediaId;
                // The system BGM stops all three BGM ids before continuing. That includes any
                // existing system item, which is then restarted or replaced below.
                StopBgm();
            }

            // The check, replacement and creation of the item run together under a lock on this
            // instance.
            lock (this)
            {
                // Play()
                if (HasMedia(mediaId))
                {
                    // もし同じファイルを指していたら、名前をつけている物はリピート&音量の変更もしてあげる
                    // もしChange等のファイル違いだったら一旦止めて置き換え
                    if (_activeMediaItems[mediaId].GetSourcePath() == fileName)
                    {
                        // The same source under the same id reuses the item and applies the new
                        // repeat flag, volume and operation.
                        return PlayContainsMedia(repeat, mediaId, volume, soundOperation);
                    }
                    else
                    {
                        // A different file under the same id is stopped, removed and deleted
                        // before its replacement is created.
                        Clear(mediaId);
                    }
                }

                return PlayNewMedia(fileName, repeat, mediaId, volume, isRelative, soundOperation);
            }
        }
        #endregion

        #region PlayBgm(), StopBgm(), PlayContainsMedia(), PlayNewMedia()

        /// <summary>
        /// 対応しているかどうかを判定する。
        /// </summary>
        /// <param name="id">メディアID</param>
        /// <returns></returns>
        private bool HasMedia(string id)
        {
            return _activeMediaItems.ContainsKey(id);
        }

        /// <summary>
        /// BGMを再生する。
        /// </summary>
        public void PlayBgm()
        {
            if (UserDataManager.ActionManager.SceneState.IsGameOver)//ゲームオーバーしていればゲームオーバーのBGM
            {
                // On game over, only an existing system BGM item is played, because the
                // one-argument Play ignores unknown ids. The board BGMs are stopped.
                Play(SoundManagerBase.SystemBgmId);
                Stop(SoundManagerBase.DefaultBgmId);
                Stop(SoundManagerBase.ActiveBgmId);
            }
            else if (UserDataManager.BoardData != null && UserDataManager.Character != null && UserDataManager.Character.Board != null)
            {
                // The board counts as active whenever Round is not -1, matching the check in Play.
                bool isActive = UserDataManager.Character.Board.Round != -1;

                //-------------------------------------------
                // 一旦取り出しヒストリーされた箇所の値を取り出す
                // ActiveSound
                //-------------------------------------------
                string activeSound = UserDataManager.Character.Board.ActiveSound;
                //-------------------------------------------
                // 取り出し箇所に値がなかったらプレイルールの値を取り出す
                // ActiveSound
                //-------------------------------------------
                if (string.IsNullOrEmpty(activeSound))
                {
                    // An empty board value falls back to the board data's configured value. Both
                    // values are converted with ToSecureUrl before they are compared.
                    activeSound = UserDataManager.BoardData.ActiveSound.GetActualValue();
                }
                activeSound = UriUtility.ToSecureUrl(activeSound);

                //-------------------------------------------
                // 一旦取り出しヒストリーされた箇所の値を取り出す
                // Sound
                //-------------------------------------------
                string sound = UserDataManager.Character.Board.Sound;
                //-------------------------------------------
                // 取り出し箇所に値がなかったらプレイルールの値を取り出す
                // Sound
                //-------------------------------------------
                if (string.IsNullOrEmpty(sound))
                {
                    sound = UserDataManager.BoardData.Sound.GetActualValue();
                }
                sound = UriUtility.ToSecureUrl(sound);

                // When the two resolved tracks differ, the board state decides which one plays.
                // When they are equal, the default id alone plays that track whatever the round
                // is.
                if (activeSound != sound)
                {
                    if (isActive)     //アクティブの場合はデフォルトBGMは止めて，システムBGMは止めて，アクティブBGMを設定
                    {
                        Stop(SoundManagerBase.SystemBgmId);
                        Stop(SoundManagerBase.DefaultBgmId);
                        Play(activeSound, true, SoundManagerBase.ActiveBgmId, 1);
                    }
                    else            //非アクティブの場合はアクティブBGMは止めて，システムBGMは止めて、デフォルトBGMを設定
                    {
                        Stop(SoundManagerBase.SystemBgmId);
                        Play(sound, true, SoundManagerBase.DefaultBgmId, 1);
                        Stop(SoundManagerBase.ActiveBgmId);
                    }
                }
                else                    //デフォルトBGMとアクティブBGMの設定が同じ場合はデフォルトBGMのみ設定
                {
                    Stop(SoundManagerBase.SystemBgmId);
                    Play(sound, true, SoundManagerBase.DefaultBgmId, 1);
                    Stop(SoundManagerBase.ActiveBgmId);
                }
            }
        }

        /// <summary>
        /// BGM用のメディアＩＤかどうかを判定する。
        /// </summary>
        /// <param name="id">メディアＩＤ</param>
        /// <returns></returns>
        internal bool IsBgm(string id)
        {
            // Only these three ids count as BGM. Every other id is a sound effect for volume
            // scaling and for the busy check.
            if (id == SoundManagerBase.ActiveBgmId || id == SoundManagerBase.DefaultBgmId || id == SoundManagerBase.SystemBgmId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// BGMを停止する。
        /// </summary>
        public void StopBgm()
        {
            Stop(SoundManagerBase.ActiveBgmId);
            Stop(SoundManagerBase.DefaultBgmId);
            Stop(SoundManagerBase.SystemBgmId);
        }

        /// <summary>
        /// メディアを持っている場合に再生する。
        /// </summary>
        /// <param name="repeat">リピート再生設定</param>
        /// <param name="mediaId">メディアID</param>
        /// <param name="volume">基本音量</param>
        /// <returns></returns>
        private Task<bool> PlayContainsMedia(bool repeat, string mediaId, double volume, SoundOperation soundOperation)
        {
            var item = _activeMediaItems[mediaId];
            item.IsRepeat = repeat;
            item.BaseVolume = volume;
            item.CurrentOperation = soundOperation;
            item.Play();
            item.IsPlaying = true;
            // TrySetResult does nothing if the task finished when the item first opened. The same
            // task is returned, so a caller reusing an item usually gets a task that has already
            // completed.
            item.TaskSource.TrySetResult(true);
            return item.TaskSource.Task;
        }

        /// <summary>
        /// メディアを持っていない場合に新しくメディアを生成して再生する。
        /// </summary>
        /// <param name="fileName">サウンドデータ</param>
        /// <param name="repeat">リピート設定</param>
        /// <returns></returns>
        private Task<bool> PlayNewMedia(string fileName, bool repeat, string mediaId, double volume, bool isRelative, SoundOperation soundOperation)
        {
            // Each new item gets its own completion source, which it completes from OnOpened or
            // OnFailed.
            var task = new TaskCompletionSource<bool>();

            var item = Create(isRelative);

            item.BaseVolume = volume;
            item.Id = mediaId;
            item.IsPlaying = true;
            item.IsRepeat = repeat;
            item.CurrentOperation = soundOperation;
            item.TaskSource = task;
            // The item is added before SetSource, so any event it raises can already find its Id
            // in the dictionary. Play has already cleared any earlier item with this id.
            _activeMediaItems.Add(mediaId, item);
            
            try
            {
                string _fileName = UriUtility.ToSecureUrl(fileName);
                item.SetSource(_fileName, isRelative);
            }
            catch (Exception)
            {
                // If SetSource throws, the task is completed with true, matching OnFailed, and the
                // item stays registered.
                task.TrySetResult(true);
            }
            return task.Task;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// ベース音量
        /// </summary>
        public double BaseVolume
        {
            get
            {
                return _baseVolume;
            }
            set
            {
                _baseVolume = value;
                // Setting the volume rescales the active BGM items immediately.
                OnBaseVolumeChanged();
            }
        }

        /// <summary>
        /// ベース音量（効果音）
        /// </summary>
        public double BaseSoundVolume
        {
            get
            {
                return _baseSoundVolume;
            }
            set
            {
                _baseSoundVolume = value;
                // Setting the volume rescales the active non-BGM items immediately.
                OnBaseSoundVolumeChanged();
            }
        }
        #endregion

        /// <summary>
        /// システムサウンドのメディアIDを取得する。
        /// </summary>
        /// <returns></returns>
        public string GetSystemSoundId()
        {
            _systemSoundMediaId++;
            // The ids rotate over three numbers. Starting from 500, successive calls return
            // __sound501, __sound502, __sound500, __sound501 and so on. A fourth overlapping
            // system sound reuses an id, so Play either reuses or replaces that item.
            if (_systemSoundMediaId > SystemSoundMediaStartId + MaxSoundMediaCount)
            {
                _systemSoundMediaId = SystemSoundMediaStartId;
            }
            return SoundId + _systemSoundMediaId;
        }
    }
}
