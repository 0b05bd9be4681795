// Part of the game-server stand-in (see Program.cs): the character, item and skill panels' messages, kept in the run's
// state and told to the character and the others on its board: equipping (EquipMessage), using up an item (ItemMessage),
// the class level-up with the skill it teaches (ClassMessage, answered by SkillMessage), the skill level-up with its
// chosen effect (SkillLevelUpMessage), the character's data (CharacterDataMessage: licence, message, phrases...).
using System;
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;

namespace GameServer
{
    using Board = QuestNotesCommon.Model.Entity.Board;
    using Character = QuestNotesCommon.Model.Entity.Character;

    public partial class GameHub
    {
        /// <summary>
        /// pushes a message from a character to everyone on its board, itself included (or to itself alone)
        /// </summary>
        private void PushBoardAndSelf(Character character, Board board, CallbackMessageBase message)
        {
            message.FromCharacterId = character.Id;
            message.BoardId = board == null ? null : board.Id;
            foreach (var characterId in (board == null ? new List<string>() : board.CharacterIds).Concat(new[] { character.Id }).Distinct())
            {
                Push(characterId, message);
            }
        }

        /// <summary>
        /// the character puts on one of its items at a position, or takes it off (no item); everyone sees it
        /// </summary>
        private object HandleEquip(Character character, Board board, EquipMessage message)
        {
            var item = character.CharacterBase.CharacterItem.FirstOrDefault(p => p.Id == message.CharacterItemId);
            if (message.TargetCharacterId != character.Id || (message.CharacterItemId != null && (item == null || !item.CanEquip(message.EquipPosition))))
            {
                return null;
            }
            new Equipment(character.CharacterBase).Equip(message.CharacterItemId, message.EquipPosition);
            PushBoardAndSelf(character, board, message);
            return null;
        }

        /// <summary>
        /// a class level-up: one level of the class, up to its earned level, teaches one of the class's skills
        /// that the character lacks; the client learns the skill by a SkillMessage
        /// </summary>
        private object HandleClass(Character character, Board board, ClassMessage message)
        {
            var characterBase = character.CharacterBase;
            var characterClass = characterBase.CharacterClass.FirstOrDefault(p => message.Class != null && p.ClassId == message.Class.Id);
            Skill skill;
            if (message.Type != ClassMessageType.Up || characterClass == null || characterClass.Level >= CharacterClass.MaxLevel
                || message.SkillId == null || !_state.Skills.TryGetValue(message.SkillId, out skill) || skill.RequireClass != characterClass.ClassId
                || characterBase.CharacterSkill.Any(p => p.SkillId == skill.Id))
            {
                return null;
            }
            characterClass.Level++;
            characterClass.ActualLevel = Math.Max(characterClass.ActualLevel, characterClass.Level);
            var characterSkill = new CharacterSkill
            {
                Id = Guid.NewGuid().ToString(),
                CharacterBaseId = characterBase.Id,
                SkillId = skill.Id,
                Skill = skill,
                IsEnabled = true,
                Level = 1,
            };
            characterBase.CharacterSkill.Add(characterSkill);
            PushBoardAndSelf(character, board, new SkillMessage { Type = SkillMessageType.Get, SkillId = characterSkill.Id, TargetCharacterId = character.Id });
            return null;
        }

        /// <summary>
        /// a skill level-up: the skill gains a level and the chosen effect, for the rules' skill points (CP)
        /// </summary>
        private object HandleSkillLevelUp(Character character, Board board, SkillLevelUpMessage message)
        {
            var playerCharacter = character.CharacterBase.PlayerCharacter;
            var characterSkill = character.CharacterBase.CharacterSkill.FirstOrDefault(p => p.Id == message.CharacterSkillId);
            if (characterSkill == null || message.EffectData == null || playerCharacter.CP < SkillLevelUpData.RequreCP)
            {
                return null;
            }
            characterSkill.Level++;
            characterSkill.EffectListOwn.Add(message.EffectData);
            playerCharacter.CP -= SkillLevelUpData.RequreCP;
            PushBoardAndSelf(character, board, message);
            return null;
        }

        /// <summary>
        /// an item used up outside tactics leaves the character's items (kept aside while the use may be cancelled)
        /// </summary>
        private void HandleItemUse(Character character, ItemMessage message)
        {
            var items = character.CharacterBase.CharacterItem;
            var item = items.FirstOrDefault(p => p.Id == message.CharacterItemId);
            if (message.ItemMessageType == ItemMessageType.Use && item != null)
            {
                items.Remove(item);
                _state.UsedItems[item.Id] = item;
            }
            else if (message.ItemMessageType == ItemMessageType.UseCancel && item == null && _state.UsedItems.TryGetValue(message.CharacterItemId, out item))
            {
                items.Add(item);
                _state.UsedItems.Remove(item.Id);
            }
        }

        /// <summary>
        /// the character's own data, kept and told to the others on its board
        /// </summary>
        private object HandleCharacterData(Character character, Board board, CharacterDataMessage message)
        {
            var characterBase = character.CharacterBase;
            switch (message.Type)
            {
                case CharacterDataType.License:
                    characterBase.PlayerCharacter.License = message.Value;
                    break;
                case CharacterDataType.Message:
                    characterBase.Message = message.Value;
                    break;
                case CharacterDataType.Description:
                    characterBase.Description = message.Value;
                    break;
                case CharacterDataType.Phrase:
                    characterBase.PlayerCharacter.Phrase = message.Value;
                    break;
                case CharacterDataType.IsShareable:
                    characterBase.IsSharable = bool.Parse(message.Value);
                    break;
            }
            if (board != null)
            {
                PushBoard(board, character.Id, message);
            }
            return null;
        }
    }
}
