// Part of the game-server stand-in (see Program.cs): the run's state, in memory, and the plain data it ships.
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Utility.BasicIds;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;

    /// <summary>
    /// Everything the run created (users, tokens, characters, boards, who is connected) and the shipped data
    /// (the basic classes and skills, the items, the home point and the quests: GameState.Scenarios.cs).
    /// Every use holds the lock on this object.
    /// </summary>
    public partial class GameState
    {
        /// <summary>
        /// the home point that every new character gets (RegisterCharacterViewModel)
        /// </summary>
        public const string HomePointUrl = "http://www.game-host.example/ClientBin/lean.qns";

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();

        /// <summary>
        /// token key to user id, handed out by authenticate.ashx
        /// </summary>
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();

        public readonly Dictionary<string, Character> Characters = new Dictionary<string, Character>();

        /// <summary>
        /// the objects that scenarios put on boards (ObjectMessage: NPCs, enemies), by their character id
        /// </summary>
        public readonly Dictionary<string, Character> Objects = new Dictionary<string, Character>();

        public readonly Dictionary<string, Class> Classes = new Dictionary<string, Class>();

        public readonly Dictionary<string, Skill> Skills = new Dictionary<string, Skill>();

        public readonly Dictionary<string, Item> Items = new Dictionary<string, Item>();

        public readonly Dictionary<string, Scenario> Scenarios = new Dictionary<string, Scenario>();

        /// <summary>
        /// the data of each scenario, by scenario id: what its file holds
        /// </summary>
        public readonly Dictionary<string, ScenarioData> ScenarioDataList = new Dictionary<string, ScenarioData>();

        /// <summary>
        /// the boards that characters have entered, by the id they joined with
        /// </summary>
        public readonly Dictionary<string, Board> Boards = new Dictionary<string, Board>();

        /// <summary>
        /// the characters' progress in scenarios, by character id + "/" + scenario id
        /// </summary>
        public readonly Dictionary<string, CharacterScenario> CharacterScenarios = new Dictionary<string, CharacterScenario>();

        /// <summary>
        /// the character logged in on each connection (LoginBy), and the connection of each character (the latest)
        /// </summary>
        public readonly Dictionary<string, string> ConnectionCharacters = new Dictionary<string, string>();

        public readonly Dictionary<string, string> CharacterConnections = new Dictionary<string, string>();

        /// <summary>
        /// the files uploaded (FileServiceClient), by path "type/id", and the version each replaced (Rollback)
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public readonly Dictionary<string, byte[]> ReplacedFiles = new Dictionary<string, byte[]>();

        /// <summary>
        /// the error reports sent (Api/Report.ashx)
        /// </summary>
        public readonly List<string> Reports = new List<string>();

        /// <summary>
        /// what happened on the server, newest last, titled by its kind (Rss/history.ashx)
        /// </summary>
        public readonly List<(DateTime Date, string Title, string Text)> History = new List<(DateTime Date, string Title, string Text)>();

        public GameState()
        {
            foreach (var type in BasicClassTypes.GetBasicClasses())
            {
                var name = LabelAttribute.GetText(type);
                Classes[type.ToString()] = new Class { Id = type.ToString(), Name = name, Description = name + "の基本クラスです。", IsSharable = true };
            }
            var skillNames = new Dictionary<string, string>
            {
                { BasicSkillIds.IdJump, "跳躍" }, { BasicSkillIds.IdServive, "サバイブ" }, { BasicSkillIds.IdStealth, "隠密" },
                { BasicSkillIds.IdMemorize, "暗記" }, { BasicSkillIds.IdMuscle, "筋力" }, { BasicSkillIds.IdSympathy, "共感" },
                { BasicSkillIds.IdNegotiation, "交渉" }, { BasicSkillIds.IdPerception, "知覚" }, { BasicSkillIds.IdMapping, "マッピング" },
                { BasicSkillIds.IdKnowledge, "知識" }, { BasicSkillIds.IdSociality, "社会力" }, { BasicSkillIds.IdFortune, "幸運" },
            };
            foreach (var id in BasicSkillIds.GetBasicSkillIdList())
            {
                Skills[id] = new Skill
                {
                    Id = id,
                    Name = skillNames[id],
                    Description = skillNames[id] + "の判定に使う基本技能です。",
                    MaxLevel = 10,
                    SkillType = SkillType.Base,
                    SkillTimingType = SkillTimingType.Passive,
                    IsSharable = true,
                };
            }
            AddItems();
            AddCharacterData();
            AddHomePoint();
            AddBoardMusic();
            AddWorkshops();
            AddInn();
            AddControls();
            AddQuests();
            AddVeterans();
            AddHistory("サーバー開始", "サーバーを開始しました。");
        }

        public void AddHistory(string title, string text)
        {
            History.Add((DateTime.Now, title, text));
        }

        /// <summary>
        /// the user of a token that authenticate.ashx handed out, or null
        /// </summary>
        public User GetUser(QuestNotesCommon.Model.Service.IdentifyToken token)
        {
            string userId;
            User user;
            if (token == null || token.Key == null || !Tokens.TryGetValue(token.Key, out userId) || userId != token.Id
                || !Users.TryGetValue(userId, out user))
            {
                return null;
            }
            return user;
        }

        public Character GetCharacter(string id)
        {
            Character character;
            return id != null && Characters.TryGetValue(id, out character) ? character : null;
        }

        public Character GetObject(string id)
        {
            Character character;
            return id != null && Objects.TryGetValue(id, out character) ? character : null;
        }

        public IEnumerable<Character> GetCharacters(User user)
        {
            return Characters.Values.Where(p => p.CharacterBase.PlayerCharacter != null && p.CharacterBase.PlayerCharacter.UserId == user.Id);
        }
    }
}
