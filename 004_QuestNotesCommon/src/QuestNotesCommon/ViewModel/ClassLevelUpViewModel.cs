/*
 * Loads the skills of a class that the character has not learned yet. It asks the OData service
 * for every skill whose RequireClass equals the class ID, then drops each skill whose Id appears
 * as a SkillId in the character base's CharacterSkill list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Service;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// クラスのレベルアップで習得するスキルを選ぶビューモデルです。
    /// </summary>
    public class ClassLevelUpViewModel
    {
        /// <summary>
        /// クラスで習得できるスキルのうち、まだ習得していないものを読み込みます。
        /// </summary>
        /// <param name="characterClass">レベルアップするクラス</param>
        public Task<List<Skill>> Load(CharacterClass characterClass)
        {
            // The loaded Class navigation is used when present; otherwise the ClassId key gives
            // the same ID.
            var classId = characterClass.Class != null ? characterClass.Class.Id : characterClass.ClassId;
            // When the class entry has no character base attached, the signed-in user's character
            // base is used.
            var characterBase = characterClass.CharacterBase ?? UserDataManager.Character.CharacterBase;

            return ODataClientFactory.Create().For<Skill>()
                .FilterDeepEqual("RequireClass", classId)
                .Load()
                .ContinueWithHandled(p => p.Result
                    .Where(skill => !characterBase.CharacterSkill.Any(owned => owned.SkillId == skill.Id))
                    .ToList());
        }
    }
}
