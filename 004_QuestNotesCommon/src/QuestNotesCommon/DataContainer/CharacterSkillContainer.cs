/*
 * Caches character skills, building them on the fly from the current scenario's skills and
 * otherwise loading them from the server. Set links each stored character skill to a shared Skill
 * object from SkillContainer. When only the skill's id is known, Set loads that skill first.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Utility.DefaultFactory;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class CharacterSkillContainer : DataContainerBase<CharacterSkill>
    {
        /// <summary>
        /// 与えられたIDのキャラクタースキルを取得した返します。取得できない場合はnullを返します
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override CharacterSkill Get(string id)
        {
            // Scenario skills take priority over the cache. A match is wrapped in a new level 1
            // CharacterSkill whose Id and LocalSourceId both equal the id; this object is built
            // fresh on every call and never cached.
            if (!String.IsNullOrEmpty(id) && UserDataManager.ScenarioData != null)
            {
                var localSkill = UserDataManager.ScenarioData.Skills.Find(id);
                if (localSkill != null)
                    return new CharacterSkill
                    {
                        Id = id,
                        Skill = localSkill,
                        LocalSourceId = id,
                        Level = 1
                    };
            }
            return base.Get(id);
        }

        /// <summary>
        /// 与えられたIDのキャラクタースキルのタスクを取得します。
        /// </summary>
        /// <param name="id"></param>
        /// <returns>キャラクタースキル</returns>
        public override Task<CharacterSkill> GetOrLoadAsync(string id)
        {
            CharacterSkill characterSkill = this.Get(id);

            if (characterSkill != null)
                return characterSkill.AsTask();

            // Unlike most containers, this goes straight to the server with no local database
            // lookup, while Load still merges concurrent requests for the same id.
            return this.Load(id, () => UserDataManager.QuestNotesClient.GetCharacterSkillTaskAsync(id));
        }

        /// <summary>
        /// Returns a completed task holding the stored value or, when only SkillId is known, a task
        /// that finishes after that skill is loaded and the value is stored.
        /// </summary>
        public override Task<CharacterSkill> Set(CharacterSkill value)
        {
            //登録しない場合
            if (value == null)
                return value.AsTask();

            // The back-reference to the owning character is dropped before the value is cached.
            value.CharacterBase = null;
            //スキルが付属されていた場合は、スキルも登録する
            if (value.Skill != null)
            {
                //既存データを取得する
                var skill = DataContainerManager.SkillContainer.Get(value.Skill.Id);
                // An existing Skill is reused so that character skills share one object;
                // SkillContainer.Get also checks scenario skills first.
                if (skill != null)
                    value.Skill = skill;
                else
                    DataContainerManager.SkillContainer.Set(value.Skill);
            }
            else
            {
                //スキルオブジェクトが存在しない場合
                var skillId = value.SkillId;
                if (!String.IsNullOrEmpty(skillId))
                {
                    // This path stores the value inside the continuation and returns early, so the
                    // IsLocal step below does not run for it. A load that returns null leaves an
                    // empty Skill.
                    return DataContainerManager.SkillContainer
                        .GetOrLoadAsync(skillId)
                        .ContinueWithHandled(p =>
                        {
                            value.Skill = p.Result;
                            if (value.Skill == null)
                                value.Skill = new Skill();
                            value.EffectList.Inflate();
                            this.Add(value);
                            return value;
                        });
                }
                else
                    value.Skill = new Skill();
            }

            //ローカルキャラの場合は、ローカル情報に合わせる
            if (value.IsLocal)
            {
                // For a local skill, the Skill is looked up again by LocalSourceId, replacing
                // whatever was set above; a miss gives an empty Skill.
                value.Skill = DataContainerManager.SkillContainer.Get(value.LocalSourceId);
                if (value.Skill == null)
                    value.Skill = new Skill();
            }

            value.EffectList.Inflate();
            Add(value);

            return value.AsTask();
        }
    }
}
