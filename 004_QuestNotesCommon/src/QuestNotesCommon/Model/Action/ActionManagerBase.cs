/*
 * Runs the turn-based active scene on the client: round changes, plotting actions and reactions,
 * showing results and ending the scene. It keeps the Round, the result showing queue, scene state,
 * the character load monitor and the tactics mode, which moves between None, Action and Reaction.
 * A round change runs RoundChange, then Round.InvokeRoundEvent, then sends a RoundChangeMessage
 * and calls OnRoundChange. OnRoundChange waits for loads, readiness and pending results, resets
 * per-round state, and then ends the scene (round -1), starts it (round 0) or calls
 * RoundInitialize. Each step's reactions are requested through DemandReaction, and plot edits wait
 * on ReadyTask until any restore has finished. Derived classes supply every view through the
 * abstract hooks.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.AI.Creator;
using QuestNotesCommon.Model.Action.Plot;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    /// <summary>
    /// Base class for the client's round manager; it holds the shared state, and subclasses supply
    /// the view hooks and the manual plot entry points.
    /// </summary>
    public abstract class ActionManagerBase
    {
        /// <summary>
        /// Backing field for TacticsMode; write it through the property so ModeChanged is raised.
        /// </summary>
        private TacticsMode _tackticsMode;
        /// <summary>
        /// Board.Round value meaning no scene is active; OnRoundChange ends the scene on it, and
        /// RoundChange compares against it to drop a change that arrives after the scene has ended.
        /// </summary>
        public const int NotActiveSceneRound = -1;
        public const double RoundLimit = 90.0;

        /// <summary>
        /// ラウンド準備完了通知
        /// </summary>
        private TaskCompletionSource<bool> _readyTaskSource;

        /// <summary>
        /// シーン自動終了チェック
        /// </summary>
        private SceneAutoEndChecker _autoEndChecker;

        /// <summary>
        /// 演出終了待ちキュー
        /// </summary>
        private ResultShowingQueue _showingQueue;

        /// <summary>
        /// ラウンド変更タスク
        /// </summary>
        private TaskCompletionSource<bool> _roundChangeTask;

        /// <summary>
        /// Called by RoundInitialize after the mode is set to Action and the operated character is
        /// cleared.
        /// </summary>
        protected abstract void InitializeActiveView();

        /// <summary>
        /// Called during Initialize after the restored round is initialised and before Restore
        /// runs.
        /// </summary>
        protected abstract void RestoreRoundView();

        /// <summary>
        /// Called from EndScene after period conditions are cleared and before each attendee's
        /// action and reaction flags are reset.
        /// </summary>
        protected abstract void EndSceneView();

        /// <summary>
        /// Receives the current step's action list after each action's target location is reset and
        /// its actor has an action icon.
        /// </summary>
        protected abstract void ShowReactionView(IEnumerable<ActionData> roundActionDatas);

        /// <summary>
        /// 戦術モード
        /// </summary>
        public TacticsMode TacticsMode
        {
            get { return _tackticsMode; }
            set
            {
                // Assigning the current value does nothing, so repeated sets raise no event; with
                // no user character set, the field changes but nothing is raised.
                if (_tackticsMode != value)
                {
                    _tackticsMode = value;
                    if (UserDataManager.Character != null)
                    {
                        // The posted lambda reads the field when it runs, not when it is posted,
                        // so two quick changes both report the later mode.
                        UserDataManager.AsyncContext.DispatcherBeginInvoke(() => OnModeChanged(_tackticsMode));
                    }
                }
            }
        }

        /// <summary>
        /// モード変更通知イベント
        /// </summary>
        public event EventHandler<Extend.EventArgs<TacticsMode>> ModeChanged;

        /// <summary>
        /// Raises ModeChanged synchronously; subclasses may override to react to mode changes.
        /// </summary>
        protected virtual void OnModeChanged(TacticsMode mode)
        {
            if (ModeChanged != null)
            {
                ModeChanged(this, new Extend.EventArgs<TacticsMode>(mode));
            }
        }

        /// <summary>
        /// ラウンド管理
        /// </summary>
        public Round Round { get; private set; }

        /// <summary>
        /// 演出終了待ちキュー
        /// </summary>
        public ResultShowingQueue ShowingQueue
        {
            get { return _showingQueue; }
        }

        /// <summary>
        /// Game state checked after each shown result and refreshed when joining a board.
        /// </summary>
        public SceneState SceneState { get; private set; }

        /// <summary>
        /// Invoked with the operator id after each result is shown; its result feeds into
        /// ShowResultAsync's outcome.
        /// </summary>
        public StatusChangeEventInvoker StatusChangeEventInvoker { get; private set; }

        /// <summary>
        /// Its WhenAll is awaited before restoring and before applying any round change.
        /// </summary>
        public CharacterLoadMonitor CharacterLoadMonitor { get; private set; }
        /// <summary>
        /// Its TargetAction is cleared whenever a reaction is demanded.
        /// </summary>
        public TargetRequest TargetRequest { get; private set; }

        /// <summary>
        /// ラウンド準備完了通知
        /// </summary>
        public Task<bool> ReadyTask { get { return _readyTaskSource.Task; } }

        /// <summary>
        /// Every member is created before Clear runs, because Clear touches each one; Round events
        /// are subscribed only here. ResetTask inside Clear keeps the new ready source, since it
        /// has not yet completed.
        /// </summary>
        public ActionManagerBase()
        {
            _readyTaskSource = new TaskCompletionSource<bool>();
            _roundChangeTask = new TaskCompletionSource<bool>();
            _autoEndChecker = new SceneAutoEndChecker();
            StatusChangeEventInvoker = new StatusChangeEventInvoker();
            _showingQueue = new ResultShowingQueue();
            SceneState = new SceneState();
            Round = new Round();
            Round.RoundChanged += Round_RoundChanged;
            Round.RoundSet += Round_RoundSet;
            CharacterLoadMonitor = new CharacterLoadMonitor();
            TargetRequest = new TargetRequest();
            Clear();
        }

        /// <summary>
        /// isRestoring is taken before the demand: an incomplete ready task means a restore is
        /// running. In that case only the reaction demand runs. Otherwise the round is ended if no
        /// living player remains, or NPC reactions are sent for a copy of the step's action list.
        /// </summary>
        private void Round_RoundSet(object sender, EventArgs e)
        {
            var isRestoring = !_readyTaskSource.Task.IsCompleted;
            UserDataManager.ActionManager.DemandReaction(UserDataManager.Character.Board.Step.Value, Round.Step.ActionDataStepList).ContinueWithOnDispatcher(p =>
            {
                if (!isRestoring)
                {
                    if (!UserDataManager.Scene.HasAlivePlayer())
                    {
                        Round.End();
                        return;
                    }
                    UserDataManager.AIWorker.SendNpcReaction(Round.Step.ActionDataStepList.ToList());
                }
            });
        }

        /// <summary>
        /// Only the client that acts as board event notifier advances the round; it clears reaction
        /// flags first so the new round starts with no reaction marked as set.
        /// </summary>
        private void Round_RoundChanged(object sender, Extend.EventArgs<int> e)
        {
            if (UserDataManager.IsBoardEventNotifier)
            {
                ClearReacionState();
                RoundChange(e.Value);
            }
        }

        /// <summary>
        /// Only a completed source is replaced, so code already waiting on an unfinished ReadyTask
        /// keeps the same task.
        /// </summary>
        private void ResetTask()
        {
            if (_readyTaskSource.Task.IsCompleted)
            {
                _readyTaskSource = new TaskCompletionSource<bool>();
            }
        }

        /// <summary>
        /// Takes the distinct actors of the current step. An actor not found among the attending
        /// characters gives null and is dropped. The rest are sorted by actual speed descending,
        /// then base agility descending, then id ascending as the final tie-break.
        /// </summary>
        public IEnumerable<Character> GetCharactersOrderByInitiative()
        {
            return Round.Step.ActionDataStepList
                .Select(p => p.CharacterId)
                .Distinct()
                .Select(p => UserDataManager.Scene.GetAttendCharacters(false, false).Find(p))
                // null is friend that be from other room.
                .WithoutNull()
                .OrderByDescending(p => GetActualSpeed(p))
                .ThenByDescending(p => p.CharacterBase.Agility)
                .ThenBy(p => p.Id);
        }

        /// <summary>
        /// Packs three values into one sort key with speed weighted most. Example: speed 5, agility
        /// bonus 3, initiative 7 gives 5000 + 30 + 7 = 5037, which beats speed 4, agility bonus 9,
        /// initiative 9 at 4099.
        /// </summary>
        private int GetActualSpeed(Character character)
        {
            var speed = character.GetStatusValue(Statuses.Speed);
            var agility = character.GetStatusBonusValue(Statuses.Agility);
            return (speed * 1000) + (agility * 10) + character.Initiative;
        }

        /// <summary>
        /// Resolves any pending RoundChange task with false, empties the queues and requests, sets
        /// the mode to None, and finally replaces the ready source if it had completed.
        /// </summary>
        public void Clear()
        {
            _roundChangeTask.TrySetResult(false);
            _showingQueue.Clear();
            _autoEndChecker.Clear();
            TargetRequest.Clear();
            SceneState.Clear();
            TacticsMode = TacticsMode.None;
            CharacterLoadMonitor.Clear();
            StatusChangeEventInvoker.Clear();
            ResetTask();
        }

        /// <summary>
        /// Without a restore, the ready task completes at once. With one, it waits for all
        /// characters to load, resets the auto-end checker, and initialises the round without
        /// sending AI actions. It then restores the view and calls Restore, which keeps the
        /// still-unfinished ready source.
        /// </summary>
        public void Initialize(bool isRequireResotre)
        {
            if (!isRequireResotre)
            {
                _readyTaskSource.TrySetResult(true);
                return;
            }
            CharacterLoadMonitor.WhenAll().ContinueWithOnDispatcher(p =>
            {
                _autoEndChecker.InitializeState();
                RoundInitialize(false).ContinueWithOnDispatcher(p2 =>
                {
                    RestoreRoundView();
                    Restore();
                });
            });
        }

        /// <summary>
        /// On the notifier client, a RoundRestorer built from the current Round and mode is handed
        /// the ready source through PassThrough; on other clients the ready task completes
        /// immediately.
        /// </summary>
        public void Restore()
        {
            ResetTask();
            if (UserDataManager.IsBoardEventNotifier)
            {
                var restorer = new RoundRestorer(Round, TacticsMode);
                restorer.Restore().PassThrough(_readyTaskSource);
            }
            else
            {
                _readyTaskSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Runs for every attending character (both flags true) and refreshes its revision after
        /// clearing, as the per-round reset does.
        /// </summary>
        private void ClearPeriodCondition()
        {
            foreach (var attendCharacter in UserDataManager.Scene.GetAttendCharacters(true, true))
            {
                attendCharacter.ClearPeriodConditon();
                attendCharacter.RefreshRevision();
            }
        }

        /// <summary>
        /// Applies a round change locally. It waits for the round event, then for character loads,
        /// and unless byCommand is set also for ReadyTask and the showing queue. This way a
        /// command-driven change does not wait for pending results or a restore.
        /// </summary>
        public void OnRoundChange(int round, string characterId = null, IEnumerable<ActionData> actionDatas = null, IEnumerable<RoundData> roundDatas = null, bool byCommand = false)
        {
            Round.InvokeRoundEvent(round).ContinueWithIfOnDispatcher(eventTask =>
            {
                var tasks = new List<Task>();
                tasks.Add(CharacterLoadMonitor.WhenAll());
                if (!byCommand)
                {
                    tasks.Add(ReadyTask);
                    tasks.Add(_showingQueue.WhenAll());
                }
                UserDataManager.AsyncContext.WhenAll(tasks).WithBoardPin()
                    .ContinueWithIfOnDispatcher(task =>
                    {
                        // Round effects are cleared before the board's round is overwritten.
                        Round.ClearRoundEffects();

                        UserDataManager.Character.Board.Round = round;
                        // A null Step marks that no reaction step is in progress;
                        // ClearReacionState checks for it.
                        UserDataManager.Character.Board.Step = null;
                        UserDataManager.Character.Board.StepCount = null;
                        UserDataManager.MainView.IsEnabledBoard = true;
                        // With no round data, every attendee still has AP reset but keeps its
                        // current initiative.
                        if (roundDatas == null)
                        {
                            roundDatas = new List<RoundData>();
                        }
                        foreach (var item in UserDataManager.Scene.GetAttendCharacters(true, true))
                        {
                            // 消費したAPはラウンドごとに戻る
                            item.DamageAP = 0;
                            // Initiative is copied only from a RoundData whose CharacterId matches
                            // this attendee.
                            var roundData = roundDatas.Where(p => p.CharacterId == item.Id).FirstOrDefault();
                            if (roundData != null)
                            {
                                item.Initiative = roundData.Initiative;
                            }
                            item.RefreshRevision();
                        }

                        // Round -1 ends the scene; round 0 starts it; any other round shows the
                        // ActiveEnd tutorial and initialises with AI sending.
                        if (round == NotActiveSceneRound)
                        {
                            EndScene();
                        }
                        else if (round == 0)
                        {
                            StartScene(characterId);
                            // Action data on round 0 means the scene was started with a surprise
                            // action. AI sending is then skipped and the Round is put into
                            // surprise state for that character instead.
                            var requireSurpriseReaction = actionDatas != null;
                            RoundInitialize(!requireSurpriseReaction);
                            if (requireSurpriseReaction)
                            {
                                Round.SetSurpriseState(characterId, actionDatas);
                            }
                        }
                        else
                        {
                            TutorialUtility.ShowTutorial(TutorialType.ActiveEnd);
                            RoundInitialize(true);
                        }
                    });
            });
        }

        /// <summary>
        /// Clears the operated character, resolves the pending RoundChange task with true, and
        /// drops queued results. When the board is opened, attendees who are not logged in are
        /// removed from the scene. It then restarts the BGM and NPC default behaviour.
        /// </summary>
        public void EndScene()
        {
            UserDataManager.OperateContext.SetCharacter(null);
            UserDataManager.MainView.LogView.AddMessage("アクティブシーンが終了しました。");
            _roundChangeTask.TrySetResult(true);
            _showingQueue.Clear();
            TacticsMode = TacticsMode.None;
            ClearPeriodCondition();

            EndSceneView();
            foreach (var attendCharacter in UserDataManager.Scene.GetAttendCharacters(true, true))
            {
                attendCharacter.IsSetAction = false;
                attendCharacter.IsSetReaction = false;
                // Removal happens only when the board is opened, and only for characters that are
                // not logged in.
                if (UserDataManager.Character.Board.IsOpened && !attendCharacter.IsLogin)
                {
                    UserDataManager.Scene.RemoveCharacter(attendCharacter);
                    UserDataManager.Scene.RemovePartyMemberIfPlayerNotExist(attendCharacter);
                }
            }
            UserDataManager.SoundManager.PlayBgm();
            UserDataManager.AIWorker.StartNpcDefault();
        }

        /// <summary>
        /// Starts the reaction phase for a step. Reaction flags are cleared before Board.Step is
        /// set, so ClearReacionState still sees the earlier step value.
        /// </summary>
        public Task DemandReaction(int step, IEnumerable<ActionData> actionDatas)
        {
            ClearReacionState();
            TacticsMode = TacticsMode.Reaction;
            TargetRequest.TargetAction = null;
            UserDataManager.Character.Board.Step = step;
            // Waits for every action to load and for ReadyTask, so no reaction is demanded while a
            // restore is running.
            var asyncTasks = actionDatas.Select(p => p.Load()).ToList();
            asyncTasks.Add(ReadyTask);
            return UserDataManager.AsyncContext.WhenAll(asyncTasks).WithBoardPin()
                .ContinueWithIfOnDispatcher(task =>
                {
                    // Set again after the wait, so a mode change made while the loads were pending
                    // is overridden.
                    TacticsMode = TacticsMode.Reaction;
                    // Actions whose Character did not resolve are left out of the step list used
                    // by the views and the NPC reactions.
                    Round.Step.ActionDataStepList = actionDatas.Where(p => p.Character != null).ToList();
                    ShowDemandReactionView();
                });
        }

        /// <summary>
        /// Refreshes notifies for all attendees. If the user takes part, it waits for pending
        /// results and then either shows the wait view (reaction already set), auto-submits an
        /// empty reaction after a dialog (knocked out) or shows the reaction view.
        /// </summary>
        private void ShowDemandReactionView()
        {
            RefreshNotifies();
            if (UserDataManager.Character.IsAttendScene())
            {
                TutorialUtility.ShowTutorial(TutorialType.ActiveReaction);
                _showingQueue.WhenAll().ContinueWithOnDispatcher(task =>
                {
                    if (UserDataManager.Character.IsSetReaction)
                    {
                        ShowWaitView();
                    }
                    else if (UserDataManager.Character.IsKnockedOut())
                    {
                        SendActionByDisableWithNotifyDialog<ReactionData>(UserDataManager.Character, RoundActionType.Reaction);
                    }
                    else
                    {
                        // Being in a room only logs a message; the reaction view is still shown.
                        if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
                        {
                            UserDataManager.MainView.LogView.AddMessage("ルームに参加していると行動できません。");
                        }
                        foreach (var item in Round.Step.ActionDataStepList)
                        {
                            // Each action's target location is reset before its actor's icon is
                            // added and the list is passed to the view.
                            item.SetTargetLocation(null);
                            var actor = UserDataManager.Scene.GetBoardObject(item.CharacterId);
                            if (actor != null)
                            {
                                actor.View.AddActionIcon(item);
                            }
                        }
                        ShowReactionView(Round.Step.ActionDataStepList);
                    }
                });
            }
        }

        /// <summary>
        /// Runs for every attending character (both flags true).
        /// </summary>
        private void RefreshNotifies()
        {
            foreach (var attendCharacter in UserDataManager.Scene.GetAttendCharacters(true, true))
            {
                attendCharacter.RefreshNotify();
            }
        }

        /// <summary>
        /// Resets the auto-end checker, stops NPC default behaviour and plays the BGM. It logs a
        /// plain activation message when no character started the scene, or the activator's details
        /// otherwise. The operated character's board object is then stopped.
        /// </summary>
        public void StartScene(string characterId = null)
        {
            _autoEndChecker.Clear();
            UserDataManager.AIWorker.StopDefault();
            UserDataManager.SoundManager.PlayBgm();
            if (string.IsNullOrEmpty(characterId))
            {
                UserDataManager.MainView.LogView.AddMessage("アクティブシーンになりました。");
            }
            else
            {
                ActivateByCharacter(characterId);
            }
            UserDataManager.SoundManager.PlaySystemSound("Sound/critical.mp3", 0.4);
            var actor = UserDataManager.Scene.GetBoardObject(UserDataManager.OperateContext.GetCharacter().Id);
            if (actor != null)
            {
                actor.Stop(false);
            }
            TutorialUtility.ShowTutorial(TutorialType.ActiveAction);
        }

        /// <summary>
        /// The auto-end checker is reinitialised only when the activating character is on the
        /// user's side. The actor still flashes and shows a default action icon even if the
        /// character is not in the container.
        /// </summary>
        private void ActivateByCharacter(string characterId)
        {
            var character = DataContainerManager.CharacterContainer.Get(characterId);
            if (character != null)
            {
                if (character.IsSameSideWith(UserDataManager.Character))
                {
                    _autoEndChecker.InitializeState();
                }
                UserDataManager.MainView.LogView.AddMessage(string.Format("{0}によってアクティブシーンになりました。", character.Name));
            }
            var actor = UserDataManager.Scene.GetBoardObject(characterId);
            if (actor != null)
            {
                actor.View.Flash();
                actor.View.ShowActionIcon(DefaultActionFactory.CreateActionData(ActionType.Action, character));
            }
        }

        /// <summary>
        /// A finished RoundChange task is replaced, so overlapping callers share the pending one.
        /// It is resolved with true by RoundInitialize or EndScene and with false by Clear.
        /// isActive is read before the round event, so a scene that ends meanwhile discards the
        /// change.
        /// </summary>
        public Task<bool> RoundChange(int round, bool byCommand = false, RoundChangeMessage message = null)
        {
            if (_roundChangeTask.Task.IsCompleted)
            {
                _roundChangeTask = new TaskCompletionSource<bool>();
            }
            var isActive = UserDataManager.Character.Board.Round != NotActiveSceneRound;
            Round.InvokeRoundEvent(round, true).ContinueWithIfOnDispatcher(p =>
            {
                if (isActive && UserDataManager.Character.Board.Round == NotActiveSceneRound)
                {
                    return;
                }
                // With no message, this is an ordinary round change. A message comes from Activate
                // and always leads to round 0 with its character id and action data. In both cases
                // the reply data updates initiatives through SetInitiative.
                if (message == null)
                {
                    message = new RoundChangeMessage()
                    {
                        Round = round,
                        ByCommand = byCommand
                    };
                    UserDataManager.QuestNotesClient.SendReplyMessage<List<RoundData>>(message, SetInitiative);
                    UserDataManager.ActionManager.OnRoundChange(round, byCommand: byCommand);
                }
                else
                {
                    UserDataManager.QuestNotesClient.SendReplyMessage<List<RoundData>>(message, SetInitiative);
                    UserDataManager.ActionManager.OnRoundChange(0, message.CharacterId, message.ActionDatas);
                }
            });
            return _roundChangeTask.Task;
        }

        /// <summary>
        /// A null list is ignored, and ids not in the character container are skipped.
        /// </summary>
        private void SetInitiative(List<RoundData> roundDatas)
        {
            if (roundDatas != null)
            {
                foreach (var item in roundDatas)
                {
                    var character = DataContainerManager.CharacterContainer.Get(item.CharacterId);
                    if (character != null)
                    {
                        character.Initiative = item.Initiative;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the result's data and, when isWaitShowingQueue is set, adds this result's
        /// completion task to the showing queue and also waits on the task Add returns. The
        /// returned task is true only when both the status change events and the game-state check
        /// give true.
        /// </summary>
        public Task<bool> ShowResultAsync(ResultData resultData, bool isWaitShowingQueue, string operatorId)
        {
            var tasks = resultData.Load().ToList();

            var lastEffectTask = TaskUtility.True;

            TaskCompletionSource<bool> taskSouce = new TaskCompletionSource<bool>();
            if (isWaitShowingQueue)
            {
                ClearReacionState();
                var showingTask = _showingQueue.Add(taskSouce.Task);
                tasks.Add(showingTask);
            }

            UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(result =>
            {
                if (lastEffectTask.Result)
                {
                    // Fixed order: show the result, then raise status change events for the
                    // operator, then check the game state.
                    resultData.Show().ContinueWithOnDispatcher(task =>
                    {
                        StatusChangeEventInvoker.Invoke(operatorId)
                            .ContinueWithOnDispatcher(eventTask =>
                            {
                                SceneState.CheckGameState().ContinueWithHandled(stateTask =>
                                {
                                    taskSouce.TrySetResult(eventTask.Result && stateTask.Result);
                                });
                            });
                    });
                }
                else
                {
                    taskSouce.TrySetResult(false);
                }
            });
            return taskSouce.Task;
        }

        /// <summary>
        /// Only the notifier removes plot items, and only after ReadyTask completes. The character
        /// is removed from both the round's plot and the current step's plot.
        /// </summary>
        public void RemoveActionItemListByCharacterId(string characterId, bool isDelete)
        {
            if (UserDataManager.IsBoardEventNotifier)
            {
                ReadyTask.ContinueWithHandled(p =>
                {
                    Round.RemovePlotItem(characterId, isDelete);
                    Round.Step.RemovePlotItem(characterId, isDelete);
                });
            }
        }

        /// <summary>
        /// Deferred until ReadyTask completes, so an item added during a restore is not overwritten
        /// by it.
        /// </summary>
        public void AddActionPlotItemAsync(Character character)
        {
            ReadyTask.ContinueWithHandled(p => Round.AddActionPlotItem(character));
        }

        /// <summary>
        /// When the board has no active scene, NPC default behaviour is restarted and the mode is
        /// reset to None; the enemy state is always refreshed.
        /// </summary>
        public void OnJoinBoard()
        {
            if (UserDataManager.Character.Board.Round == NotActiveSceneRound)
            {
                UserDataManager.AIWorker.StartNpcDefault();
                TacticsMode = TacticsMode.None;
            }
            SceneState.RefreshEnemyState();
        }

        /// <summary>
        /// Icons are hidden only when no step is set. The list is read when the posted lambda runs,
        /// not when it is posted. Every attendee's IsSetReaction is then cleared.
        /// </summary>
        protected virtual void ClearReacionState()
        {
            if (!UserDataManager.Character.Board.Step.HasValue)
            {
                UserDataManager.AsyncContext.DispatcherBeginInvoke(() =>
                {
                    foreach (var item in UserDataManager.ActionManager.Round.Step.ActionDataStepList)
                    {
                        var actor = UserDataManager.Scene.GetBoardObject(item.CharacterId);
                        if (actor != null)
                        {
                            actor.View.HideIcon();
                        }
                    }
                });
            }
            foreach (var character in UserDataManager.Scene.GetAttendCharacters(false, true))
            {
                character.IsSetReaction = false;
            }
        }

        /// <summary>
        /// Each action is asked to send its item-use message before the action data itself is sent.
        /// </summary>
        private void SendUseItem(IEnumerable<ActionDataBase> actions)
        {
            foreach (var action in actions)
            {
                action.SendMessageIfUseItem();
            }
        }

        /// <summary>
        /// Shows a caution dialog with a wording that depends on the type. After it closes, and
        /// only if the scene is still active, an empty plot is submitted and OnAddManualPlot is
        /// told whether this was the action phase.
        /// </summary>
        private void SendActionByDisableWithNotifyDialog<T>(Character character, RoundActionType type) where T : ActionDataBase
        {
            var message = "アクションできません。";
            if (type == RoundActionType.Reaction)
            {
                message = "リアクションできません。";
            }
            DependencyUtility.Current.ShowNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Caution).ContinueWithOnDispatcher(p =>
            {
                if (UserDataManager.IsActiveScene)
                {
                    SendNoActionMessage<T>(character, type);
                    OnAddManualPlot(type == RoundActionType.Action);
                }
            });
        }

        /// <summary>
        /// Broadcasts an empty list of the given type. It stores an empty plot in the Round for
        /// actions or in the current Step for reactions, then shows the wait view.
        /// </summary>
        private void SendNoActionMessage<T>(Character character, RoundActionType type) where T : ActionDataBase
        {
            SendActionDatas(character, new List<T>(), type);
            if (type == RoundActionType.Action)
            {
                Round.SetPlotAsync(character.Id, new List<ActionData>());
            }
            else
            {
                Round.Step.SetPlotAsync(character.Id, new List<ReactionData>());
            }
            ShowWaitView();
        }

        /// <summary>
        /// Builds a round-0 message naming the character, with an optional single action, so
        /// RoundChange takes the message branch and starts the scene.
        /// </summary>
        public void Activate(Character character, ActionData actionData = null)
        {
            var message = new RoundChangeMessage();
            if (actionData != null)
            {
                message.ActionDatas = new ActionData[] { actionData };
            }
            message.CharacterId = character.Id;
            message.Round = 0;
            RoundChange(0, message: message);
        }

        /// <summary>
        /// The actions are broadcast and saved as the character's CurrentAction before the Round
        /// plot is set.
        /// </summary>
        public Task AddRoundAction(Character character, IEnumerable<ActionData> actionDatas)
        {
            SendActionDatas(character, actionDatas, RoundActionType.Action);
            return Round.SetPlotAsync(character.Id, actionDatas);
        }

        /// <summary>
        /// When the rest of the round should be cancelled, the type becomes ReactionWithCancel and
        /// the Round cancels the character's later steps before sending.
        /// </summary>
        public Task AddRoundReaction(Character character, IEnumerable<ReactionData> reactionDatas, bool isCancelAfterCurrentStep)
        {
            var type = RoundActionType.Reaction;
            if (isCancelAfterCurrentStep)
            {
                type = RoundActionType.ReactionWithCancel;
                Round.CancelAfterCurrentStep(character.Id);
            }
            SendActionDatas(character, reactionDatas, type);
            return Round.Step.SetPlotAsync(character.Id, reactionDatas);
        }

        /// <summary>
        /// Picks the first of the user or a manual-mode party member that has not yet set the
        /// action (or reaction). It sets null if all have one.
        /// </summary>
        public void SetOperationContextForManualPlot(bool isAction)
        {
            var character = UserDataManager.Character.GetPartyCharactersOrOwn()
                .Where(p => p.Id == UserDataManager.Character.Id || (p.IsPartyMember && p.GetOperationStateType() == OperationStateType.DefaultManual))
                .Where(p => isAction ? !p.IsSetAction : !p.IsSetReaction)
                .FirstOrDefault();
            UserDataManager.OperateContext.SetCharacter(character);
        }

        /// <summary>
        /// Returns a completed task when the character has no plot item in the Round or the creator
        /// needs no reactions. The rest of the round is cancelled when the creator finds the
        /// remaining action no longer valid.
        /// </summary>
        public Task CreateAndAddReaction(IEnumerable<ActionData> actionDatas, Character character)
        {
            var creator = new ReactionCreator(character);
            var plotItem = Round.PlotItems.Where(p => p.CharacterId == character.Id).FirstOrDefault();
            if (plotItem == null)
            {
                return TaskUtility.True;
            }
            if (!creator.IsRequiredCreateActions())
            {
                return TaskUtility.True;
            }
            var reactions = creator.Create(actionDatas, plotItem);
            var cancelAfterCurrentStep = !creator.IsValidRemainAction(plotItem);
            return AddRoundReaction(character, reactions, cancelAfterCurrentStep);
        }

        /// <summary>
        /// Returns a completed task when the creator needs no actions; otherwise the created action
        /// goes through AddRoundAction.
        /// </summary>
        public Task CreateAndAddAction(Character character)
        {
            var creator = new ActionCreator(character);
            if (!creator.IsRequiredCreateActions())
            {
                return TaskUtility.True;
            }
            var action = creator.Create();
            return AddRoundAction(character, action);
        }

        /// <summary>
        /// The JSON sent is also stored on the character: as CurrentAction for Action, and as
        /// CurrentReaction for Reaction and ReactionWithCancel.
        /// </summary>
        private void SendActionDatas<T>(Character character, IEnumerable<T> actionDatas, RoundActionType type) where T : ActionDataBase
        {
            SendUseItem(actionDatas);
            var data = SerializeUtility.SerializeJson(actionDatas);
            var message = new RoundActionMessage();
            message.TargetCharacterId = character.Id;
            message.SerializedData = data;
            message.Type = type;
            UserDataManager.QuestNotesClient.SendMessage(message);
            if (type == RoundActionType.Action)
            {
                character.CurrentAction = data;
            }
            else
            {
                character.CurrentReaction = data;
            }
        }

        /// <summary>
        /// Resets the plot list, enters Action mode and clears the operated character. An auto-end
        /// check submits empty actions for the user and manual party members. A knocked-out user
        /// gets the disabled dialog, and anyone else gets the action view. The RoundChange task is
        /// always resolved with true, and a completed task is returned.
        /// </summary>
        public Task RoundInitialize(bool isRequireAiSend)
        {
            Round.InitializeItemList();
            TacticsMode = TacticsMode.Action;
            // The log is one-based: board round 0 is shown as "Round 1".
            UserDataManager.MainView.LogView.AddMessage("Round " + (UserDataManager.Character.Board.Round + 1));
            UserDataManager.OperateContext.SetCharacter(null);
            InitializeActiveView();

            if (UserDataManager.Character.IsAttendScene())
            {
                if (_autoEndChecker.Check())
                {
                    SendNoActionMessage<ActionData>(UserDataManager.Character, RoundActionType.Action);
                    // Only party members other than the user that are in DefaultManual mode get an
                    // empty action; other members are left to their own handling.
                    var players = UserDataManager.Character.GetPartyCharactersOrOwn().Where(p => p.Id != UserDataManager.Character.Id)
                        .Where(p => p.IsPartyMember && p.GetOperationStateType() == OperationStateType.DefaultManual);
                    foreach (var item in players)
                    {
                        SendNoActionMessage<ActionData>(item, RoundActionType.Action);
                    }
                }
                else if (UserDataManager.Character.IsKnockedOut())
                {
                    SendActionByDisableWithNotifyDialog<ActionData>(UserDataManager.Character, RoundActionType.Action);
                }
                else
                {
                    // Being in a room only logs a message; the action view is still shown.
                    if (UserDataManager.Character.CharacterBase.PlayerCharacter.Room != null)
                    {
                        UserDataManager.MainView.LogView.AddMessage("ルームに参加していると行動できません。");
                    }
                    ShowActionView();
                }
            }

            // Only the notifier sends NPC actions, and only when asked to. If no living player
            // remains, the round is ended instead.
            if (UserDataManager.IsBoardEventNotifier)
            {
                if (isRequireAiSend)
                {
                    if (!UserDataManager.Scene.HasAlivePlayer())
                    {
                        Round.End();
                    }
                    else
                    {
                        UserDataManager.AIWorker.SendNpcAction();
                    }
                }
            }
            _roundChangeTask.TrySetResult(true);
            return TaskUtility.True;
        }

        /// <summary>
        /// Called by RoundInitialize when the user can act this round.
        /// </summary>
        protected abstract void ShowActionView();

        /// <summary>
        /// Called once the user's own action or reaction is already set or submitted empty.
        /// </summary>
        protected abstract void ShowWaitView();

        /// <summary>
        /// Abstract hook for derived classes to handle choosing a reaction for the given character
        /// id.
        /// </summary>
        public abstract void SelectReaction(string characterId);

        /// <summary>
        /// Called after a disabled character's empty plot is submitted; isAction tells the action
        /// phase from the reaction phase.
        /// </summary>
        public abstract void OnAddManualPlot(bool isAction);
    }
}
