/*
 * Drives accepting a quest scenario. Load requests the character's scenario record and, in session
 * mode, the characters in the room, and reports each result through an event.
 * OnCharacterScenarioLoaded stores the loaded Scenario, which the board route, the normal route,
 * CheckLevel and OrganizeParty all read. Accept picks one of three routes, checking IsSession
 * first, then IsBoard, and otherwise running a chain of level check, party check and scenario
 * start. Any step in that chain can stop it with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel.Quest
{
    public class QuestViewModel
    {
        #region Property

        /// <summary>
        /// 開示板から受注。
        /// </summary>
        public bool IsBoard { get; set; }

        /// <summary>
        /// シナリオID。
        /// </summary>
        public string ScenarioId { get; set; }

        /// <summary>
        /// セッションルーム。
        /// </summary>
        public bool IsSession { get; set; }

        /// <summary>
        /// シナリオ。
        /// </summary>
        public Scenario Scenario { get; set; }

        /// <summary>
        /// セッションルーム。
        /// </summary>
        public Room SessionRoom { get; set; }

        /// <summary>
        /// PCが足りていないときの編成画面用。
        /// </summary>
        public Func<Task<bool>> OnPartyOrganization;

        /// <summary>
        /// 招待制クエストか？
        /// </summary>
        public bool IsInvited { get; set; }

        #endregion

        #region Event

        /// <summary>
        /// セッションメンバーが読み込まれたときのイベント。
        /// </summary>
        public event EventHandler<EventArgs<IEnumerable<Character>>> SessionAttendeeLoaded;

        /// <summary>
        /// セッションメンバーが読み込まれたときのイベント。
        /// </summary>
        protected virtual void OnSessionAttendeeLoaded(IEnumerable<Character> value)
        {
            if (SessionAttendeeLoaded != null)
            {
                SessionAttendeeLoaded(this, new EventArgs<IEnumerable<Character>>(value));
            }
        }

        /// <summary>
        /// 解答WSが読み込まれたときのイベント。
        /// </summary>
        public event EventHandler<EventArgs<CharacterScenario>> CharacterScenarioLoaded;

        /// <summary>
        /// 解答WSが読み込まれたときのイベント。
        /// </summary>
        protected virtual void OnCharacterScenarioLoaded(CharacterScenario value)
        {
            // A null record shows an error notice and leaves Scenario unchanged, but still raises
            // CharacterScenarioLoaded with null so listeners are told the load ended.
            if (value == null)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("シナリオが読み込めません。", NotifyWindowButton.OK, NotifyWindowType.Error);
                if (CharacterScenarioLoaded != null)
                {
                    CharacterScenarioLoaded(this, new EventArgs<CharacterScenario>(null));
                }
                return;
            }

            // Scenario comes from the loaded record; Accept's board and normal routes read it, so
            // it must be set before they run, either by this load or by the caller.
            Scenario = value.Scenario;

            if (CharacterScenarioLoaded != null)
            {
                CharacterScenarioLoaded(this, new EventArgs<CharacterScenario>(value));
            }
        }
        #endregion

        public void Load()
        {
            if (IsSession)
            {
                // Only session rooms load attendees, and this request runs in addition to the
                // scenario request below, not instead of it.
                UserDataManager.AsyncContext.RequestAsync(() =>
                {
                    UserDataManager.QuestNotesClient.GetRoomCharacterAsync(SessionRoom.Id,
                        (IEnumerable<string> characterIds) =>
                        {
                            //セッションPCを読み込む
                            var tasks = characterIds.Select(p => DataContainerManager.CharacterContainer.GetOrLoadAsync(p));
                            // Waits for every character load so the event receives one loaded
                            // character per room character id, in the order of the ids.
                            UserDataManager.AsyncContext.WhenAll(tasks).ContinueWithOnDispatcher(result =>
                            {
                                OnSessionAttendeeLoaded(tasks.Select(p => p.Result));
                            });
                        });
                },false);
            }

            //依頼を取得する
            UserDataManager.AsyncContext.RequestAsync(() =>
            {
                UserDataManager.QuestNotesClient.GetCharacterScenarioAsync(UserDataManager.UserToken, ScenarioId, false,
                    OnCharacterScenarioLoaded);
            },false);
        }

        /// <summary>
        /// Passes with true without asking when the scenario is public, when the party already
        /// holds another player's character, or when exactly one character is recommended. Only
        /// otherwise is OnPartyOrganization invoked, so it must be set for multi-character,
        /// non-public scenarios.
        /// </summary>
        private Task<bool> OrganizeParty()
        {
            if (Scenario.HasPublic)
            {
                return TaskUtility.True;
            }
            if (UserDataManager.Scene.HasOtherPlayerCharacterOnParty())
            {
                return TaskUtility.True;
            }
            if (Scenario.RecommendedCharacterCount == 1)
            {
                return TaskUtility.True;
            }
            return OnPartyOrganization();
        }

        /// <summary>
        /// 依頼を受注する。
        /// </summary>
        public Task<bool> Accept()
        {
            // The item check runs before any route, so an overloaded character cannot join a
            // session, buy from the board or start a scenario; the reason goes to the log view and
            // the returned task carries false.
            if (UserDataManager.Character.Weight.IsTotalOver(0))
            {
                string text = "アイテムが最大所持数を超えているときはクエストを受注できません。";
                UserDataManager.MainView.LogView.AddMessage(text);
                return TaskUtility.False;
            }
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            if (IsSession)
            {
                // Session acceptance is decided entirely by the room join's own task.
                return SessionRoom.Join();
            }
            else if (IsBoard)
            {
                // Board acceptance completes at once with true once BuyBoard returns.
                Scenario.BuyBoard();
                taskSource.SetResult(true);
            }
            else
            {
                // In the normal route, a false from CheckLevel stops before the party check, and a
                // false from OrganizeParty stops before Scenario.Start. The returned task resolves
                // with the result of the last step run.
                CheckLevel().ContinueWithOnDispatcher(p1 =>
                {
                    var result = p1.Result;
                    if (result)
                    {
                        OrganizeParty().ContinueWithOnDispatcher(p2 =>
                        {
                            if (p2.Result)
                            {
                                Scenario.Start(IsInvited);
                            }
                            taskSource.SetResult(p2.Result);
                        });
                    }
                    else
                    {
                        taskSource.SetResult(result);
                    }
                });
            }
            return taskSource.Task;
        }

        private Task<bool> CheckLevel()
        {
            // Only a character above the scenario's maximum target level needs handling: with a
            // maximum of 10, level 12 enters this branch, while level 10 returns true at once.
            if (Scenario.TargetLevelType.GetMaxLevel() < UserDataManager.Character.GetActualLevel())
            {
                // With auto sync configured, the level is synced to the scenario maximum without
                // asking, and the sync task is handed to source through PassThrough.
                if (UserDataManager.ConfigData.IsAutoLevelSync)
                {
                    TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();
                    UserDataManager.Character.CharacterBase.PlayerCharacter.LevelSync(Scenario.TargetLevelType.GetMaxLevel(), false).PassThrough(source);
                    return source.Task;
                }
                TutorialUtility.ShowTutorial(TutorialType.LevelSync);
                string text = "推奨レベルを超えているのでレベルシンクをしますか？" + Environment.NewLine + "(レベルシンクしない場合は追加報酬は受け取れません)";
                TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
                DependencyUtility.Current.ShowModalNotifyTaskAsync(text, NotifyWindowButton.YesNoCancel,
                    NotifyWindowType.Info).ContinueWithOnDispatcher(p =>
                    {
                        // A true answer syncs the level and hands the sync task to taskSource.
                        // False accepts without syncing, which the prompt says forfeits extra
                        // rewards. Any other answer resolves false, so the quest is not accepted.
                        if (p.Result == true)
                        {
                            UserDataManager.Character.CharacterBase.PlayerCharacter.LevelSync(Scenario.TargetLevelType.GetMaxLevel(), false).PassThrough(taskSource);
                            return;
                        }
                        if (p.Result == false)
                        {
                            taskSource.SetResult(true);
                            return;
                        }
                        taskSource.SetResult(false);
                    });
                return taskSource.Task;
            }
            return TaskUtility.True;
        }
    }
}
