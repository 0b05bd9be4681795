/*
 * Sets up the board screen when the player's character joins a board, then keeps the board view in
 * step with the board's collections. InitializeJoinedView validates the board, shows tutorials,
 * registers board items, starts the board's asynchronous initialization and subscribes the four
 * collection handlers. It then starts loading the other characters. When initialization finishes
 * on the dispatcher, CheckQuestState may redirect the player; otherwise board events load and the
 * action manager is initialized. Apart from the held IMainView, all shared state lives in the
 * static UserDataManager and DataContainerManager, so the order of these calls matters.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.ViewModel
{
    public class MainViewModel
    {
        /// <summary>
        /// The view that the instance handlers draw into; the static helpers reach the view through
        /// UserDataManager.MainView instead.
        /// </summary>
        IMainView _mainView = null;
        public MainViewModel(IMainView mainView)
        {
            this._mainView = mainView;
        }

        /// <summary>
        /// パーティーボードの初期化
        /// </summary>
        /// <returns>初期化に成功したらTrueを返す</returns>
        public bool InitializeJoinedView(Model.Entity.Board board)
        {
            // The ad view is closed before the null check, so it is closed on the failure path
            // too.
            _mainView.AdView.Close();
            // On failure the method returns false before any handler is subscribed and before
            // MainViewInitTask is completed; the return to the home point happens only after the
            // player dismisses the modal.
            if (board == null || UserDataManager.BoardData == null)
            {
                string text = "ボードの読み込みに失敗しました。ホームポイントに戻ります。";
                DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OK, NotifyWindowType.Caution, null).ContinueWithOnDispatcher(p =>
                {
                    UserDataManager.BoardNavigator.ReturnHomePointAsync();
                });
                return false;
            }

            UserDataManager.OperateContext.SetCharacter(null);

            DependencyUtility.Current.CloseLoading(null);

            // The three tutorial checks are independent, so a single call can request up to three
            // tutorials.
            if(UserDataManager.IsInQuest())
            {
                TutorialUtility.ShowTutorial(TutorialType.Quest);
            }

            if (UserDataManager.BoardData.IsVisibleBoard)
            {
                TutorialUtility.ShowTutorial(TutorialType.BoardTip);
            }

            if (!UserDataManager.BoardData.IsIsolatedByParty)
            {
                TutorialUtility.ShowTutorial(TutorialType.Board);
            }

            // The board is stored on the character here because the later continuation reads
            // UserDataManager.Character.Board.Round.
            UserDataManager.Character.Board = board;
            // The board stays disabled until LoadBoardEvent completes and the continuation sets
            // IsEnabledBoard back to true.
            _mainView.IsEnabledBoard = false;
            _mainView.FocusBoard(UserDataManager.Character.Location);

            foreach (BoardItem item in board.BoardItem)
            {
                // Each item is registered in the container and takes its IsRare flag from the
                // board item that holds it.
                DataContainerManager.CharacterItemContainer.Set(item.CharacterItem);
                item.CharacterItem.IsRare = item.IsRare;
            }

            // 背景画像を設定
            string image = UserDataManager.BoardData.Image.GetActualValue(null);
            // A null or empty image leaves the background untouched.
            if (!string.IsNullOrEmpty(image))
            {
                _mainView.SetBackgroundImage(image);
            }

            UserDataManager.ActionManager.OnJoinBoard();

            // An empty task is created for every other character before any load starts;
            // LoadCharacters later calls CreateTask for the same ids.
            foreach (var characterId in board.CharacterIds.Where(p => p != UserDataManager.Character.Id))
            {
                UserDataManager.ActionManager.CharacterLoadMonitor.CreateEmptyTask(characterId);
            }

            // The continuation runs on the dispatcher after the board and its pin are initialized,
            // and this whole chain is handed to MainViewLoadTask through PassThrough.
            board.Initialize().WithBoardPin().
                ContinueWithOnDispatcher(p =>
                {
                    // If the quest is cleared, failed, canceled or not replayable, board events
                    // are never loaded and the board stays disabled.
                    if (!CheckQuestState())
                    {
                        return;
                    }

                    // This is computed before the events load. For example, Round 3 with no game
                    // over gives true; Round -1 gives false whatever the scene state.
                    bool isRequiredRestoreRound = UserDataManager.Character.Board.Round != -1 && !UserDataManager.ActionManager.SceneState.IsGameOver;

                    UserDataManager.EventManager.LoadBoardEvent().ContinueWithIfOnDispatcher(p2 =>
                    {
                        UserDataManager.MainView.IsEnabledBoard = true;
                        UserDataManager.ActionManager.Initialize(isRequiredRestoreRound);
                    });

                    // This is called without waiting for LoadBoardEvent, so it can run before the
                    // board is re-enabled.
                    ShowNavigationWaitingViewIf();
                }).PassThrough(UserDataManager.AsyncContext.MainViewLoadTask);

            // The handlers are attached only on the success path, after board initialization has
            // been started.
            board.Room.CollectionChanged += Room_CollectionChanged;
            UserDataManager.SoundManager.PlayBgm();

            board.Character.CollectionChanged += Character_CollectionChanged;
            board.TipObjects.CollectionChanged += TipObject_CollectionChanged;
            board.BoardItem.CollectionChanged += BoardItem_CollectionChanged;
            // The player's own character enters the scene first; the others are added as their
            // loads finish.
            UserDataManager.Scene.AddOrUpdate(UserDataManager.Character);

            LoadCharacters(board);

            // The init task is signalled synchronously, while board initialization and character
            // loading are still running.
            UserDataManager.AsyncContext.MainViewInitTask.TrySetResult(true);

            return true;
        }

        /// <summary>
        /// Builds one deferred loader per character other than the player's own and passes them to
        /// TaskUtility.Sequence. Each loader starts CharacterLoadMonitor.Load and returns the task
        /// from CreateTask, which wraps that load with the board pin. The Func wrappers mean no
        /// load begins until Sequence invokes them.
        /// </summary>
        private static void LoadCharacters(Model.Entity.Board board)
        {
            TaskUtility.Sequence(board.CharacterIds.Where(p => p != UserDataManager.Character.Id).Select(characterId =>
                    new Func<Task<bool>>(() =>
                    {
                        Task mainViewLoadTask = UserDataManager.ActionManager.CharacterLoadMonitor.Load(board, characterId).
                            ContinueWithOnDispatcher(p =>
                            {
                                // A null result skips the character, so it is neither added to the
                                // scene nor shown in detail.
                                if (p.Result != null)
                                {
                                    UserDataManager.Scene.AddOrUpdate(p.Result);
                                    UserDataManager.ConfigData.ShowCharacterDetail(p.Result);
                                }
                            });

                        return UserDataManager.ActionManager.CharacterLoadMonitor.CreateTask(characterId, mainViewLoadTask).WithBoardPin();
                    })));
        }

        /// <summary>
        /// Returns true when the current scenario id has no entry in the container. The conditions
        /// are tested in order, so a cleared quest shows the clear view even if later conditions
        /// also hold. Every false result also starts navigation away from the board.
        /// </summary>
        private bool CheckQuestState()
        {
            var scenario = DataContainerManager.CharacterScenarioContainer.GetByScenarioId(UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
            if (scenario != null)
            {
                //すでにクリアしたクエストに入っている
                if (scenario.QuestState == QuestState.Cleared)
                {
                    UserDataManager.MainView.ShowClearQuestView();
                    return false;
                }
                //すでに失敗したクエストに入っている
                else if (scenario.QuestState == QuestState.Failed)
                {
                    ShowReturnNotify("このクエストは失敗しています。" + Environment.NewLine + "クエストポイントに戻ります。");
                    return false;
                }
                else if (scenario.QuestState == QuestState.Canceled)
                {
                    ShowReturnNotify("このクエストはキャンセルされています。" + Environment.NewLine + "クエストポイントに戻ります。");
                    return false;
                }
                else if (scenario.Scenario.MasterId != UserDataManager.UserId && scenario.IsCompleted && scenario.Scenario.NoReplay)
                {
                    ShowReturnNotify("このクエストはプレイ済みです。");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The navigation to the quest point starts only after the modal task continues on the
        /// dispatcher.
        /// </summary>
        private static void ShowReturnNotify(string text)
        {
            DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.OK, NotifyWindowType.Caution, null).ContinueWithOnDispatcher(p =>
            {
                UserDataManager.BoardNavigator.ReturnQuestPointAsync();
            });

        }

        /// <summary>
        /// ナビゲーションリクエストを発行していた場合はキャンセルを促すViewを表示する
        /// </summary>
        private static void ShowNavigationWaitingViewIf()
        {
            //他のプレイヤーが、移動リクエストを出した状態で、オフラインになったとき、このViewが表示される様に。
            if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsNavigateRequesting())
            {
                // The board is disabled whenever a navigate request is pending. The waiting window
                // appears only if another player character is in the party, and its cancel option
                // follows the request's IsAllowCancel.
                UserDataManager.MainView.IsEnabledBoard = false;
                if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
                {
                    var request = new QuestNotesCommon.Model.Board.BoardNavigateRequest(UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest);
                    UserDataManager.MainView.ShowWaitingWindow(request.IsAllowCancel);
                }
            }
        }

        /// <summary>
        /// Only Add and Remove are acted on. A Drop tutorial is requested for each added item, and
        /// SetupBoardObject runs before ShowObject so that the item's BoardObject exists when it is
        /// shown.
        /// </summary>
        private void BoardItem_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (BoardItem item in e.NewItems)
                {
                    TutorialUtility.ShowTutorial(TutorialType.Drop);
                    item.SetupBoardObject();
                    _mainView.BoardView.ShowObject(item.BoardObject);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (BoardItem item in e.OldItems)
                {
                    _mainView.BoardView.DeleteObject(item.BoardObject);
                }
            }
        }

        /// <summary>
        /// Tip objects are passed to the board view directly rather than through a separate board
        /// object.
        /// </summary>
        private void TipObject_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (TipObject tipObject in e.NewItems)
                {
                    _mainView.BoardView.ShowObject(tipObject);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (TipObject tipObject in e.OldItems)
                {
                    _mainView.BoardView.DeleteObject(tipObject);
                }
            }
        }

        /// <summary>
        /// On Add, the board object takes the character's Location before it is shown, and
        /// OnShowing runs after ShowObject. On Remove, Follow is reset before deletion and OnDelete
        /// runs afterwards.
        /// </summary>
        private void Character_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Character c in e.NewItems)
                {
                    c.BoardObject.Location = c.Location;
                    _mainView.BoardView.ShowObject(c.BoardObject);
                    c.BoardObject.OnShowing();
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (Character c in e.OldItems)
                {
                    c.BoardObject.Follow.Reset();
                    _mainView.BoardView.DeleteObject(c.BoardObject);
                    c.BoardObject.OnDelete();
                }
            }
        }

        /// <summary>
        /// A room is drawn on the board object of its owner, looked up in the scene by OwnerId. If
        /// the owner is not in the scene, the add or remove is skipped.
        /// </summary>
        private void Room_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Room item in e.NewItems)
                {
                    BoardObject view = UserDataManager.Scene.GetBoardObject(item.OwnerId);
                    if (view != null)
                    {
                        view.View.ShowRoom(item);
                    }
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (Room item in e.OldItems)
                {
                    BoardObject view = UserDataManager.Scene.GetBoardObject(item.OwnerId);
                    if (view != null)
                    {
                        view.View.DeleteRoom();
                    }
                }
            }
        }
    }
}
