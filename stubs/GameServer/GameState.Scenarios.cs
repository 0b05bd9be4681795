// Part of the game-server stand-in (see Program.cs): the data it ships, built from QuestNotesCommon's own classes and
// served as the client reads it: the items and the shop's wares, the home-point scenario (ClientBin/lean.qns) and two
// published quests (scenario/{id}), each a ScenarioData of boards, tips, objects, events and scenario commands.
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.AI;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.Craft;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.ViewModel.Editor.AI;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// the character variable that the guide's talk sets (an input) and reads back
        /// </summary>
        public const string VisitorVariableId = "visitor";

        /// <summary>
        /// the wares of the home point's shop (ShopCommand.ItemIdList): character items that no one owns, by id
        /// </summary>
        public readonly Dictionary<string, CharacterItem> ShopItems = new Dictionary<string, CharacterItem>();

        /// <summary>
        /// a few items: to use, to equip, and a recipe with its materials; all but the crafted one on sale
        /// </summary>
        private void AddItems()
        {
            AddItem("potion", "ポーション", ItemType.UseItem, 50, true);
            AddItem("short-sword", "ショートソード", ItemType.Sword, 100, true);
            AddItem("wooden-shield", "木の盾", ItemType.Shield, 80, true);
            AddItem("leather-armor", "革の鎧", ItemType.Body, 120, true);
            AddItem("herb", "薬草", ItemType.None, 10, true);
            AddItem("clear-water", "清水", ItemType.None, 5, true);
            AddItem("hi-potion", "ハイポーション", ItemType.UseItem, 150, false);
            var recipe = AddItem("recipe-hi-potion", "ハイポーションのレシピ", ItemType.None, 30, true);
            var recipeData = new RecipeData { ItemId = "hi-potion", Cost = 20, Percentage = 100 };
            recipeData.Materials.Add(new ItemIdMaterialData { ItemId = "herb" });
            recipeData.Materials.Add(new ItemIdMaterialData { ItemId = "herb" });
            recipeData.Materials.Add(new ItemIdMaterialData { ItemId = "clear-water" });
            var effect = new EffectData { ClientEffectType = EffectType.Recipe };
            effect.SetTagObject(recipeData);
            recipe.EffectListUse = new List<EffectData> { effect };
        }

        private Item AddItem(string id, string name, ItemType type, int price, bool isOnShop)
        {
            var item = new Item { Id = id, Name = name, Type = (int)type, Price = price, CanOnShop = true, IsSharable = true, Description = name + "です。" };
            Items[id] = item;
            if (isOnShop)
            {
                ShopItems["shop:" + id] = new CharacterItem { Id = "shop:" + id, BaseItem = id, Item = item };
            }
            return item;
        }

        /// <summary>
        /// the home point, an open scenario: the square (the guide, the shop, a notice, the gate door) and the gate
        /// (the way back, a goblin that starts tactics when met)
        /// </summary>
        private void AddHomePoint()
        {
            var data = new ScenarioData { Id = HomePointUrl };
            data.CharacterVariables.Add(new VariableDeclare { VariableId = VisitorVariableId, DefaultValue = "" });
            data.Characters.Add(CreateScenarioCharacter("local:lean-guide", "案内人ミーナ", AISideType.Other));
            data.Characters.Add(CreateScenarioCharacter("local:lean-merchant", "道具屋ボブ", AISideType.Other));
            data.Characters.Add(CreateEnemy("local:goblin", "ゴブリン"));

            var square = CreateBoard("board:lean--square", "リーンの広場", new Location(4, 4), false);
            square.TipObjectList.Add(CreateTipObject(9, 4, "to-gate"));
            square.EventList.Add(CreateEvent("to-gate", "門へ",
                new NavigateCommand { Destination = "board:lean--gate", LocationX = 1, LocationY = 4, IsAllowCancel = false }));
            square.ObjectList.Add(CreateObject("guide", "local:lean-guide", 2, 2, "guide-talk", ""));
            square.EventList.Add(CreateGuideTalk());
            square.ObjectList.Add(CreateObject("merchant", "local:lean-merchant", 6, 2, "shop", ""));
            square.EventList.Add(CreateEvent("shop", "道具屋",
                Message("いらっしゃい！　旅の支度はここでどうぞ。"),
                new ShopCommand { ItemIdList = ShopItems.Keys.ToList() }));
            square.ControlList.Add(new TextControlCommand { TargetId = "lean-notice", Content = "掲示板", LocationX = (double?)20, LocationY = (double?)20, ClickEventId = "notice" });
            square.EventList.Add(CreateEvent("notice", "掲示板",
                Message("【掲示板】東の門の先でゴブリンが目撃されています。冒険者ギルドでは薬草集めとゴブリン退治の依頼を受け付けています。"),
                new WindowCommand { WindowCommandType = WindowCommandType.QuestSearchOpen }));

            var gate = CreateBoard("board:lean--gate", "リーンの門", new Location(1, 4), false);
            gate.TipObjectList.Add(CreateTipObject(0, 4, "to-square"));
            gate.EventList.Add(CreateEvent("to-square", "広場へ",
                new NavigateCommand { Destination = "board:lean--square", LocationX = 8, LocationY = 4, IsAllowCancel = false }));
            gate.ObjectList.Add(CreateObject("goblin", "local:goblin", 6, 4, "", "goblin-meet"));
            gate.EventList.Add(CreateEvent("goblin-meet", "ゴブリンとの遭遇",
                Message("ゴブリンが襲いかかってきた！"),
                new SceneCommand { IsActivate = true }));

            data.BoardDataList.Add(square);
            data.BoardDataList.Add(gate);
            data.EntryBoardId = square.Id;
            ScenarioDataList[data.Id] = data;
            Scenarios[data.Id] = new Scenario { Id = data.Id, Name = "リーン", Url = data.Id, Description = "冒険者が拠点にする町です。", IsReleased = true, HasPublic = true };
        }

        /// <summary>
        /// the guide's talk: the first time a message, a choice of two branches, an input that sets the visitor's name
        /// and a check of the senses with a success and a failure branch; later, her greeting reads the name back
        /// </summary>
        private static EventData CreateGuideTalk()
        {
            var firstTime = CreateEvent("guide-first", "はじめての案内",
                Message("ようこそ、冒険者の町リーンへ。わたしは案内人のミーナです。"),
                Choice("町を案内しましょうか？", "お願いします", "guide-yes", "結構です", "guide-no"),
                new MessageCommand { Content = "お名前を教えてください。", InputDataType = InputDataType.Text, TargetVariableId = VisitorVariableId },
                new CheckCommand
                {
                    RefferedStatus = Statuses.Sense,
                    TargetValue = 9,
                    Message = "ミーナの話す噂に耳を澄ませる。",
                    SuccessEventId = "guide-rumor",
                    FailurEventId = "guide-no-rumor",
                    IsFalseEventNodeEnabled = true,
                });
            firstTime.ChildEvent.Add(CreateEvent("guide-yes", "案内を頼む", Message("広場の東に門があり、その先は町の外です。道具屋のボブは広場の北にいますよ。")));
            firstTime.ChildEvent.Add(CreateEvent("guide-no", "案内を断る", Message("わかりました。困ったらいつでも声をかけてくださいね。")));
            firstTime.ChildEvent.Add(CreateEvent("guide-rumor", "噂を聞き取る", Message("門の先の草むらにゴブリンが潜んでいる、という噂を聞き取った。")));
            firstTime.ChildEvent.Add(CreateEvent("guide-no-rumor", "噂を聞き逃す", Message("噂話は人混みの声にかき消されてしまった。")));

            var talk = CreateEvent("guide-talk", "案内人ミーナ",
                new IfCommand
                {
                    Trigger = new VariableTrigger { VariableId = VisitorVariableId, Type = ComparisonOperator.Equal, Value = "" },
                    TrueEventId = "guide-first",
                    FalseEventId = "guide-again",
                    IsFalseEventNodeEnabled = true,
                });
            talk.ChildEvent.Add(firstTime);
            talk.ChildEvent.Add(CreateEvent("guide-again", "再会", Message("おかえりなさい、%" + VisitorVariableId + " さん。門の先のゴブリンには気をつけて。")));
            return talk;
        }

        /// <summary>
        /// two published quests of one board each: gathering herbs (cleared on a tip) and a goblin hunt (cleared when
        /// the scene is won)
        /// </summary>
        private void AddQuests()
        {
            var herb = new ScenarioData { Id = "quest-herb", RewardMoney = 60 };
            herb.RewardList.Add(new RewardData { Description = "薬草の納品", Value = 10 });
            var forest = CreateBoard("board:quest-herb--forest", "薬草の森", new Location(1, 5), true);
            forest.EventIgnitions.Add(new BoardEventIgnition { EventId = "intro", IgnitionType = BoardEventIgnitionType.Enter });
            forest.EventList.Add(CreateEvent("intro", "依頼の説明", Message("森の奥に生える薬草を摘んできてほしい、という依頼だ。")));
            forest.TipObjectList.Add(CreateTipObject(8, 2, "herb"));
            forest.EventList.Add(CreateEvent("herb", "薬草",
                Message("薬草を見つけた！　これで依頼は達成だ。"),
                new QuestStateCommand { QuestState = QuestState.Cleared }));
            herb.BoardDataList.Add(forest);
            herb.EntryBoardId = forest.Id;
            AddQuest(herb, "薬草集め", "森で薬草を摘んでくる、はじめての依頼です。", 12, new DateTime(2024, 4, 1));

            var goblin = new ScenarioData { Id = "quest-goblin", RewardMoney = 100 };
            goblin.RewardList.Add(new RewardData { Description = "ゴブリン討伐", Value = 15 });
            // 巣のゴブリンは強い(10d6): 一撃でキャラクターを倒しうる(全滅でゲームオーバー)
            goblin.Characters.Add(CreateEnemy("local:goblin", "ゴブリン", 10));
            var den = CreateBoard("board:quest-goblin--den", "ゴブリンの巣", new Location(1, 4), true);
            den.EventIgnitions.Add(new BoardEventIgnition { EventId = "intro", IgnitionType = BoardEventIgnitionType.Enter });
            den.EventList.Add(CreateEvent("intro", "依頼の説明", Message("巣に棲みついたゴブリンを退治してほしい、という依頼だ。")));
            den.ObjectList.Add(CreateObject("goblin", "local:goblin", 6, 4, "", "goblin-meet"));
            den.EventList.Add(CreateEvent("goblin-meet", "ゴブリンとの遭遇",
                Message("ゴブリンが襲いかかってきた！"),
                new SceneCommand { IsActivate = true }));
            den.EventIgnitions.Add(new BoardEventIgnition { EventId = "cleared", IgnitionType = BoardEventIgnitionType.Clear });
            den.EventList.Add(CreateEvent("cleared", "討伐完了",
                Message("ゴブリンを退治した！"),
                new QuestStateCommand { QuestState = QuestState.Cleared }));
            goblin.BoardDataList.Add(den);
            goblin.EntryBoardId = den.Id;
            AddQuest(goblin, "ゴブリン退治", "巣に棲みついたゴブリンを退治する依頼です。", 5, new DateTime(2024, 6, 1));
        }

        private void AddQuest(ScenarioData data, string name, string description, int playCount, DateTime publishDate)
        {
            ScenarioDataList[data.Id] = data;
            Scenarios[data.Id] = new Scenario
            {
                Id = data.Id,
                Name = name,
                Description = description,
                MasterId = "guild",
                IsReleased = true,
                Type = ScenarioType.Single.ToString(),
                Target = TargetLevelType.Novice.ToString(),
                RequireTime = RequireTimeType.VeryShort.ToString(),
                RecommendedCharacterCount = 1,
                PlayCount = playCount,
                PublishDate = publishDate,
            };
        }

        private static BoardData CreateBoard(string id, string name, Location enterPoint, bool isIsolatedByParty)
        {
            var board = new BoardData { Id = id, Name = name, IsIsolatedByParty = isIsolatedByParty, EnterPoint = enterPoint };
            for (int y = 0; y < board.Size.Y; y++)
            {
                for (int x = 0; x < board.Size.X; x++)
                {
                    board.TipDataList.Add(new TipData { Location = new Location(x, y) });
                }
            }
            return board;
        }

        private static EventData CreateEvent(string id, string name, params CommandBase[] commands)
        {
            var eventData = new EventData { Id = id, Name = name };
            eventData.CommandList.AddRange(commands);
            return eventData;
        }

        private static MessageCommand Message(string content)
        {
            return new MessageCommand { Content = content };
        }

        /// <summary>
        /// a message with two options, each running the child event named
        /// </summary>
        private static MessageCommand Choice(string content, string text1, string eventId1, string text2, string eventId2)
        {
            var command = new MessageCommand { Content = content, InputDataType = InputDataType.Selection };
            command.Options.Add(new Option { Text = text1, EventId = eventId1 });
            command.Options.Add(new Option { Text = text2, EventId = eventId2 });
            return command;
        }

        /// <summary>
        /// a tip object whose event runs when a character steps on it
        /// </summary>
        private static CreateTipObjectCommand CreateTipObject(int x, int y, string enterEventId)
        {
            var command = new CreateTipObjectCommand { LocationX = x, LocationY = y };
            command.BoardObject.EnterEventId = enterEventId;
            command.BoardObject.Color = "#ff8b4513";
            return command;
        }

        /// <summary>
        /// an object of one of the scenario's characters, with the event run when it is clicked from the next tip
        /// and the one run when a character comes next to it
        /// </summary>
        private static CreateObjectCommand CreateObject(string privateId, string characterId, int x, int y, string eventId, string enterEventId)
        {
            var command = new CreateObjectCommand { PrivateId = privateId, BaseCharacterId = characterId, LocationX = x, LocationY = y };
            command.BoardObject.EventId = eventId;
            command.BoardObject.EnterEventId = enterEventId;
            return command;
        }

        private static CharacterBase CreateScenarioCharacter(string id, string name, AISideType side)
        {
            return new CharacterBase { Id = id, Name = name, AISide = side, Description = name + "です。" };
        }

        /// <summary>
        /// a weak enemy (unless its attack dice say otherwise) whose AI attacks the nearest enemy and dodges (the
        /// editor's default AI items)
        /// </summary>
        private static CharacterBase CreateEnemy(string id, string name, int atkDice = 1)
        {
            var enemy = CreateScenarioCharacter(id, name, AISideType.Enemy);
            enemy.Strength = 8;
            enemy.Agility = 8;
            enemy.RevisionData = new RevisionData { HP = 10, SP = 4, AP = 7, Will = 1, Move = 2, AtkDice = atkDice, Range = 1 };
            var editor = new AIEditorViewModel();
            var action = editor.CreateDefaultItem(false);
            action.Action = new DefaultAIAction { Type = ActionType.Attack };
            var reaction = editor.CreateDefaultItem(true);
            reaction.Reaction = new DefaultAIReaction { Type = ReactionType.Dodge };
            enemy.AIItems = new List<AIItem> { action };
            enemy.AIItemsReaction = new List<AIItem> { reaction };
            return enemy;
        }
    }
}
