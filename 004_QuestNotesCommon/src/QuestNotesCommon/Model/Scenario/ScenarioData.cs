/*
 * Holds one scenario's editable content (skills, items, characters, boards, events, variable
 * declarations and rewards) and flags itself edited whenever a watched collection or a notifying
 * property changes. Boards may be held as partial entries. LoadBoardData downloads the full board,
 * deserializes it and swaps it into the same list position without counting the swap as an edit,
 * and falls back through retry and snapshot dialogs when the download or parsing fails. OnSaving
 * runs before storing to stamp the version and turn skill references into id strings. Other
 * methods seed variable containers from the declarations and push updated characters, skills and
 * items into the live scene.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Manager;
using PhoneGapSharpCore;
using Bridge;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.View;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Scenario
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    [Reflectable(Inherits = true)]
    public class ScenarioData : StructuralObjectBase, ISerializedCloneable
    {
        public string Id { get; set; }

        /// <summary>
        /// Backing fields for the four properties below; each setter writes and notifies only when
        /// the new value differs from the stored one.
        /// </summary>
        private int RewardMoneyField;
        private string EntryBoardIdField;
        private bool IsOpenField;
        private string CreditField;


        public ObservableCollection<Skill> Skills { get; set; }

        public ObservableCollection<Item> Items { get; set; }

        public ObservableCollection<CharacterBase> Characters { get; set; }
        public ObservableCollection<BoardData> BoardDataList { get; set; }

        public ObservableCollection<EventData> EventList { get; set; }

        public List<string> GlobalVariableIds { get; set; }

        public List<string> CharacterVariableIds { get; set; }

        /// <summary>
        /// Declarations read by InitializeVariable, which creates missing variables from each
        /// entry's VariableId and DefaultValue.
        /// </summary>
        public ObservableCollection<VariableDeclare> GlobalVariables { get; set; }

        public ObservableCollection<VariableDeclare> CharacterVariables { get; set; }

        public ObservableCollection<VariableDeclare> PartyVariables { get; set; }

        public ObservableCollection<RewardData> RewardList { get; set; }

        /// <summary>
        /// Assigning the value already stored raises no notification, so it also leaves IsEdited
        /// untouched.
        /// </summary>
        public int RewardMoney
        {
            set
            {
                if (RewardMoneyField != value)
                {
                    RewardMoneyField = value;
                    RaisePropertyChanged(Capitalize.With("RewardMoney"));
                }
            }
            get { return RewardMoneyField; }
        }

        public string EntryBoardId
        {
            set
            {
                if (EntryBoardIdField != value)
                {
                    EntryBoardIdField = value;
                    RaisePropertyChanged(Capitalize.With("EntryBoardId"));
                }
            }
            get { return EntryBoardIdField; }
        }

        public bool IsOpen
        {
            set
            {
                if (IsOpenField != value)
                {
                    IsOpenField = value;
                    RaisePropertyChanged(Capitalize.With("IsOpen"));
                }
            }
            get { return IsOpenField; }
        }

        public string Credit
        {
            set
            {
                if (CreditField != value)
                {
                    CreditField = value;
                    RaisePropertyChanged(Capitalize.With("Credit"));
                }
            }
            get { return CreditField; }
        }

        /// <summary>
        /// Filled from the running application version in OnSaving.
        /// </summary>
        public string Version { get; set; }

        public DateTime LastEditDate { get; set; }

        /// <summary>
        /// Excluded from XML. It turns true on any watched collection change or any raised property
        /// change, and InsertLoadedBoard restores its earlier value after a board swap.
        /// </summary>
        [XmlIgnore]
        public bool IsEdited { get; set; }

        [XmlIgnore]
        public bool IsLocal { get; set; }

        /// <summary>
        /// ローカルシナリオのみ。
        /// ローカルシナリオを複製して生まれた場合にベースとなったシナリオAPIのIDを記録しておく。将来のためのフィールド。
        /// </summary>
        [XmlIgnore]
        public string BaseScenairoId { get; set; }

        /// <summary>
        /// Property setters run here before SetChangeEvent subscribes, so these defaults (empty
        /// credit, open, reward money 50) raise notifications that no handler of this class hears,
        /// and a new instance starts with IsEdited false.
        /// </summary>
        public ScenarioData()
        {
            Credit = "";
            IsOpen = true;
            EventList = new ObservableCollection<EventData>();
            BoardDataList = new ObservableCollection<BoardData>();
            GlobalVariableIds = new List<string>();
            CharacterVariableIds = new List<string>();
            GlobalVariables = new ObservableCollection<VariableDeclare>();
            CharacterVariables = new ObservableCollection<VariableDeclare>();
            PartyVariables = new ObservableCollection<VariableDeclare>();
            Skills = new ObservableCollection<Skill>();
            Items = new ObservableCollection<Item>();
            Characters = new ObservableCollection<CharacterBase>();
            RewardList = new ObservableCollection<RewardData>();

            RewardMoney = 50;

            // Must come after every collection is created, because it subscribes to each instance
            // by reference.
            SetChangeEvent();
        }

        /// <summary>
        /// Handlers bind to the collection instances present at call time; a collection assigned
        /// later through its setter is not watched. GlobalVariableIds and CharacterVariableIds are
        /// plain lists and are never watched.
        /// </summary>
        private void SetChangeEvent()
        {
            GlobalVariables.CollectionChanged += CollectionChanged;
            CharacterVariables.CollectionChanged += CollectionChanged;
            PartyVariables.CollectionChanged += CollectionChanged;
            EventList.CollectionChanged += CollectionChanged;
            Characters.CollectionChanged += CollectionChanged;
            Items.CollectionChanged += CollectionChanged;
            Skills.CollectionChanged += CollectionChanged;
            RewardList.CollectionChanged += CollectionChanged;
            BoardDataList.CollectionChanged += CollectionChanged;
            PropertyChanged += ScenarioData_PropertyChanged;
        }

        /// <summary>
        /// Any add, remove, replace, move or reset on a watched collection counts as an edit.
        /// Property changes inside the elements are not seen here.
        /// </summary>
        void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsEdited = true;
        }

        void ScenarioData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsEdited = true;
        }

        /// <summary>
        /// For each skill entry of each character, moves the skill's id into LocalSourceId when it
        /// starts with "local:" and into SkillId otherwise, then clears the Skill object so only
        /// the id remains. Example: a Skill with Id "local:abc" leaves LocalSourceId "local:abc",
        /// SkillId unchanged and Skill null. Entries whose Skill is already null are skipped.
        /// </summary>
        public void OnSaving()
        {
            Version = DependencyUtility.Current.GetVersion().ToString();

            foreach (var item in Characters.SelectMany(p => p.CharacterSkill))
            {
                if (item.Skill != null)
                {
                    if (item.Skill.Id.StartsWith("local:"))
                        item.LocalSourceId = item.Skill.Id;
                    else
                    item.SkillId = item.Skill.Id;
                    item.Skill = null;
                }
            }
        }

        /// <summary>
        /// Example: scenario Id "s1" gives "board:s1--" followed by a new GUID in its hyphenated
        /// form, so every call yields a distinct id that carries the scenario id.
        /// </summary>
        public string GetNewBoardId()
        {
            return "board:" + Id + "--" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Drops character skills whose Skill is null or whose id the skill container no longer
        /// resolves. ToList takes a copy first, so removing from CharacterSkill does not disturb
        /// the sequence being enumerated.
        /// </summary>
        public void CheckValidData()
        {
            foreach (var character in Characters)
            {
                foreach (var characterSkill in character.CharacterSkill.ToList().Where(p => p.Skill == null || DataContainerManager.SkillContainer.Get(p.Skill.Id) == null))
                {
                    character.CharacterSkill.Remove(characterSkill);
                }
            }
        }

        /// <summary>
        /// ボードを新規作成。
        /// </summary>
        public BoardData CreateBoardData(Entity.Scenario scenario = null)
        {
            // The board is returned without being added to BoardDataList, and it is flagged edited
            // so it counts as unsaved.
            BoardData result = new BoardData();
            result.IsEdited = true;

            // Without a scenario argument, the scenario is looked up through the character
            // scenario container by this Id. Only multi scenarios clear IsIsolatedByParty, making
            // the board shared across parties.
            var s = scenario ?? DataContainerManager.CharacterScenarioContainer.GetByScenarioId(Id).Scenario;
            if (s.ScenarioType == ScenarioType.Multi)
            {
                result.IsIsolatedByParty = false;
            }

            Func<BoardData, string> selector = (board) => board.Name;
            var name = BoardDataList.GetSequenceName(selector, "新規ボード{0}");
            result.Name = name;
            result.Id = GetNewBoardId();
            //初期イベント追加
            result.EventIgnitions.Add(new BoardEventIgnition() { EventId = "0", IgnitionType = BoardEventIgnitionType.Enter });
            result.EventList.Add(new EventData() { Id = "0", Name = "初期イベント", InvokerType = EventInvokerType.Board });

            return result;
        }

        /// <summary>
        /// ボードの削除
        /// </summary>
        public void DeleteBoard(BoardData board)
        {
            // Two guards refuse deletion: the board the user is currently in, and the scenario's
            // entry board. Each one shows an error dialog without waiting for it and returns.
            if (board == UserDataManager.BoardData)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("参加しているボードは削除することができません。", NotifyWindowButton.OK, NotifyWindowType.Error);
                return;
            }

            if (EntryBoardId == board.Id)
            {
                DependencyUtility.Current.ShowModalNotifyTaskAsync("初期ボードは削除することができません。", NotifyWindowButton.OK, NotifyWindowType.Error);
                return;
            }

            string confirmMessage = string.Format("ボード[{0}]を削除してしまってもよろしいですか？", board.Name);

            // The removal runs in a continuation after the confirmation dialog completes, so
            // BoardDataList changes after DeleteBoard has returned.
            DependencyUtility.Current.ShowModalNotifyTaskAsync(confirmMessage, NotifyWindowButton.OKCancel, NotifyWindowType.Caution)
                .ContinueWithIfOnDispatcher(result => BoardDataList.Remove(board));
        }

        /// <summary>
        /// 保存されているボードリストのIDとデータを参照してボードを読み込むTaskを生成。
        /// </summary>
        public Task<BoardData> LoadBoardData(string boardId, bool isSnapshot = false)
        {
            // Ids are compared case-insensitively through ToLower. An unknown id yields a
            // completed task holding null, and a board that is not partial is returned as is
            // without any download.
            BoardData currentBoard = BoardDataList.Where(p => p.Id.ToLower() == boardId.ToLower()).FirstOrDefault();
            if (currentBoard == null)
                return TaskUtility.AsTask<BoardData>(null);

            if (!currentBoard.IsPartial)
                return TaskUtility.AsTask(currentBoard);


            // Only partial boards get here. They are fetched by scenario id and board id, or
            // through the snapshot redirect when isSnapshot is set, with a no-cache form of the
            // address.
            var client = DependencyUtility.Current.CreateWebClient();
            var uri = "https://storage.scenario-store.example/scenario/" + Id + "/" + boardId;

            if (isSnapshot)
                uri = "https://www.scenario-store.example/SnapshotRedirect.aspx?id=" + Id + "/" + boardId;

            var task = client.DownloadTaskAsync(UriUtility.GetNoCacheUrl(uri));

            // The returned task completes only through taskSource, which this continuation or one
            // of the dialog paths below resolves, so each branch sets a result exactly once.
            TaskCompletionSource<BoardData> taskSource = new TaskCompletionSource<BoardData>();

            task.ContinueWithOnDispatcher(p =>
            {
                // A failed download goes to Retry; a body that deserializes to null goes to
                // RetryAsSnapshot.
                if (p.Exception != null)
                {
                    Retry(boardId, taskSource);
                    return;
                }

                var board = SerializeUtility.Deserialize<BoardData>(p.Result);
                if (board == null)
                {
                    RetryAsSnapshot(boardId, isSnapshot, taskSource);
                    return;
                }
                // A board taken from a snapshot is flagged edited so it counts as unsaved, while a
                // normal load stays clean.
                board.IsEdited = isSnapshot;

                InsertLoadedBoard(board, currentBoard);

                taskSource.SetResult(board);
            });

            return taskSource.Task;
        }

        /// <summary>
        /// Closes the loading indicator and asks whether to reload. On OK it starts a new
        /// LoadBoardData call without the snapshot flag and hands that call's result to the
        /// original taskSource; on Cancel the original task completes with null. Each further
        /// failure opens another dialog in the same way.
        /// </summary>
        private void Retry(string boardId, TaskCompletionSource<BoardData> taskSource)
        {
            DependencyUtility.Current.CloseLoading(null);
            string msg = "ボードの読み込みに失敗しました。再読み込みしますか？";
            var dialogTask = DependencyUtility.Current.ShowModalNotifyTaskAsync(msg, NotifyWindowButton.OKCancel, NotifyWindowType.Error);

            dialogTask.ContinueWithHandled(dialogTaskResult =>
            {
                if (dialogTask.Result == true)
                {
                    LoadBoardData(boardId)
                        .ContinueWithHandled(retryTask =>
                        {
                            taskSource.SetResult(retryTask.Result);
                        });
                }
                else
                {
                    taskSource.SetResult(null);
                }
            });
        }

        /// <summary>
        /// Offered only once per chain. A normal load that fails to parse may reload with
        /// isSnapshot true. If the snapshot also fails to parse, isSnapshot is true here, so the
        /// else branch only reports the error and completes with null.
        /// </summary>
        private void RetryAsSnapshot(string boardId, bool isSnapshot, TaskCompletionSource<BoardData> taskSource)
        {
            DependencyUtility.Current.CloseLoading(null);

            if (!isSnapshot)
            {
                //スナップショットとして読み込みなおせるか
                string retrySnapshotMsg = "ボードが正しく読み込めません。一つ前に保存したバージョンのボードを読み込みますか？";
                var dialogTask = DependencyUtility.Current.ShowModalNotifyTaskAsync(retrySnapshotMsg, NotifyWindowButton.OKCancel, NotifyWindowType.Error);

                dialogTask.ContinueWithHandled(dialogTaskResult =>
                {
                    if (dialogTask.Result == true)
                    {
                        LoadBoardData(boardId, isSnapshot: true)
                            .ContinueWithHandled(retryTask =>
                            {
                                taskSource.SetResult(retryTask.Result);
                            });
                    }
                    else
                    {
                        taskSource.SetResult(null);
                    }
                });
            }
            else
            {
                string dialogMessage = "ボードが正しく読み込めません。";
                var dialogTask = DependencyUtility.Current.ShowModalNotifyTaskAsync(dialogMessage, NotifyWindowButton.OK, NotifyWindowType.Error);

                dialogTask.ContinueWithHandled(dialogTaskResult =>
                {
                    taskSource.SetResult(null);
                });
            }
        }

        /// <summary>
        /// True when at least one board is shared across parties, that is when its
        /// IsIsolatedByParty is false.
        /// </summary>
        public bool HasPublic()
        {
            return BoardDataList.Where(p => !p.IsIsolatedByParty).Any();
        }

        /// <summary>
        /// ボード読み込み時の内部処理まとめ。元ボードの位置に読み込んだボードを置き換えて挿入。
        /// </summary>
        private void InsertLoadedBoard(BoardData loadedBoard, BoardData beforeBoard)
        {
            loadedBoard.IsPartial = false;
            loadedBoard.IsPartialLoaded = true;
            var isEdited = IsEdited;
            BoardDataList.InsertNext(beforeBoard, loadedBoard);
            this.BoardDataList.Remove(beforeBoard);
            if (!isEdited)
                IsEdited = false;
        }

        /// <summary>
        /// Adds the missing global variables, then copies each variable's current Value into
        /// OriginalValue, including variables that existed before.
        /// </summary>
        public void InitializeGlobalVarialble(CharacterScenario characterScenario)
        {
            InitializeVariable(characterScenario.Scenario.VariableContainer, GlobalVariables);
            foreach (var item in characterScenario.Scenario.VariableContainer.VariableSource)
                item.OriginalValue = item.Value;
        }

        /// <summary>
        /// Same steps as the global case, applied to the current character's party container and
        /// PartyVariables.
        /// </summary>
        public void InitializePartyVariable()
        {
            InitializeVariable(UserDataManager.Character.Party.VariableContainer, PartyVariables);
            foreach (var item in UserDataManager.Character.Party.VariableContainer.VariableSource)
                item.OriginalValue = item.Value;
        }

        /// <summary>
        /// Unlike the global and party cases, no OriginalValue snapshot is taken here.
        /// </summary>
        public void InitializeCharacterVariable(CharacterScenario characterScenario)
        {
            InitializeVariable(characterScenario.VariableContainer, CharacterVariables);
        }

        /// <summary>
        /// Sets only the variables the container lacks, using the declared default, so values
        /// already present are kept.
        /// </summary>
        private void InitializeVariable<T>(VariableContainer<T> container, IEnumerable<VariableDeclare> declares)
            where T : class, IVariable, new()
        {
            foreach (var item in declares)
            {
                if (container.HasVariable(item.VariableId) == false)
                    container.Set(item.VariableId, item.DefaultValue, false);
            }
        }

        /// <summary>
        /// Ids starting with "local:" become CharacterItem entries built from the local item
        /// container, kept only when the item is found. If any id lacks that prefix, the client
        /// call's results are appended before the task completes; otherwise it completes at once
        /// with the local items. Example: ids "local:a" and "x", with "local:a" found, give that
        /// item plus whatever the client returns.
        /// </summary>
        public Task<IEnumerable<CharacterItem>> LoadItems(IEnumerable<string> itemIds)
        {
            var loadTask = new TaskCompletionSource<IEnumerable<CharacterItem>>();

            var result = new List<CharacterItem>();
            foreach (var localId in itemIds.Where(p => p.StartsWith("local:")))
            {
                CharacterItem characterItem = new CharacterItem();
                characterItem.Id = localId;
                characterItem.LocalSourceId = localId;
                characterItem.Item = DataContainerManager.ItemContainer.Get(localId);
                if (characterItem.Item != null)
                    result.Add(characterItem);

            }

            if (itemIds.Where(p => !p.StartsWith("local:")).Count() != 0)
            {
                UserDataManager.QuestNotesClient.GetCharacterItemsAsync(itemIds.ToObservableCollection(), new System.Action<IEnumerable<CharacterItem>>(p =>
                {
                    result.AddRange(p);
                    loadTask.SetResult(result);
                }));
            }
            else
            {
                loadTask.SetResult(result);
            }

            return loadTask.Task;
        }

        /// <summary>
        /// Replaces any character with the same id by removing it and appending the new one, so the
        /// entry moves to the end. The method then stores it in the character base container and,
        /// once that completes, on the dispatcher, rebinds each scene character that matches
        /// predicate and refreshes its revision and board view.
        /// </summary>
        public Task UpdateCharacter(CharacterBase characterBase, Func<Character, bool> predicate)
        {
            var baseTask = Characters.Find(characterBase.Id);
            if (baseTask != null)
                Characters.Remove(baseTask);

            Characters.Add(characterBase);

            return DataContainerManager.CharacterBaseContainer.Set(characterBase)
                .ContinueWithOnDispatcher(p =>
            {
                var targetCharacter = UserDataManager.Scene.GetCharacters().Where(predicate);
                //更新
                foreach (var character in targetCharacter)
                {
                    character.CharacterBase = characterBase;
                    character.RefreshRevision();
                    character.BoardObject.View.Refresh(true);
                }
            });
        }

        /// <summary>
        /// A null skill is ignored. The skill replaces any entry with the same id and moves to the
        /// end of Skills, and matching CharacterSkill entries on scene characters are pointed at
        /// it.
        /// </summary>
        public void UpdateSkill(Skill skill, Func<CharacterSkill, bool> predicate)
        {
            if (skill == null)
                return;

            var baseSkill = Skills.Find(skill.Id);
            if (baseSkill != null)
                Skills.Remove(baseSkill);

            Skills.Add(skill);

            var targetCharacters = UserDataManager.Scene.GetCharacters();
            foreach (var character in targetCharacters)
            {
                foreach (var characterSkill in character.CharacterBase.CharacterSkill.Where(predicate))
                {
                    characterSkill.Skill = skill;
                }
                // Runs for every scene character, whether or not any of its skills matched.
                character.RefreshRevision();
            }
        }

        /// <summary>
        /// Same pattern as UpdateSkill, applied to Items and to each scene character's
        /// CharacterItem entries.
        /// </summary>
        public void UpdateItem(Item item, Func<CharacterItem, bool> predicate)
        {
            if (item == null)
                return;

            var baseItem = Items.Find(item.Id);
            if (baseItem != null)
                Items.Remove(baseItem);

            Items.Add(item);

            var targetCharacters = UserDataManager.Scene.GetCharacters();
            foreach (var character in targetCharacters)
            {
                foreach (var characterItem in character.CharacterBase.CharacterItem.Where(predicate))
                {
                    characterItem.Item = item;
                }
                character.RefreshRevision();
            }
        }
    }
}
