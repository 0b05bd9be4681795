/*
 * Grants a character a skill, looked up by ID, as a passive effect. SetEffect reads the ID from
 * EffectData.Value, skipping "0", and DataReflect writes it back. SetRevision starts an
 * asynchronous skill load. A continuation on the dispatcher then adds the skill to the character's
 * skill list, flagged as temporary, and applies passive skills' effects to the character's
 * revision data. Run does nothing, and both ToString overloads show a loading placeholder until
 * the load task has completed.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using System.Collections.Generic;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// スキル取得
    /// </summary>
    [Header("スキル取得")]
    [Description("スキルを取得します。")]
    public class GetSkillEffect : EffectBase, IRevisionEffect
    {
        /// <summary>
        /// 使用タイミング
        /// </summary>
        public override EditableTimingType EditableTimingType
        {
            // Reported as passive; GetChainedEditableTimingType returns None, so nothing chains
            // off this effect.
            get { return EditableTimingType.Passive; }
        }

        /// <summary>
        /// スキル
        /// </summary>
        [Header("スキルID")]
        [Description("取得するスキルのIDを設定します。")]
        public string Value { get; set; }
        
        /// <summary>
        /// 効果値到達時に呼び出されます。
        /// </summary>
        protected override void SetEffect()
        {
            // "0" counts as no value and leaves the current Value in place; any other string,
            // including empty or null, replaces it.
            if (EffectData.Value != "0") this.Value = EffectData.Value;
            base.SetEffect();
        }

        /// <summary>
        /// EffectDataに反映します。
        /// </summary>
        public override void DataReflect()
        {
            // Written unconditionally, so a null Value is stored as-is, and SetEffect copies it
            // back later because null is not "0".
            this.EffectData.Value = this.Value;
            base.DataReflect();
        }

        /// <summary>
        /// 効果を反映させます。
        /// </summary>
        /// <param name="characterSkill"></param>
        /// <param name="character"></param>
        private void ApplyEffect(CharacterSkill characterSkill, Character character)
        {
            //効果を反映
            List<EffectData> applyEffects = characterSkill.EffectListTotal.CloneList();
            // The cloned list, not the skill's own EffectListTotal, goes to both calls. Support
            // effects are applied to it first, so the revision step receives the adjusted list.
            EffectUtility.ApplySupportEffect(applyEffects, character);
            character.RevisionData.ApplyRevisionEffect(applyEffects, character);
        }

        /// <summary>
        /// スキルを追加
        /// </summary>
        /// <param name="character"></param>
        /// <param name="skillId"></param>
        private void AddCharacterSkill(Character character, string skillId)
        {
            //取得したスキルをスキルリストに一時的に追加
            if (UserDataManager.QuestNotesClient != null)
            {
                // GetOrLoadAsync may return a task that is already complete or still pending. The
                // continuation below runs on the dispatcher in either case. Without a client,
                // nothing is added.
                var skillTask = DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(skillId);
                skillTask.ContinueWithOnDispatcher((task) =>
                {
                    //スキルが存在する場合
                    if (task.Result != null)
                    {
                        //スキルリストの途中で削除すると落ちるのでチェックしておく
                        if (character != null)
                        {
                            // Skips the add when a skill with this ID is already listed, so
                            // repeated SetRevision calls with the same Value do not duplicate it.
                            if (character.SkillList.List.Find(skillId) == null)
                            {
                                var skill = skillTask.Result;
                                // Marks the skill as one granted by this effect rather than
                                // learned.
                                skill.IsTempByEffect = true;
                                character.SkillList.List.Add(skill);
                                // Only passive skills apply their effects immediately; skills with
                                // other timings are only added to the list.
                                if (skill.Skill.SkillTimingType == SkillTimingType.Passive)
                                {
                                    ApplyEffect(skill, character);
                                }
                            }
                        }
                    }
                });
            }
        }
        
        /// <summary>
        /// 補正を設定します。
        /// </summary>
        /// <param name="character"></param>
        /// <param name="revisionData"></param>
        public void SetRevision(Character character, RevisionData revisionData)
        {
            // revisionData is not used. Because the add happens in a continuation, the skill may
            // not be in the list yet when this call returns.
            this.AddCharacterSkill(character, Value);
        }

        /// <summary>
        /// 効果を実行します。
        /// </summary>
        /// <param name="currentData"></param>
        /// <param name="actionData"></param>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {

        }

        /// <summary>
        /// 表示用の文字列を返します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Calling this also starts the load, so an early call returns the placeholder and a
            // later call can show the name. A completed task with a null result also yields the
            // placeholder.
            var skillTask = DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(this.Value);
            if (skillTask.IsCompleted)
            {
                var skill = skillTask.Result;
                if (skill != null)
                {
                    return string.Format("スキル[{0}]を取得する。", skill.Name);
                }
            }
            return "スキル[(Loading...)]を取得する。";
        }

        /// <summary>
        /// 表示用の文字列を返します。
        /// isContinue : 次の処理が自分以外である事を示す。
        /// </summary>
        /// <returns></returns>
        public override string ToString(bool isContinue)
        {
            // Same flow as ToString(), but the skill is shown through ToLinkString instead of its
            // plain name.
            var skillTask = DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(this.Value);
            if (skillTask.IsCompleted)
            {
                var skill = skillTask.Result;
                if(skill!=null)
                {
                    return string.Format("スキル[{0}]を取得する。", skill.ToLinkString());
                }
            }
            return "スキル[(Loading...)]を取得する。";

        }

        /// <summary>
        /// 連鎖可能対象を指し示す文章を返します。
        /// </summary>
        /// <returns></returns>
        public override string GetChainedText()
        {
            // Empty, since no chained text applies to a skill grant.
            return "";
        }


        /// <summary>
        /// 連鎖可能タイミングを取得します。
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public override EditableTimingType GetChainedEditableTimingType(EditableTimingType current)
        {
            return EditableTimingType.None;
        }
    }


}
