/*
 * Loads a scenario for play or board opening from a value the subclass understands. Load starts
 * the two abstract fetches, the raw scenario text and the character's scenario record, together
 * and waits for both on the dispatcher. It then deserializes ScenarioData, runs the per-character
 * skill and AI item tasks, and finishes in OnLoadSuccessed. That step resets edit flags, sets the
 * current scenario and default party, initializes variables, rebinds local sources, inflates
 * effects, raises Loaded and navigates to the chosen board. Any failure ends in a dialog that
 * reloads, rolls back then reloads, or returns to the home point. IsLoadingAsOpenBoard must be set
 * before Load, because it changes both the state updates and the board that is chosen.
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
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Model.Service.ScenarioLoader
{
    public abstract class ScenarioLoaderBase : IScenarioLoader
    {
        /// <summary>
        /// Id from ShowLoading in Load, closed on success; the error dialogs call CloseLoading with
        /// null instead.
        /// </summary>
        private string _loadingId;

        /// <summary>
        /// Raised by OnLoaded after all state is prepared and before navigation starts.
        /// </summary>
        public event EventHandler<EventArgs<CharacterScenario>> Loaded;

        /// <summary>
        /// True when a board is being opened from its URL; the player's current scenario and party
        /// are then left unchanged.
        /// </summary>
        public bool IsLoadingAsOpenBoard { get; set; }

        /// <summary>
        /// Returns the serialized ScenarioData text for the same value that is passed to
        /// LoadCharacterScenario.
        /// </summary>
        protected abstract System.Threading.Tasks.Task<string> LoadData(string value);

        protected abstract System.Threading.Tasks.Task<CharacterScenario> LoadCharacterScenario(string value);

        /// <summary>
        /// Overrides receive scenarioData so they can adjust it before the event fires, as the
        /// snapshot loader does.
        /// </summary>
        protected virtual void OnLoaded(ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            if (Loaded != null)
            {
                Loaded(this, new EventArgs<CharacterScenario>(characterScenario));
            }
        }
        
        /// <summary>
        /// OK reruns the whole Load with the same url, with a fresh loading indicator; cancel sends
        /// the character back to the home point.
        /// </summary>
        protected void ShowErrorWindow(string url)
        {
            DependencyUtility.Current.CloseLoading(null);

            var message = "シナリオが正しく読み込めません。シナリオの再読み込みをしますか？"
                + Environment.NewLine
                + "（キャンセルをするとホームポイントに戻ります。）";

            DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Error, null)
                .ContinueWithOnDispatcher(p =>
                    {
                        if (p.Result == true)
                        {
                            Load(url);
                        }
                        else
                        {
                            UserDataManager.BoardNavigator.ReturnHomePointAsync();
                        }
                    });
        }
        
        /// <summary>
        /// シナリオデータを読み込む。
        /// </summary>
        /// <param name="value">URL</param>
        public void Load(string value)
        {
            // ローディング表示
            _loadingId = DependencyUtility.Current.ShowLoading("Loading Scenario...");

            // データ取得
            var taskData = LoadData(value);
            // Both tasks are started before waiting, so the two fetches run at the same time.
            var taskScenario = LoadCharacterScenario(value);

            // 取得完了後に実行
            UserDataManager.AsyncContext.WhenAll(new List<Task> { taskData, taskScenario })
                           .ContinueWithOnDispatcher(p =>
                {
                    // Checked before reading Result, because Result on a faulted task would throw
                    // instead of reaching the dialog.
                    if (taskData.IsFaulted || taskScenario.IsFaulted)
                    {
                        ShowErrorWindow(value);
                        return;
                    }

                    var characterScenario = taskScenario.Result;

                    if (characterScenario == null)
                    {
                        ShowErrorWindow(value);
                        return;
                    }

                    // A null result here means the text did not deserialize into ScenarioData.
                    var scenarioData = SerializeUtility.Deserialize<ScenarioData>(taskData.Result);

                    if (scenarioData == null)
                    {
                        // Only the scenario's master or an administrator is offered a rollback to
                        // the previously saved version; other users get the plain retry dialog.
                        if(characterScenario.Scenario.MasterId == UserDataManager.UserId || UserDataManager.User.UserType == UserType.Administrator)
                        {
                            ShowErrorWindowWithSnapshotConfirm(value);
                        }
                        else
                        {
                            ShowErrorWindow(value);
                        }

                        return;
                    }

                    // Stored globally before the later steps, because GetNavigateBoardId and
                    // GetBoardIdFromQuery read UserDataManager.ScenarioData.
                    UserDataManager.ScenarioData = scenarioData;

                    // シナリオ用データの読み込み
                    UserDataManager.AsyncContext.WhenAll(LoadScenarioData(scenarioData))
                        .ContinueWithOnDispatcher(p2 =>
                            {
                                // Validity is checked only after every skill and AI item task has
                                // finished.
                                scenarioData.CheckValidData();

                                OnLoadSuccessed(value, scenarioData, characterScenario);
                            });
                });
        }

        private void OnLoadSuccessed(string value, ScenarioData scenarioData, CharacterScenario characterScenario)
        {
            // A freshly loaded scenario and each of its boards start as unedited; overrides of
            // OnLoaded may set the flag again later.
            scenarioData.IsEdited = false;
            foreach(var boardData in scenarioData.BoardDataList)
            {
                boardData.IsEdited = false;
            }

            // 開始ボードの決定
            var playerCharacter = UserDataManager.Character.CharacterBase.PlayerCharacter;
            // True when the player's stored current scenario id differs from the load value; for
            // example, a stored id equal to the value means play is resumed.
            bool isFirstLoading = playerCharacter.CurrentScenarioId != value;

            // An open-board load leaves the current scenario and party alone; a play load records
            // the scenario and makes sure a party exists.
            if (!IsLoadingAsOpenBoard)
            {
                playerCharacter.CurrentScenarioId = characterScenario.Scenario.Id;

                if (UserDataManager.Character.Party == null)
                {
                    // Created before SetVariablesDefault, which initializes party variables only
                    // when a party is present.
                    UserDataManager.Character.Party = CreateDefaultParty();
                }
            }
            
            // Runs before the other steps so that variable declarations and values exist when
            // rules are refreshed and the board is entered.
            SetVariablesDefault(scenarioData, characterScenario, isFirstLoading);

            scenarioData.BaseScenairoId = scenarioData.Id;

            // Local sources are rebound before Inflate and RefreshRevision so that later steps see
            // the replacement objects.
            SetLocalDataSource();
            Inflate(scenarioData);

            // ルールの見直し
            foreach (var item in UserDataManager.Character.GetPartyCharactersOrOwn())
            {
                // Every party member, or only the own character when there is no party, refreshes
                // its rules against the new data.
                item.RefreshRevision();
            }
            
            DependencyUtility.Current.CloseLoading(_loadingId);

            // Subscribers see the finished scenario before navigation moves the character.
            OnLoaded(scenarioData, characterScenario);

            // The board is chosen by GetNavigateBoardId, which may clear a pending navigate
            // request as it decides.
            var request = new BoardNavigateRequest(GetNavigateBoardId(value, scenarioData, isFirstLoading));

            UserDataManager.BoardNavigator.Navigate(request);
        }

        /// <summary>
        /// <see cref="EffectData"/>を文字列からオブジェクトに変換する。
        /// </summary>
        /// <param name="scenarioData">シナリオデータ</param>
        private static void Inflate(ScenarioData scenarioData)
        {
            // CharacterSkill.Effects
            foreach (var script in scenarioData.Characters)
            {
                foreach (var skill in script.CharacterSkill)
                {
                    // Turns the stored effect strings of each character skill into objects, as the
                    // same call does for skills and items below.
                    EffectUtility.Inflate(skill.EffectListTotal);
                }
            }

            // Skill.Effects
            foreach (var skill in scenarioData.Skills)
            {
                EffectUtility.Inflate(skill.EffectList);
            }

            // Item.UseEffects, Item.EquipEffects
            foreach (var item in scenarioData.Items)
            {
                EffectUtility.Inflate(item.EffectListUse);
                EffectUtility.Inflate(item.EffectListEquip);
            }
        }
        
        /// <summary>
        /// 所持情報を、ローカルデータの情報にセットする。
        /// </summary>
        private void SetLocalDataSource()
        {
            // キャラクター･スクリプト･アイテム
            foreach (var item in UserDataManager.Character.GetPartyCharactersOrOwn())
            {
                // A local character is rebound to the container's script with the same source id;
                // if none is found the existing CharacterBase is kept.
                if (item.IsLocal)
                {
                    var script = DataContainerManager.CharacterBaseContainer.Get(item.LocalSourceId);

                    if (script != null)
                    {
                        item.CharacterBase = script;
                    }
                }

                // スキル
                foreach (var skill in item.SkillList.List)
                {
                    // Local skills and items follow the same rule: they are replaced only when the
                    // container has their source.
                    if (skill.IsLocal)
                    {
                        var skillSource = DataContainerManager.SkillContainer.Get(skill.LocalSourceId);

                        if (skillSource != null)
                        {
                            skill.Skill = skillSource;
                        }
                    }
                }

                // アイテム
                foreach(var item2 in item.CharacterBase.CharacterItem)
                {

                    if (item2.IsLocal)
                    {
                        var itemSource = DataContainerManager.ItemContainer.Get(item2.LocalSourceId);

                        if (itemSource != null)
                        {
                            item2.Item = itemSource;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 既定のパーティを生成する。
        /// </summary>
        /// <returns>パーティ情報</returns>
        private Party CreateDefaultParty()
        {
            // The party has one member, the current character, who is also its owner and operator.
            var result = new Party();
            result.Character.Add(UserDataManager.Character);
            result.OwnerId = UserDataManager.Character.Id;
            result.Name = Party.GetDefaultName(UserDataManager.Character);
            result.OperatorId = UserDataManager.Character.Id;

            return result;
        }

        /// <summary>
        /// 変数を既定値に設定する。
        /// </summary>
        /// <param name="scenarioData">読み込んだシナリオのデータ</param>
        /// <param name="characterScenario">プレイしようとするシナリオ</param>
        /// <param name="isFirstLoading">初めて読み込んだシナリオか</param>
        private void SetVariablesDefault(ScenarioData scenarioData, CharacterScenario characterScenario, bool isFirstLoading)
        {
            // キャラクター変数、グローバル変数に宣言が無い物は宣言を作る

            ConvertToVariableDeclare(scenarioData);

            // キャラクター、グローバル変数の登録(適切な値が設定されている事前提なのでそのまま登録)
            scenarioData.InitializeCharacterVariable(characterScenario);
            // Character and global values are registered as declared; the declarations were
            // completed just before by ConvertToVariableDeclare.
            scenarioData.InitializeGlobalVarialble(characterScenario);

            // パーティ変数の場合は、初期化して登録しなおして終わらないとだめなので
            // 一旦クリア、初期化する
            // キャラクターが所属してなかったら極力やりたくないため何もしない(所属してないという事は初期化処理によってそもそも参照できない)

            if (UserDataManager.Character.Party != null)
            {
                //// ゲームを初めてプレイする場合リセットを行います。
                //// そうでないシナリオは現状をキープします。
                if (isFirstLoading)
                {
                    // Party variables are wiped only on a first load of this scenario; otherwise
                    // the existing values are kept and registered again.
                    UserDataManager.Character.Party.VariableContainer.Clear();
                }
                scenarioData.InitializePartyVariable();
            }
        }


        /// <summary>
        /// Adds an empty VariableDeclare for each listed id that has no declaration yet; existing
        /// declarations stay untouched, and an id listed twice gets only one, since the second Any
        /// finds the first.
        /// </summary>
        private static void ConvertToVariableDeclare(ScenarioData scenarioData)
        {
            foreach (var variableId in scenarioData.CharacterVariableIds)
            {
                if (!scenarioData.CharacterVariables.Any(p => p.VariableId == variableId))
                {
                    scenarioData.CharacterVariables.Add(new VariableDeclare { VariableId = variableId });
                }
            }

            foreach (var variableId in scenarioData.GlobalVariableIds)
            {
                if (!scenarioData.GlobalVariables.Any(p => p.VariableId == variableId))
                {
                    scenarioData.GlobalVariables.Add(new VariableDeclare { VariableId = variableId });
                }
            }
        }

        /// <summary>
        /// Lazy iterator: each task is created only when WhenAll enumerates it, in order per
        /// character, first every skill, then the AI item tasks.
        /// </summary>
        public static IEnumerable<Task> LoadScenarioData(ScenarioData scenarioData)
        {
            // スキルの個別読み込み
            foreach (var script in scenarioData.Characters)
            {
                foreach (var skill in script.CharacterSkill)
                {
                    var task = DataContainerManager.CharacterSkillContainer.Set(skill);

                    yield return task;
                }

                // WPとLPの回復小での回復TEXTタグの登録
                foreach (var itemTask in script.PrepareAIItem())
                {
                    yield return itemTask;
                }
            }
        }

        /// <summary>
        /// Used only for the scenario master or an administrator: OK rolls the scenario back with
        /// the same value and then reloads it; cancel returns to the home point.
        /// </summary>
        private void ShowErrorWindowWithSnapshotConfirm(string value)
        {
            DependencyUtility.Current.CloseLoading(null);

            var message = "シナリオが正しく読み込めません。一つ前に保存したバージョンのシナリオにロールバックしますか？"
                + Environment.NewLine
                + "（キャンセルをするとホームポイントに戻ります。）";

            DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OKCancel, NotifyWindowType.Error, null)
                .ContinueWithOnDispatcher(p =>
                    {
                        if (p.Result == true)
                        {
                            var loadingId = DependencyUtility.Current.ShowLoading("Rollback...");
                            var client = new FileServiceClient();
                            client.Rollback(value, UploadType.Scenario, value)
                                .ContinueWithOnDispatcher(p2 =>
                                    {
                                        // The rollback indicator is closed and Load runs again,
                                        // which starts a new indicator.
                                        DependencyUtility.Current.CloseLoading(loadingId);
                                        Load(value);
                                    });
                        }
                        else
                        {
                            UserDataManager.BoardNavigator.ReturnHomePointAsync();
                        }

                            
                    });
        }

        /// <summary>
        /// Chooses the destination in this order: a pending navigate request, then the open-board
        /// rules, then the current board when resuming play in the same scenario, then
        /// EntryBoardId, and finally the first board, where First throws if the list is empty.
        /// </summary>
        private string GetNavigateBoardId(string value, ScenarioData scenarioData, bool isFirstLoading)
        {
            // ナビゲートリクエストがある場合
            var request = new BoardNavigateRequest(UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest);

            // A pending request wins over everything else and is cleared, so it is used only once.
            if (request.IsNavigated)
            {
                // キャラクターが認識しているナビゲートリクエストを初期化
                UserDataManager.Character.CharacterBase.PlayerCharacter.NavigateRequest = null;
                return request.AbsolutePath;
            }

            // 開き方で優先される位置が変わる
            if (IsLoadingAsOpenBoard)
            {
                // ボードのURLから開いた場合は、そのボードを開きたいはず
                var queries = QueryStringUtility.ParseQueryString(value);

                // With an id query the board comes from GetBoardIdFromQuery; a null result falls
                // through to the entry board below.
                if (queries.ContainsKey("id"))
                {
                    var boardId = GetBoardIdFromQuery(queries["id"]);

                    if (!string.IsNullOrEmpty(boardId))
                    {
                        return boardId;
                    }
                }
                else if (UserDataManager.Character.Board != null && UserDataManager.Character.Board.OwnerScenarioId == scenarioData.Id)
                {
                    // そうでない場合でも、直前にいたボードが同一シナリオの物なら移動しようとする。
                    var boardQueries = QueryStringUtility.ParseQueryString(UserDataManager.Character.Board.Id);
                    if (boardQueries.ContainsKey("id"))
                    {
                        return BoardUtility.GetOriginalBoardId(boardQueries["id"]);
                    }
                }
            }
            else if (!isFirstLoading
                && UserDataManager.Character.Board != null
                && UserDataManager.Character.Board.OwnerScenarioId == scenarioData.Id)
            {
                // プレイ中は指定したボードに移動しようとするが、見つけられないなどの場合は初期ボードに移動する。
                var boardId = BoardUtility.GetOriginalBoardId(UserDataManager.Character.Board.Id);
                if (!string.IsNullOrEmpty(boardId))
                {
                    return boardId;
                }
            }
            
            // 通常
            if (!string.IsNullOrEmpty(UserDataManager.ScenarioData.EntryBoardId))
            {
                return UserDataManager.ScenarioData.EntryBoardId;
            }

            // Reached only when EntryBoardId is empty.
            return UserDataManager.ScenarioData.BoardDataList.First().Id;
        }

        /// <summary>
        /// Matches the board id without regard to case and accepts it only when the character has a
        /// current board and the target allows favorites or the current board already belongs to
        /// this scenario; otherwise it logs a notice and returns EntryBoardId, or null when that is
        /// empty.
        /// </summary>
        private string GetBoardIdFromQuery(string downloadQueryId)
        {
            var originalId = BoardUtility.GetOriginalBoardId(downloadQueryId);

            // そもそもボードがあるか）
            var board = UserDataManager.ScenarioData.BoardDataList
                .Where(p => p.Id.ToLower() == originalId.ToLower()).FirstOrDefault();

            if (board != null && UserDataManager.Character.Board != null)
            {
                // ファボがあるか ・・・ ・・・
                if (board.IsAllowFavorite || UserDataManager.ScenarioData.Id == UserDataManager.Character.Board.OwnerScenarioId)
                {
                    return originalId;
                }
            }
            // そうでない場合は初期ボードに移動する
                        
            UserDataManager.MainView.LogView.AddMessage("指定したボードは直接参加できません。", null);

            if (!string.IsNullOrEmpty(UserDataManager.ScenarioData.EntryBoardId))
            {
                UserDataManager.MainView.LogView.AddMessage("初期ボードに移動します。", null);

                return UserDataManager.ScenarioData.EntryBoardId;
            }

            // どうしようもないのでnull
            return null;
        }
    }
}
