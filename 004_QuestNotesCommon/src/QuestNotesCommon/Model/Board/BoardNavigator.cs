/*
 * Moves the player between boards in two stages. A request path is wrapped in a
 * BoardNavigateRequest, stored on the player character and sent to the server in a
 * NavigateMessage. Navigate then does one of four things: refreshes the character first, loads an
 * open board over HTTP, loads a board from the scenario data already held in UserDataManager, or
 * starts a scenario load. A successful board load replaces UserDataManager.BoardData, raises
 * Navigated and sends a JoinMessage with the board id and entry location. Shared state lives on
 * UserDataManager, and CurrentNavigateCommand is consumed by the next board load from loaded
 * scenario data.
 */
using System;
using System.Linq;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Service.ScenarioLoader;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.Command;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Model.Board
{
    /// <summary>
    /// ボードの移動を行うナビゲーターです
    /// </summary>
    public class BoardNavigator : IBoardNavigator
    {
        public const string IsRequestedRefreshBeforeNavigating = "&";
        public const string IsNavigatedPrefix = "@";
        public const string IsAllowCancelPrefix = "%";
        public const string BoardIdPrefix = "board:";

        /// <summary>
        /// Read and cleared by Navigate's loaded-scenario branch, so a command set here shapes only
        /// the next such board load; when it is null the background and sounds are both reset.
        /// </summary>
        public NavigateCommand CurrentNavigateCommand { get; set; }

        /// <summary>
        /// ボードの移動中に発生します
        /// </summary>
        public event EventHandler Navigating;

        /// <summary>
        /// ボードの移動中に呼び出されます
        /// </summary>
        protected virtual void OnNavigating()
        {
            if (Navigating != null)
                Navigating(this, new System.EventArgs());
        }

        /// <summary>
        /// ボードの移動に成功すると発生します
        /// </summary>
        public event EventHandler<EventArgs<NavigateCommand>> Navigated;

        /// <summary>
        /// ボードの移動に成功すると呼び出されます
        /// </summary>
        protected virtual void OnNavigated(NavigateCommand command = null)
        {
            if (Navigated != null)
            {
                // The command is the one taken from CurrentNavigateCommand and may be null, so
                // handlers must accept a null command.
                Navigated(this, new EventArgs<NavigateCommand>(command));
            }
        }

        /// <summary>
        /// ユーザーから移動を行います
        /// </summary>
        /// <param name="value"></param>
        public void NavigateRequestByUser(string value)
        {
            // User requests are gated by CanNavigate and always allow cancelling; when blocked,
            // only a log message is shown and nothing is sent to the server.
            if (CanNavigate())
            {
                NavigateRequest(value, true);
            }
            else
            {
                UserDataManager.MainView.LogView.AddMessage("現在は移動できません。");
            }
        }

        /// <summary>
        /// ボードイン時の初期ボードに戻ります
        /// </summary>
        public void ReturnEnterBoard()
        {
            var message = "現在のオープンボードの初期ボードに戻りますか？";
            DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Info).ContinueWithIfOnDispatcher(p =>
                {
                    // Going through NavigateRequestByUser means CanNavigate is evaluated when the
                    // dialog's task completes, not when the dialog was opened.
                    NavigateRequestByUser(UserDataManager.ScenarioData.EntryBoardId);
                });

            // Runs right after the dialog is shown, without waiting for it to close, because the
            // navigation above is only queued as a continuation.
            TutorialUtility.ShowTutorial(TutorialType.ReturnEnterBoard);
        }

        /// <summary>
        /// ボード上のオブジェクトに移動要求します
        /// </summary>
        /// <param name="destination"></param>
        public void NavigateRequestOnBoard(string destination)
        {
            // Moves to an object on the current board: the window is kept and the move cannot be
            // cancelled.
            var navigateCommand = new NavigateCommand();
            navigateCommand.Destination = destination;
            navigateCommand.ResetsWindow = false;
            navigateCommand.IsAllowCancel = false;

            // When other player characters share the scene and this client can master, the command
            // is broadcast as a board event instead of being invoked only here.
            if (UserDataManager.Scene.HasOtherPlayerCharacter() && UserDataManager.EditorManager.CanMastering)
            {
                EventUtility.BroadcastEvent(new EventData() { CommandList = { navigateCommand } }, EventInvokerType.Board);
            }
            else
            {
                navigateCommand.Invoke();
            }
        }

        ///<summary>
        /// 移動先のボードに移動します
        /// </summary>
        /// <param name="value">移動先パス</param>
        /// <param name="isAllowCancel">キャンセルを許可するか</param>
        /// <remarks>
        /// パス形式「/(isRequestRefreshBeforeNavigating)board:\w+」
        /// </remarks>
        public void NavigateRequest(string value, bool isAllowCancel)
        {
            // Location.NoLocation stands for no position; its X and Y are still copied into the
            // NavigateMessage.
            NavigateRequest(value, isAllowCancel, Location.NoLocation);
        }

        /// <summary>
        /// 移動先のボードに位置指定して移動します。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="isAllowCancel"></param>
        /// <param name="location"></param>
        public void NavigateRequest(string value, bool isAllowCancel, Location location)
        {
            if (location != Location.NoLocation)
                MasterUtility.AddLog(string.Format("位置指定 {0},{1}", location.X, location.Y), CommandLogType.Info);

            // Board input stays off while the move is pending; Cancel turns it back on.
            UserDataManager.MainView.IsEnabledBoard = false;

            var boardNavigateRequest =  new BoardNavigateRequest(value);
            boardNavigateRequest.IsAllowCancel = isAllowCancel;
            // The absolute path is kept on the player character so the pending request is known
            // until Cancel clears it.
            UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest = boardNavigateRequest.AbsolutePath;

            // The waiting window appears only when other player characters of the party are in the
            // scene, and it is given isAllowCancel.
            if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
            {
                UserDataManager.MainView.ShowWaitingWindow(isAllowCancel);
            }

            // The server receives the request's AbsolutePath rather than the raw value.
            SendNavigateMessage(boardNavigateRequest.AbsolutePath, location);
        }

        /// <summary>
        /// サーバーに対して、移動先ボードを通知します。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="location"></param>
        private void SendNavigateMessage(string value, Location location)
        {
            // Cancel calls this with a null Url and NoLocation, which is how a withdrawn request
            // reaches the server.
            var message = new NavigateMessage()
                              {
                                  Url = value,
                                  X = location.X,
                                  Y = location.Y,
                              };

            UserDataManager.QuestNotesClient.SendMessage(message);
        }

        /// <summary>
        /// 現在ナビゲートが可能かどうか
        /// </summary>
        /// <returns></returns>
        private bool CanNavigate()
        {
            // True only when the current board allows moves, the player is not in a quest and no
            // scene is active.
            if (UserDataManager.BoardData.IsAllowNavigate && !UserDataManager.IsInQuest() && !UserDataManager.IsActiveScene)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 移動先のボードに移動します
        /// </summary>
        /// <param name="requestPath">移動先パス</param>
        /// <remarks>
        /// パス形式「/open/(scenarioId)/id/(boardId)」、「/R/(scenarioId)/(boardId)」、「/R/(scenarioId)」
        /// </remarks>
        private void Navigate(string requestPath)
        {
            Navigate(new BoardNavigateRequest(requestPath));
        }

        /// <summary>
        /// 移動先のボードに移動します
        /// </summary>
        /// <param name="request">移動先のリクエスト</param>
        public void Navigate(BoardNavigateRequest request)
        {
            // 移動先が指定されていない場合(キャラクター読み込み時)、一度リフレッシュしてから移動を行う
            if (request.IsRequestedRefreshBeforeNavigating)
            {
                // Refresh-first requests show a loading indicator, refresh the character, then
                // clear the flag and run Navigate again with the same request. Clearing the flag
                // keeps the second pass from refreshing again, and the return keeps the board from
                // loading before the refresh ends.
                var loadingCharacterId = DependencyUtility.Current.ShowLoading("Loading Character...");
                CharacterUtility.RefreshCharacter().ContinueWithOnDispatcher(p =>
                                                                                 {
                                                                                     DependencyUtility.Current.CloseLoading(loadingCharacterId);
                                                                                     request.IsRequestedRefreshBeforeNavigating = false;
                                                                                     Navigate(request);
                                                                                 });
                return;
            }

            // An empty request logs a message and retries with the player character's HomePoint
            // path.
            if (request.IsEmpty)
            {
                UserDataManager.MainView.LogView.AddMessage("ボードが読み込めません");
                Navigate(UserDataManager.Character.CharacterBase.PlayerCharacter.HomePoint);
                return;
            }

            // Navigating fires for every non-empty request that gets past the refresh step, before
            // any loader starts.
            OnNavigating();

            // Clearing the id first means StartLoad, which reads Board.Id, no longer sees the
            // board being left.
            if (UserDataManager.Character.Board != null)
                UserDataManager.Character.Board.Id = null;

            if (request.IsHttpRequest)
            {
                DependencyUtility.Current.CreateScenarioLoader<OpenBoardLoader>().Load(request.RequestPath);
            }
            // 環境データ読み込み済み
            else if (request.IsBoardRequest && UserDataManager.ScenarioData != null)
            {
                // Taking and clearing in one statement makes the command apply to this load only.
                var command = CurrentNavigateCommand; CurrentNavigateCommand = null;
                LoadBoardData(request.RequestPath, command);
                
            }
            // クエストデータ読み込み開始
            else
            {
                // Reached for non-HTTP requests that are not board requests, and also for board
                // requests arriving before any ScenarioData is loaded.
                UserDataManager.MainView.LogView.AddMessage("クエストを開始します。");
                DependencyUtility.Current.CreateScenarioLoader<DefaultScenarioLoader>().Load(request.RequestPath);
            }
        }

        /// <summary>
        /// 指定したIDのボードを読み込み、移動します。
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="command"></param>
        private void LoadBoardData(string boardId, NavigateCommand command)
        {
            var loadingId = DependencyUtility.Current.ShowLoading("loading board");
            UserDataManager.ScenarioData.LoadBoardData(boardId).ContinueWithOnDispatcher(p =>
            {
                DependencyUtility.Current.CloseLoading(loadingId);

                // BoardData is replaced even when the result is null, so the failure paths below
                // run with no current board.
                UserDataManager.BoardData = p.Result;

                if(UserDataManager.BoardData != null)
                {
                    UserDataManager.MainView.BoardView.LoadTips();
                    // A null command resets both background and sound; a command can keep either
                    // through ResetsBackground or ResetsSound.
                    if (command == null || command.ResetsBackground)
                        UserDataManager.MainView.SetBackgroundImage(null);
                    if (command == null || command.ResetsSound)
                        UserDataManager.SoundManager.ClearAll();
                    // Navigated is raised before the join is sent, and MainView.JoinBoard is
                    // passed as the callback for the server's reply.
                    OnNavigated(command);

                    SendJoinMessage(UserDataManager.MainView.JoinBoard);
                    return;
                }

                // Editable scenarios fall back to the first board in the list, creating and adding
                // one when the list is empty, then retry LoadBoardData with that id and the same
                // command once the error dialog completes; read-only scenarios return to the home
                // point instead.
                if (!UserDataManager.EditorManager.IsReadOnlyScneario)
                {
                    var boardData = UserDataManager.ScenarioData.BoardDataList.FirstOrDefault();
                    if (boardData == null)
                    {
                        boardData = UserDataManager.ScenarioData.CreateBoardData(null);
                        UserDataManager.ScenarioData.BoardDataList.Add(boardData);
                    }

                    DependencyUtility.Current.ShowModalNotifyTaskAsync("ボードが読み込めません。ボード一覧の先頭のボードに移動します。", NotifyWindowButton.OK, NotifyWindowType.Error)
                    .ContinueWithOnDispatcher(errorTaskResult =>
                        {
                            LoadBoardData(boardData.Id, command);
                            return;
                        });
                }
                else
                {
                    DependencyUtility.Current.ShowModalNotifyTaskAsync("ボードが読み込めません。ホームポイントに戻ります。", NotifyWindowButton.OK, NotifyWindowType.Error)
                        .ContinueWithOnDispatcher(errorTaskResult =>
                            {
                                UserDataManager.BoardNavigator.ReturnHomePointAsync();
                                return;
                            });
                }
            });
        }

        /// <summary>
        /// 現在の移動処理を中断させます。
        /// </summary>
        public void Cancel()
        {
            // Undoes NavigateRequest: tells the server with a null Url, drops the stored request
            // and re-enables the board.
            SendNavigateMessage(null, Location.NoLocation);
            UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest = null;
            UserDataManager.MainView.IsEnabledBoard = true;
        }

        /// <summary>
        /// ボードの読込を開始します。
        /// </summary>
        public void StartLoad()
        {
            // Order of choice: an active quest reloads its scenario, a last board id starting with
            // "http" is reopened through its original id, and anything else goes to the home
            // point.
            if (UserDataManager.IsInQuest())
            {
                DependencyUtility.Current.CreateScenarioLoader<DefaultScenarioLoader>().Load(UserDataManager.Character.CharacterBase.PlayerCharacter.CurrentScenarioId);
            }
            else if (UserDataManager.Character.Board != null && UserDataManager.Character.Board.Id != null && UserDataManager.Character.Board.Id.StartsWith("http"))
            {
                Navigate(UserDataManager.Character.Board.Id.GetOriginalBoardId());
            }
            else
            {
                Navigate(UserDataManager.Character.CharacterBase.PlayerCharacter.HomePoint);
            }
        }

        #region Board Join

        /// <summary>
        /// サーバーに対して、ボードに入室したことを通知します。
        /// </summary>
        /// <param name="joined"></param>
        private void SendJoinMessage(Action<Model.Entity.Board> joined)
        {
            // The location is stored on the character before the message is built, so the
            // JoinMessage and the character hold the same value.
            string id = GetBoardId();
            UserDataManager.Character.Location = GetLocation();
            DependencyUtility.Current.ShowLoading("Character Join...");

            var message = new JoinMessage()
            {
                AttendType = AttendType.Board,
                Location = UserDataManager.Character.Location,
                TargetId = id,
            };
            UserDataManager.QuestNotesClient.SendReplyMessage(message, joined);

        }

        private string GetBoardId()
        {
            // A plain board keeps its actual id B; for a scenario id S starting with "http" the
            // result becomes "S?id=B", or "S&id=B" when S already holds a query.
            string id = UserDataManager.BoardData.GetActualId();
            // シナリオ有りのボードへの入室
            if (UserDataManager.ScenarioData.Id.StartsWith("http"))
            {
                if (UserDataManager.ScenarioData.Id.Contains("?"))
                {
                    id = UserDataManager.ScenarioData.Id + "&id=" + UserDataManager.BoardData.GetActualId();
                }
                else
                {
                    id = UserDataManager.ScenarioData.Id + "?id=" + UserDataManager.BoardData.GetActualId();
                }

                // A private player on a board not isolated by party gets "@" plus the character id
                // appended, such as "B@C1" for character C1, in both branches.
                if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate && !UserDataManager.BoardData.IsIsolatedByParty)
                {
                    id += "@" + UserDataManager.Character.Id;
                }
            }
            //通常のボードへの入室
            else
            {
                if (UserDataManager.Character.CharacterBase.PlayerCharacter.IsInPrivate && !UserDataManager.BoardData.IsIsolatedByParty)
                {
                    id += "@" + UserDataManager.Character.Id;
                }
            }

            return id;
        }

        private Location GetLocation()
        {
            // The character's own location wins over the board's EnterPoint unless it is
            // NoLocation.
            var location = UserDataManager.BoardData.EnterPoint;
            if (UserDataManager.Character.Location != Location.NoLocation)
                location = UserDataManager.Character.Location;
            return location;
        }

        #endregion

        #region Return

        /// <summary>
        /// ホームポイントに戻る
        /// </summary>
        public void ReturnHomePointAsync()
        {
            // The party is cleared before the home-point return request is sent, and the ad view
            // is opened alongside it.
            UserDataManager.Character.Party = null;
            UserDataManager.QuestNotesClient.SendReturnMessage("Return to Home...", NavigateSpecialType.HomePoint);
            UserDataManager.MainView.AdView.Open();
        }

        /// <summary>
        /// クエストポイントに戻る
        /// </summary>
        public void ReturnQuestPointAsync()
        {
            // Unlike the home-point return, the party is kept; with a party the board is locked
            // and a waiting window is shown with false passed for cancelling.
            if (UserDataManager.Character.Party != null)
            {
                UserDataManager.MainView.IsEnabledBoard = false;
                UserDataManager.MainView.ShowWaitingWindow(false);
            }

            UserDataManager.QuestNotesClient.SendReturnMessage("Return to QuestPoint...", NavigateSpecialType.QuestPoint);
            UserDataManager.MainView.AdView.Open();
        }

        #endregion
    }
}
