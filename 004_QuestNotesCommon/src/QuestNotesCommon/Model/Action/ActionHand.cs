/*
 * Builds the lists of actions a character may choose from in each tactics mode, and tests whether
 * a listed action can apply. GetActions(mode) first checks the current user character and its
 * room, then hands off to one of three lazy iterators. Each iterator yields built-in actions or
 * reactions from DefaultActionFactory, followed by the character's matching skills in
 * CharacterUtility.OrderSkills order. Because the iterators use yield, skill availability is read
 * when the caller enumerates the result, not when GetActions is called.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;

namespace QuestNotesCommon.Model.Action
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    public class ActionHand
    {
        /// <summary>
        /// Character whose skill list and id feed every generated entry; set once at construction.
        /// </summary>
        Character _character;

        public ActionHand(Character character)
        {
            _character = character;
        }
        /// <summary>
        /// The check reads UserDataManager.Character, not _character: with no user character, or
        /// when its player character is in a Room, every mode yields an empty list. Modes other
        /// than Default, Action and Reaction also yield an empty list.
        /// </summary>
        public IEnumerable<ActionDataBase> GetActions(TacticsMode mode)
        {
            if (UserDataManager.Character == null) return new List<ActionDataBase>();
            var cb = UserDataManager.Character.CharacterBase;
            if (cb.PlayerCharacter.Room != null) return new List<ActionDataBase>();
            if (mode == TacticsMode.Default) return GetDefaults();

            if (mode == TacticsMode.Action) return GetActions();
            if (mode == TacticsMode.Reaction) return GetReactions();
            return new List<ActionDataBase>();
        }

        /// <summary>
        /// When a target action is given, at least one effect must accept it for the operating
        /// character; a null target skips that check. Either way the action must then pass
        /// IsValid().IsHit().
        /// </summary>
        public bool IsEffectalbe(ActionDataBase actionData, IActionData targetAction)
        {
            if (targetAction != null && !actionData.EffectList.Any(p => p.GetEffect().IsEffectable(UserDataManager.OperateContext.GetCharacter(), null, actionData, targetAction))) return false;
            if (!actionData.IsValid().IsHit()) return false;
            return true;
        }

        private IEnumerable<ActionDataBase> GetActions()
        {
            // Fixed order: Move, Attack, Wait, Action, then Action-timed skills that are available
            // and not blocked by IsForbittenUseSkill.
            yield return DefaultActionFactory.CreateActionData(ActionType.Move, _character);
            yield return DefaultActionFactory.CreateActionData(ActionType.Attack, _character);
            yield return DefaultActionFactory.CreateActionData(ActionType.Wait, _character);
            yield return DefaultActionFactory.CreateActionData(ActionType.Action, _character);
            var skills = _character.SkillList.List.Where(p => p.Skill.SkillTimingType == SkillTimingType.Action && p.IsAvailable() && !_character.IsForbittenUseSkill(p.Skill.Id));
            foreach (var s in CharacterUtility.OrderSkills(skills))
            {
                yield return s.CreateActionData(_character.Id, true, false);
            }
        }
        private IEnumerable<ActionDataBase> GetReactions()
        {

            // Block, Dodge and Resist come first, then Reaction-timed skills filtered the same way
            // as in the action list.
            yield return DefaultActionFactory.CreateReacionData(ReactionType.Block, _character);
            yield return DefaultActionFactory.CreateReacionData(ReactionType.Dodge, _character);
            yield return DefaultActionFactory.CreateReacionData(ReactionType.Resist, _character);
            var skills = _character.SkillList.List.Where(p => p.Skill.SkillTimingType == SkillTimingType.Reaction && p.IsAvailable() && !_character.IsForbittenUseSkill(p.Skill.Id));
            foreach (var s in CharacterUtility.OrderSkills(skills))
            {
                yield return s.CreateActionData(_character.Id, true, true);
            }
        }

        /// <summary>
        /// Default mode offers only Attack plus available Action-timed skills; this filter has no
        /// IsForbittenUseSkill check.
        /// </summary>
        private IEnumerable<ActionDataBase> GetDefaults()
        {
            yield return DefaultActionFactory.CreateActionData(ActionType.Attack, _character);
            var skills = _character.SkillList.List.Where(p => p.Skill.SkillTimingType == SkillTimingType.Action && p.IsAvailable());
            foreach (var s in CharacterUtility.OrderSkills(skills))
            {
                yield return s.CreateActionData(_character.Id, true, false);
            }

        }
    }
}
