// Part of the game-server stand-in (see Program.cs): the data it ships for the community: three users, logged in
// with their ids and passwords, whose characters own a few items, shared with an AI for others' parties: two of level 5
// (the level from which a character may give items and money: mail attachments, trades), the first with a second
// character (to take into its party), and a novice of level 1.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility.BasicIds;

namespace GameServer
{
    public partial class GameState
    {
        /// <summary>
        /// the characters (id: user id, id and password alike, "@" slot), their names, levels and roles in a party found
        /// for others (OData CharacterBase, CreatePartyViewModel)
        /// </summary>
        public static readonly string[][] Veterans =
        {
            new[] { "veteran1@0", "古参アラン", "5", null },
            new[] { "veteran1@1", "アランの弟子", "5", null },
            new[] { "veteran2@0", "古参ベル", "5", "Attacker" },
            new[] { "novice1@0", "新米ニナ", "1", "Supporter" },
        };

        /// <summary>
        /// the trades going on: each trading character's offer (TradeMessage), and those who confirmed the trade
        /// </summary>
        public readonly Dictionary<string, TradeMessage> TradeOffers = new Dictionary<string, TradeMessage>();

        public readonly HashSet<string> TradeConfirmed = new HashSet<string>();

        private void AddVeterans()
        {
            var mainClass = Classes[BasicClassTypes.GetBasicClasses().First().ToString()];
            var ai = CreateEnemy(null, null);
            foreach (var veteran in Veterans)
            {
                var userId = veteran[0].Remove(veteran[0].IndexOf('@'));
                Users[userId] = new User { Id = userId, Name = userId, Password = userId, UserType = UserType.Free, HighestUserType = UserType.Free };
                var characterBase = new CharacterBase
                {
                    Id = veteran[0], Name = veteran[1], Level = int.Parse(veteran[2]), IsPlayerCharacter = true, PlayerCharacterId = veteran[0], Side = 1,
                    Strength = 10, Intelligence = 10, Sense = 10, Dexterity = 10, Agility = 10, Constitution = 10, Age = 1, Sex = true,
                    FaceImage = "https://www.game-host.example/image/character/YoungM0.png", IsSharable = true, AI = ai.AI, AIReaction = ai.AIReaction,
                };
                characterBase.PlayerCharacter = new PlayerCharacter
                {
                    Id = characterBase.Id, UserId = userId, CharacterBase = characterBase, HomePoint = HomePointUrl, Money = 1000, Role = veteran[3], UsedCP = 100,
                    Devotedly = 50, Personality = 50, Movement = 50, Seriously = 50, Courtesy = 50, Sensibility = 50, LastLogin = DateTime.Now,
                };
                characterBase.CharacterClass = new ObservableCollection<CharacterClass>
                {
                    new CharacterClass { Id = Guid.NewGuid().ToString(), ClassId = mainClass.Id, CharacterBaseId = characterBase.Id, Class = mainClass, IsEnabled = true, IsMainClass = true, Level = 1 },
                };
                characterBase.CharacterSkill = new ObservableCollection<CharacterSkill>();
                characterBase.CharacterItem = new ObservableCollection<CharacterItem>();
                foreach (var itemId in new[] { "potion", "potion", "herb", "wooden-shield" })
                {
                    characterBase.CharacterItem.Add(new CharacterItem { Id = Guid.NewGuid().ToString(), BaseItem = itemId, Item = Items[itemId], OwnerId = characterBase.Id });
                }
                Characters[characterBase.Id] = new Character { Id = characterBase.Id, CharacterBase = characterBase };
            }
        }
    }
}
