/*
 * Puts together the game state that the rule tests run against. Start opens the client page, then
 * installs into UserDataManager's static members a test main view that collects log text, an
 * action manager with no screens, and a loopback game server. It also lays out a 6×6 board with
 * the player standing on it. Start must run before anything else; Join then adds more characters
 * through the same AddToBoard steps. Tests block on asynchronous work through Wait, which fails on
 * a timeout or any recorded error, and through Sent, which polls the loopback's record of outgoing
 * messages. Because this state is static, the collection runs one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Async;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;
using QuestNotes.Tests.Client;
using Xunit;
using Character = QuestNotesCommon.Model.Entity.Character;
using Board = QuestNotesCommon.Model.Entity.Board;

namespace QuestNotes.Tests.Common
{
    // The tests that share UserDataManager's static state run one after another.
    [CollectionDefinition(nameof(GameHost), DisableParallelization = true)]
    public class GameHostCollection { }

    /// <summary>
    /// The program as App.Start joins it (ClientHost), with the rules' own screen (a main view with its log, an action
    /// manager without the tactics panel) and a game server that relays what the client sends.
    /// The player "hero" stands on a board whose tips cover (0,0)-(5,5).
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Replaced on every Start; tests search its Messages for log lines.
        /// </summary>
        public static TestMainView View { get; private set; }
        public static LoopbackClient Server { get; private set; }
        /// <summary>
        /// Start clears it, and every Wait requires it to be empty together with Page.Errors.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static ConsoleWebView.ConsoleWebView Page { get; private set; }

        /// <summary>
        /// The seed feeds UserDataManager.Random, so rolls repeat: MessageTests passes 3 and
        /// predicts the dice with a new Random(3).
        /// </summary>
        public static Character Start(int seed = 1)
        {
            // Clearing first keeps an error left by an earlier test from failing this one.
            Errors.Clear();
            // the program as its start joins it (its dispatcher, async context, local database on the page, consumers),
            // up to the login view; the board and the screen below are the rules' own
            Page = ClientHost.Start();
            Page.ShowLoginView();
            // Runs before AddToBoard, which stores characters in CharacterContainer.
            DataContainerManager.Iniitalize();
            UserDataManager.Random = new Random(seed);
            UserDataManager.MainView = View = new TestMainView();
            UserDataManager.ConfigData = new ConfigDataBase { IsAllowEffectSound = false, IsEnableTutorial = false, EffectInterval = 0 };
            UserDataManager.ActionManager = new TestActionManager();
            UserDataManager.EventManager = new QuestNotesClientHtml.Manager.EventManager();
            // The loopback becomes the game client. Open must run before anything sends, because
            // it installs the hub that records and echoes messages.
            UserDataManager.QuestNotesClient = Server = new LoopbackClient();
            Server.Open();
            UserDataManager.ScenarioData = new ScenarioData { Id = "scenario" };
            UserDataManager.BoardData = new BoardData();
            // x and y both run 0 to 5 inclusive, giving 36 tips; (5,5), where TargetTests places
            // the orc, is on the board.
            for (var x = 0; x <= 5; x++)
                for (var y = 0; y <= 5; y++)
                    UserDataManager.BoardData.TipDataList.Add(new TipData { Location = new Location(x, y) });

            var hero = NewCharacter("hero", AISideType.Player, new Location(0, 0));
            // Money 100 is the base the tests count from: 100 − 30 = 70 in MessageTests and 100 +
            // 50 = 150 in ScenarioTests.
            hero.CharacterBase.PlayerCharacter = new PlayerCharacter { Id = "hero", Money = 100 };
            hero.Board = new Board { Id = "board", OperatorId = "hero", Round = ActionManagerBase.NotActiveSceneRound };
            hero.IsLogin = true;
            // This is set before AddToBoard, and the loopback hub later compares message targets
            // with this character's Id.
            UserDataManager.Character = hero;
            AddToBoard(hero);
            return hero;
        }

        /// <summary>キャラクターをボードに迎える（読み込み後に Scene に加える、プログラムと同じ手順）</summary>
        public static Character Join(string id, AISideType side, Location location, Action<RevisionData> revision = null)
        {
            var character = NewCharacter(id, side, location, revision);
            // Only joined characters get BaseCharacterId; the hero does not.
            character.BaseCharacterId = id;
            AddToBoard(character);
            return character;
        }

        private static void AddToBoard(Character character)
        {
            // Set goes through Wait, so a failure in the container fails the test at this point.
            // The view and the Scene entry are added only after Set has ended.
            Wait(DataContainerManager.CharacterContainer.Set(character));
            character.BoardObject.View = new TestBoardObjectView(character.BoardObject);
            UserDataManager.Scene.AddOrUpdate(character);
        }

        private static Character NewCharacter(string id, AISideType side, Location location, Action<RevisionData> revision = null)
        {
            // Defaults for every character. The revision callback can then override them, as
            // EffectTests gives the goblin HP 12, fire defence 1, defence 2 and a fire resistance.
            var data = new RevisionData { HP = 20, SP = 10, AP = 10, Will = 3 };
            revision?.Invoke(data);
            var characterBase = new CharacterBase
            {
                Id = id, Name = id, AISide = side,
                Strength = 10, Intelligence = 10, Constitution = 10, Sense = 10, Dexterity = 10, Agility = 10,
            };
            characterBase.RevisionData = data;
            return new Character { Id = id, CharacterBase = characterBase, Location = location };
        }

        /// <summary>
        /// The messages of the type given that the client has sent, once as many are on their way (it sends in the
        /// background: RequestAsync), or after two seconds
        /// </summary>
        public static List<T> Sent<T>(int count = 1)
        {
            // Polls under the same lock the hub takes when it adds, for up to 2000 ms. If fewer
            // than count messages arrive, it still returns whatever is there, which MessageTests
            // relies on to get nothing when no roll is sent.
            System.Threading.SpinWait.SpinUntil(() => { lock (Server.Sent) return Server.Sent.OfType<T>().Count() >= count; }, 2000);
            lock (Server.Sent)
            {
                return Server.Sent.OfType<T>().ToList();
            }
        }

        public static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.Result;
        }

        public static void Wait(Task task)
        {
            // The failure text joins the recorded errors and the log lines, to show where the
            // action stopped.
            Assert.True(task.Wait(TimeSpan.FromSeconds(5)), "the task did not end: " + string.Join("\n", Errors.Concat<object>(View.Messages)));
            // A task can finish and still have recorded an error, so both error lists must be
            // empty as well.
            Assert.Empty(Errors.Concat(Page.Errors));
        }
    }

    /// <summary>メイン画面とログ: ログに出た文を集める</summary>
    public class TestMainView : IMainView, ILogView
    {
        /// <summary>
        /// Adds are locked because log lines can come from background work, such as replies the
        /// loopback feeds back.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public void AddMessage(string content, QuestNotesCommon.Interface.IDetailData detailData = null) { lock (Messages) Messages.Add(content); }
        public void AddMessageLog(MessageLog log, bool addHistory) { lock (Messages) Messages.Add(log.ToString()); }
        public LogViewModel ViewModel => null;
        public void Save() { }
        /// <summary>
        /// Returning itself sends log-view output into the same Messages list as main-view
        /// messages.
        /// </summary>
        public ILogView LogView => this;
        public IRoomView RoomView => null;
        public IList<ITalkView> TalkViews { get; } = new List<ITalkView>();
        public IAdView AdView => null;
        public IBoardView BoardView => null;
        public ISystemMessageView SystemMessageView => null;
        public INotifyView NotifyView => null;
        public bool IsEnabledBoard { get; set; }
        public void ShowClearQuestView() { }
        public void ShowGameOverView() { }
        public Task<bool> SetBackgroundImage(string filePath) => Task.FromResult(true);
        public void ShowWaitingWindow(bool canCancel) { }
        public void ShowQuestWindow(string scenarioId) { }
        public void ShowTalkView(string characterId) { }
        public void ShowMailView(Mail mail) { }
        public void CloseWaitingWindow() { }
        public void JoinBoard(Board board) { }
        public void FocusBoard(Location location) { }
        public void ShowCharacterTag(Character character, MessageLog message = null) { }
        /// <summary>
        /// System messages also land in Messages, so tests can look for them there.
        /// </summary>
        public void ShowSystemMessage(string content) => AddMessage(content);
        public void OnStartEvent() { }
        public void OnEndEvent() { }
    }

    /// <summary>盤面の駒の表示</summary>
    public class TestBoardObjectView : IBoardObjectView
    {
        public TestBoardObjectView(BoardObject boardObject) { BoardObject = boardObject; }

        public BoardObject BoardObject { get; }
        public bool IsManualMove => false;
        public void ShowNumericMessage(string text, EffectType effect) { }
        public void Flash(bool isLoop = false) { }
        public void Refresh(bool isFlashEnd = true) { }
        public void ShowRoom(Room room) { }
        public void DeleteRoom() { }
        public void Jump(Location targetLocation) { }
        public void Select() { }
        /// <summary>
        /// Every visual step returns a completed task, so actions that await the board's animations
        /// carry on at once.
        /// </summary>
        public Task ShowActionIcon(IActionData action) => Task.CompletedTask;
        public void AddActionIcon(IActionData action) { }
        public Task ShowText(string text, Color color) => Task.CompletedTask;
        public Task ShowWills(IEnumerable<WillType> wills) => Task.CompletedTask;
        public void ShowConditionIcon(Condition condition) { }
        public void HideIcon() { }
        public void ShowTargetLine(Location location) { }
        public void HideTargetLine(Location location) { }
        public void Speak(ChatMessageType type) { }
        public void ShowCharacterTag() { }
        public void HideCharacterTag() { }
    }

    /// <summary>戦闘画面のない ActionManager</summary>
    public class TestActionManager : ActionManagerBase
    {
        protected override void InitializeActiveView() { }
        protected override void RestoreRoundView() { }
        protected override void EndSceneView() { }
        protected override void ShowReactionView(IEnumerable<ActionData> roundActionDatas) { }
        protected override void ShowActionView() { }
        protected override void ShowWaitView() { }
        public override void SelectReaction(string characterId) { }
        public override void OnAddManualPlot(bool isAction) { }
    }

    /// <summary>ゲームサーバーの代わり: 送られたメッセージを記録し、自分宛ての通知だけを送り返す</summary>
    public class LoopbackClient : SignalRClientBase
    {
        /// <summary>
        /// Every message the client sends, in send order; read through GameHost.Sent under a lock
        /// on this list.
        /// </summary>
        public List<MessageBase> Sent { get; } = new List<MessageBase>();

        public override Task Open()
        {
            var hub = new LoopbackHub(this);
            // Messages the hub raises through ReceivedMessage go to the client's OnReceiveMessage,
            // as replies from a server would.
            hub.ReceivedMessage += (s, e) => OnReceiveMessage(e.Value);
            Proxy = hub;
            return Task.CompletedTask;
        }

        public override void CloseConnection() { }

        public class LoopbackHub : SignalRHubProxyBase
        {
            private readonly LoopbackClient _client;

            public LoopbackHub(LoopbackClient client) { _client = client; }

            public override Task Invoke(string method, params object[] args) => Invoke<object>(method, args);

            /// <summary>
            /// Only the two send methods are handled, with the serialized message in args[1]. Every
            /// call, handled or not, returns a completed task holding default(T).
            /// </summary>
            public override Task<T> Invoke<T>(string method, params object[] args)
            {
                if (method == "SendMessage" || method == "SendReplyMessage")
                {
                    var message = SerializeUtility.Deserialize<MessageBase>((string)args[1]);
                    lock (_client.Sent)
                    {
                        _client.Sent.Add(message);
                    }
                    // 対象への通知（所持金など）は対象に届く
                    if (message is ValueTargetMessageBase target && target.TargetCharacterId == UserDataManager.Character.Id)
                    {
                        target.FromCharacterId = UserDataManager.Character.Id;
                        OnRecieveMessage(SerializeUtility.SerializeDataContract<CallbackMessageBase>(target));
                    }
                }
                return Task.FromResult(default(T));
            }

            public override void Dispose() { }
        }
    }
}
