// Part of the game-server stand-in (see Program.cs): a player character's level sync (LevelSyncMessage) to one of its
// check points, kept in the run's state and told to it and its party.
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// a level sync to a check point the character has reached (its used CP, Level.GetAvailableCheckPoints), or its
        /// end (level 0): the character keeps the level and the source of its statuses and skills there (the stand-in
        /// keeps no history of a character's growth: its present ones), and it and its party are told
        /// </summary>
        private object HandleLevelSync(Character character, Board board, LevelSyncMessage message)
        {
            var characterBase = character.CharacterBase;
            if (message.Level != 0 && !Level.GetAvailableCheckPoints(characterBase).Contains(message.Level))
            {
                return null;
            }
            character.ActualLevel = message.Level;
            character.CharacterSource = message.Level == 0 ? null : new CharacterSource
            {
                CharacterBase = new CharacterBase
                {
                    Id = characterBase.Id, Name = characterBase.Name, Level = message.Level, Strength = characterBase.Strength, Intelligence = characterBase.Intelligence,
                    Sense = characterBase.Sense, Dexterity = characterBase.Dexterity, Agility = characterBase.Agility, Constitution = characterBase.Constitution,
                },
                CharacterSkills = characterBase.CharacterSkill.ToList(),
            };
            message.CharacterSource = character.Source;
            message.FromCharacterId = character.Id;
            message.BoardId = board == null ? null : board.Id;
            foreach (var member in character.Party == null ? new[] { character.Id } : character.Party.Character.Select(p => p.Id).ToArray())
            {
                Push(member, message);
            }
            return null;
        }
    }
}
