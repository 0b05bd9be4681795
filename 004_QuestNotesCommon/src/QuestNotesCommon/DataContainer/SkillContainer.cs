/*
 * Caches skills, preferring the current scenario's skills, then cached ones, then the local
 * database and the server. Set persists a skill with a non-empty id, inflates its effect list and
 * clears its CharacterSkill link before caching it.
 */
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.DataContainer
{
    public class SkillContainer : DataContainerBase<Skill>
    {
        /// <summary>
        /// 与えられたIDのスキルを取得し返します。取得できない場合はnullを返します。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Skill Get(string id)
        {
            if (String.IsNullOrEmpty(id))
                return null;

            if (UserDataManager.ScenarioData != null)
            {
                // A scenario skill is returned directly and never cached, so it also takes
                // priority over a cached skill with the same id.
                var localSkill = UserDataManager.ScenarioData.Skills.Find(id);
                if (localSkill != null)
                    return localSkill;
            }
            return base.Get(id);
        }

        /// <summary>
        /// 与えられたIDのスキルのタスクを取得します。
        /// </summary>
        /// <param name="id"></param>
        /// <returns>スキル</returns>
        public override Task<Skill> GetOrLoadAsync(string id)
        {
            Skill skill = this.Get(id);

            if (skill != null)
                return skill.AsTask();

            // Load merges concurrent requests, and LoadOrRequest calls the server only when the
            // local database returns nothing.
            return this.Load(id, () => LoadOrRequest(id, () => UserDataManager.QuestNotesClient.GetSkillTaskAsync(id)));
        }

        public override Task<Skill> Set(Skill value)
        {
            // Empty ids are neither persisted nor cached, but the value is still returned.
            if (!String.IsNullOrEmpty(value.Id))
            {
                UserDataManager
                    .LocalDatabaseManager
                    .Set<Skill>(value.Id, value);
                value.EffectList.Inflate();
                //SkillにキャラクタースキルIDを持たせない
                value.CharacterSkill = null;
                this.Add(value);
            }
            return value.AsTask();
        }
    }

}
