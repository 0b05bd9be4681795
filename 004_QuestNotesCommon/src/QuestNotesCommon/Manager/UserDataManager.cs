/*
 * Holds the client's process-wide session state as static members: the logged-in user and operated
 * character, the current scenario, board and scene, and the managers for events, actions, AI,
 * sound and storage. The static constructor creates Random and calls Iniitalize, which builds the
 * manager objects. The host must assign the other members (AsyncContext, EventManager,
 * ActionManager, SoundManager, services) before ClearBoardTempData, the room handler or
 * RefreshBoardOperator runs. Assigning Character normalises the player character, hooks its room
 * changes and raises CharacterChanged. RefreshBoardOperator hands board event duties to this
 * client when it becomes the operator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.Async;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Media;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Model.Editor;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.View;
using QuestNotesCommon.View.Control;
using QuestNotesCommon.DataContainer;

namespace QuestNotesCommon.Manager
{
    /// <summary>
    /// ユーザーデータを保持管理するクラス
    /// </summary>
    public static class UserDataManager
    {
        /// <summary>
        /// Runs once before any member is first used; Random is created only here, so Iniitalize
        /// never replaces it.
        /// </summary>
        static UserDataManager()
        {
            Random = new Random();
            Iniitalize();
        }

        /// <summary>
        /// Replaces the manager objects built here and resets DateLoadScenario. User, character,
        /// scenario data and host-assigned members are left as they are, and anything still holding
        /// an old manager keeps that old instance.
        /// </summary>
        public static void Iniitalize()
        {
            VariableManager = new VariableManager();
            TradeManager = new TradeManager();
            TriggeredVisibleManager = new TriggeredVisibleManager();

            // The load time is reset to now, as ClearBoardTempData also does.
            DateLoadScenario = DateTime.Now;

            AIWorker = new AIWorker();
            ControlManager = new ControlManager();
            Scene = new Scene();
            BoardNavigator = new BoardNavigator();
            EditorManager = new EditorManager();
            TriggerBridgeManager = new TriggerBridgeManager();
            OperateContext = new OperateContext();

            MoveMonitor = new Model.Board.MoveMonitor();

            TalkHistory = new TalkHistory();
        }
        /// <summary>
        /// 非同期コンテキスト
        /// </summary>
        public static IAsyncContext AsyncContext { get; set; }



        /// <summary>
        /// 操作コンテキスト
        /// </summary>
        public static OperateContext OperateContext { get; set; }

        /// <summary>
        /// トレードマネージャー
        /// </summary>
        public static TradeManager TradeManager { get; set; }
        /// <summary>
        /// コンフィグ
        /// </summary>
        public static ConfigDataBase ConfigData { get; set; }


        /// <summary>
        /// ボードナビゲーター
        /// </summary>
        public static IBoardNavigator BoardNavigator { get; set; }
        /// <summary>
        /// エディター管理クラス
        /// </summary>
        public static EditorManager EditorManager { get; set; }

        /// <summary>
        /// 画面遷移ごとのオブジェクト移動監視
        /// </summary>
        public static MoveMonitor MoveMonitor { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public static string UserId { get; set; }
        /// <summary>
        /// パスワード
        /// </summary>
        public static string Password { get; set; }
        /// <summary>
        /// ログイン日時
        /// </summary>
        public static DateTime? DateLogin;
        /// <summary>
        /// シナリオ最終読み込み日(編集用)
        /// </summary>
        public static DateTime DateLoadScenario;

        /// <summary>
        /// 古いクライアントとの通信か
        /// </summary>
        public static bool IsOldClient { get; set; }
        /// <summary>
        /// キャラクター追加データをクエストモードにする
        /// </summary>
        public static bool IsClientMode
        {
            // ClientModeOverwrite wins when it has a value; otherwise client mode simply means a
            // character is assigned.
            get
            {
                if (ClientModeOverwrite != null)
                {
                    return ClientModeOverwrite.Value;
                }
                return Character != null;
            }
        }
        /// <summary>
        /// クエストプレイ中か
        /// </summary>
        /// <returns></returns>
        public static bool IsInQuest()
        {
            if (Character == null)
            {
                return false;
            }
            // The character is in a quest when its player character has a non-empty
            // CurrentScenarioId; CharacterBase and PlayerCharacter must be set.
            return !string.IsNullOrEmpty(Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
        }
        /// <summary>
        /// プレイ中のシナリオのCharacterScenarioを取得
        /// </summary>
        /// <returns></returns>
        public static CharacterScenario GetCharacterScenario()
        {
            // ScenarioData must be assigned; the lookup goes through the character-scenario
            // container by scenario id.
            var scenarioId = ScenarioData.Id;
            return DataContainerManager.CharacterScenarioContainer.GetByScenarioId(scenarioId);
        }


        /// <summary>
        /// ユーザー
        /// </summary>
        public static User User { 
            get
            {
                return _user;
            }
            set
            {
                // On each non-null assignment, CharacterItem is cleared, Favorite is reversed,
                // Mail is sorted newest ReceiveDate first, and ObserveMailCount runs after Mail
                // has been replaced. The reversal is applied every time, so assigning the same
                // object twice brings Favorite back to its earlier order.
                _user = value;
                if (_user != null)
                {
                    _user.CharacterItem = null;

                    _user.Favorite = _user.Favorite.Reverse().ToObservableCollection();
                    _user.Mail = _user.Mail.OrderByDescending(p => p.ReceiveDate).ToObservableCollection();
                    _user.ObserveMailCount();
                }
            }
        }

        /// <summary>
        /// Backing field; writing it directly skips the reordering done by the User setter.
        /// </summary>
        private static User _user;

        public static ObservableCollection<Room> Rooms
        {
            get
            {
                // Falls back to a new empty collection when any link is null; items added to that
                // fallback are not kept anywhere.
                if (Character != null && Character.Board != null && Character.Board.Room != null)
                {
                    return Character.Board.Room;
                }
                return new ObservableCollection<Room>();
            }
        }
        /// <summary>
        /// ボードのイベント通知を行うキャラクターの場合はtrue
        /// </summary>
        public static bool IsBoardEventNotifier { get
            {
                // True only when this client's character is the board's operator; false when there
                // is no character or no board.
                return Character != null && Character.Board != null
                && Character.Board.OperatorId == Character.Id;
            }
        }

        public static bool IsPartyEventNotifier 
        {
            get
            {
                 // With no party the character notifies for itself. Unlike the board check, this
                 // reads Character without a null test, so Character must be set.
                 return Character.Party == null
                 || Character.Party.OperatorId == Character.Id;
            }
        }
        /// <summary>
        /// 変数管理クラス
        /// </summary>
        public static IVariableManager VariableManager { get; set; }

        /// <summary>
        /// 乱数マネージャー
        /// </summary>
        public static Random Random;

        /// <summary>
        /// ストレージマネージャー
        /// </summary>
        public static IStorageManager StorageManager { get; set; }

        /// <summary>
        /// ローカルデータベースマネージャー
        /// </summary>
        public static ILocalDatabaseManager LocalDatabaseManager { get; set; }

        /// <summary>
        /// AI実行クラス
        /// </summary>
        public static IAIWorker AIWorker { get; set; }
        /// <summary>
        /// 効果音管理クラス
        /// </summary>
        public static SoundManagerBase SoundManager { get; set; }

        /// <summary>
        /// イベント発火クラス
        /// </summary>
        public static EventManagerBase EventManager { get; set; }

        /// <summary>
        /// アクション発火クラス
        /// </summary>
        public static ActionManagerBase ActionManager { get; set; }

        /// <summary>
        /// トリガー指定によるオブジェクトの非表示を管理するクラス
        /// </summary>
        public static TriggeredVisibleManager TriggeredVisibleManager { get; set; }

        /// <summary>
        /// トリガー伝達管理クラス
        /// </summary>
        public static TriggerBridgeManager TriggerBridgeManager { get; set; }

        /// <summary>
        /// ActionControlを管理するクラス
        /// </summary>
        public static ControlManager ControlManager { get; set; }

        /// <summary>
        /// ユーザートークン
        /// </summary>
        public static IdentifyToken UserToken { get; set; }
        /// <summary>
        /// QuestNotesWCFサービスクライアント
        /// </summary>
        public static IServiceClient QuestNotesClient { get; set; }


        /// <summary>
        /// メイン用ビュー
        /// </summary>
        public static IMainView MainView { get; set; }

        /// <summary>
        /// トーク履歴
        /// </summary>
        public static TalkHistory TalkHistory { get; set; }

        /// <summary>
        /// アクション中か
        /// </summary>
        public static bool IsActiveScene
        {
            // Any tactics mode other than Board counts as an active scene; ActionManager must
            // already be assigned by the host.
            get { return ActionManager.TacticsMode != TacticsModeInfo.Board; }
        }

        /// <summary>
        /// シーンとボード状態をクリア
        /// </summary>
        public static void ClearBoardTempData()
        {
            // Resets the async context first, then clears characters, controls, AI, actions,
            // events, move tracking, trades, variable monitoring and the scene. DateLoadScenario
            // is refreshed as the new load time.
            AsyncContext.Reset();
            DataContainerManager.ClearCharacters();
            ControlManager.Clear();
            DateLoadScenario = DateTime.Now;
            AIWorker.StopDefault();
            ActionManager.Clear();
            EventManager.Clear();
            MoveMonitor.Clear();
            TradeManager.Clear();
            VariableManager.VariableMonitor.Clear();
            Scene.Clear();

            // Character-side cleanup: leaves any joined room, rolls back temporary status changes,
            // clears the sync-wait flag, and releases every party member (or the character alone)
            // from OperateFor.
            if (Character != null)
            {
                if (Character.CharacterBase.PlayerCharacter.Room != null)
                {
                    Character.CharacterBase.PlayerCharacter.Room.Leave();
                }
                Character.TemporaryStatusChangeData.Rollback();
                Character.IsWaitSync = false;
                foreach (var chara in Character.GetPartyCharactersOrOwn())
                {
                    chara.OperateFor = null;
                }
            }
        }
        /// <summary>
        /// 現在のシーンデータ
        /// </summary>
        public static Scene Scene { get; set; }
        /// <summary>
        /// 現在表示中のボードデータ
        /// </summary>
        public static BoardData BoardData { get; set; }
        /// <summary>
        /// 変更確認用のシナリオデータ
        /// </summary>
        public static ScenarioData OriginalScenarioData { get; set; }
        /// <summary>
        /// 現在表示中のシナリオデータ
        /// </summary>
        public static ScenarioData ScenarioData 
        {
            get
            {
                return _scenarioData;
            }
            set
            {
                _scenarioData = value;
                // The clone is a snapshot taken at assignment and kept for later comparison; edits
                // made through ScenarioData do not reach it.
                OriginalScenarioData = value.Clone();
            }
        }


        /// <summary>
        /// シナリオが変更された場合、true
        /// </summary>
        /// <returns></returns>
        public static bool IsScenarioChanged()
        {
            // Any edited board, or the scenario's own IsEdited flag, counts as a change;
            // ScenarioData must be assigned.
            if (ScenarioData.BoardDataList.Any(p => p.IsEdited))
            {
                return true;
            }
            return ScenarioData.IsEdited;
        }

        /// <summary>
        /// Backing field; writing it directly would leave OriginalScenarioData stale.
        /// </summary>
        private static ScenarioData _scenarioData;

        /// <summary>
        /// キャラクターが入れ替わった
        /// </summary>
        public static event EventHandler CharacterChanged; 

        /// <summary>
        /// Raised with a null sender because the class is static.
        /// </summary>
        private static void OnCharacterChanged(EventArgs e)
        {
            if (CharacterChanged != null)
            {
                CharacterChanged(null, e);
            }
        }

        /// <summary>
        /// 操作キャラクター
        /// </summary>
        public static Character Character 
        {
            get
            {
                return _character;
            }
            set
            {
                _character = value;
                // Normalisation runs only when CharacterBase and PlayerCharacter exist;
                // CharacterChanged is raised in every case, including assignment of null.
                if (_character != null && _character.CharacterBase != null
                    && _character.CharacterBase.PlayerCharacter != null)
                {
                    //Foma版との接続の場合
                    if (IsOldClient)
                    {
                        // IsOldClient and User are read only at assignment, so they must be set
                        // before Character for private mode to be forced.
                        _character.CharacterBase.PlayerCharacter.IsInPrivate = true;
                    }
                    //ペナルティのプライベートモードなら
                    if (User != null && User.PenaltyType == PenaltyType.PrivateOnly)
                    {
                        _character.CharacterBase.PlayerCharacter.IsInPrivate = true;
                    }
                    // Removing before adding keeps exactly one subscription when the same
                    // character is assigned again.
                    _character.CharacterBase.PlayerCharacter.PropertyChanged -= PlayerCharacter_PropertyChanged;
                    _character.CharacterBase.PlayerCharacter.PropertyChanged += PlayerCharacter_PropertyChanged;

                    //削除処理中のアイテム・スキルを削除
                    RemoveTempDelete();

                    //使用者の変更
                    OperateContext.InitUsingCharacter();
                }
                OnCharacterChanged(new EventArgs());
            }
        }


        private static void RemoveTempDelete()
        {
            // ToList takes a snapshot, so items are removed after the Where query has finished
            // reading the collection rather than during enumeration; the setter has already
            // checked CharacterBase.
            foreach (var item in _character.CharacterBase.CharacterItem.Where(p => p.IsTempDelete).ToList())
            {
                _character.CharacterBase.CharacterItem.Remove(item);
            }
            foreach (var item in _character.CharacterBase.CharacterSkill.Where(p => p.IsTempDelete).ToList())
            {
                _character.CharacterBase.CharacterSkill.Remove(item);
            }
        }

        /// <summary>
        /// Reads the current Character rather than the sender, so it assumes the event came from
        /// that character's PlayerCharacter.
        /// </summary>
        private static void PlayerCharacter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //ルームプロパティが変更したとき（同グループへの接続／切断時）
            if ( e.IsPropertyOf( Capitalize.With("Room") ) )
            {
                //ルームが切断されたら
                var room = Character.CharacterBase.PlayerCharacter.Room;
                // Disconnection completes any pending RoomLoadTask with false, clears it, and
                // returns before the bell, so no sound plays on leaving.
                if (room == null)
                {
                    //タスク解除処理
                    if (AsyncContext.RoomLoadTask != null)
                    {
                        AsyncContext.RoomLoadTask.TrySetResult(false);
                    }
                    AsyncContext.RoomLoadTask = null;
                    return;
                }
                else
                {
                    //タスク解除処理
                    if (AsyncContext.RoomLoadTask != null)
                    {
                        // Connection completes the pending task with true but leaves it stored in
                        // AsyncContext.
                        AsyncContext.RoomLoadTask.TrySetResult(true);
                    }
                }

                SoundManager.PlaySystemSound("Sound/bell.mp3",1);

                if (room.PlayerCharacter != null)
                {
                    // Room character events are hooked only when the room has a PlayerCharacter.
                    room.SetCharacterChangedEvent();
                }
            }

        }
        /// <summary>
        /// ボード変更者を入れ替え
        /// </summary>
        /// <param name="notifierId"></param>
        public static void RefreshBoardOperator(string notifierId)
        {
            // Character must be set. With no board, or with a null or empty notifierId, nothing
            // changes.
            if (Character.Board == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(notifierId))
            {
                //イベント管理者が変わるか
                var isOperatorChanged = Character.Board.OperatorId != notifierId;

                //入れ替え
                Character.Board.OperatorId = notifierId;

                //自分がイベント管理者でない場合終わり
                if (!isOperatorChanged || !IsBoardEventNotifier)
                {
                    return;
                }

                // Reached only when this client has just become the operator. For example, with
                // OperatorId "A" and character "B", notifierId "B" leads here, while "C" only
                // records C and returns. The other-event container is cleared before the syncer is
                // restored.
                EventManager.OtherEventContainer.Clear();

                //キャラクター移動・死亡イベントの伝達
                EventManager.EventSyncer.Restore();

                // In an active scene, pending actions resume only if a player is still alive;
                // otherwise nothing resumes. On the board, NPC AI is started instead.
                if (IsActiveScene)
                {
                    //生存キャラクターがいたら直前に予約されていた行動を継続
                    if (Scene.HasAlivePlayer())
                    {
                        ActionManager.Restore();
                    }
                }

                else
                {
                    //NPCを動かす
                    AIWorker.StartNpcDefault();
                }

            }
        }


        /// <summary>
        /// クライアントモード
        /// </summary>
        public static bool? ClientModeOverwrite;

       /// <summary>
       /// Backing field for Character, read directly by RemoveTempDelete.
       /// </summary>
       private static Character _character;
    }

}
