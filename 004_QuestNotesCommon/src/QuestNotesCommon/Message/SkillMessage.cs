/*
 * Broadcasts skill events. The consumer acts only on Get: it drops the skill from the
 * character-skill container and loads it again. On the dispatcher, it then replaces the target
 * character's existing entry for the same skill with the fresh one and refreshes the revision. The
 * skill message is shown only if the character shares a party with the local character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// スキル通知
    /// </summary>
    public class SkillMessage : BroadcastMessageBase
    {
        [DataMember]
        [ValueLength(50)]
        public string SkillId { get; set; }

        [ValueLength(50)]
        [DataMember]
        public string TargetCharacterId { get; set; }

        [DataMember]
        public SkillMessageType Type { get; set; }
    }

    [ConsumerType(typeof(SkillMessage))]
    public class SkillMessageConsumer : MessageConsumerBase<SkillMessage>
    {
        public override void Invoke()
        {
            // スキル習得通知
            if (this.Message.Type == SkillMessageType.Get)
            {
                // Other SkillMessageType values are ignored.
                this.GetSkillAsync();
            }
        }

        private void GetSkillAsync()
        {
            // Deleting first makes GetOrLoadAsync load the skill instead of returning the stored
            // entry.
            DataContainerManager.CharacterSkillContainer.Delete(this.Message.SkillId);

            DataContainerManager.CharacterSkillContainer.GetOrLoadAsync(this.Message.SkillId).ContinueWithOnDispatcher(t =>
            {
                var skill = t.Result;
                // A skill that fails to load, or an unknown target character, ends the update
                // without changes.
                if (skill != null)
                {
                    var character = DataContainerManager.CharacterContainer.Get(this.Message.TargetCharacterId);
                    if (character != null)
                    {
                        // 習得済クラススキルを削除（更新日時を取りたくないので、あえて削除）
                        var removeItem = character.CharacterBase.CharacterSkill.Where(p2 => p2.Skill.Id == skill.Skill.Id).FirstOrDefault();
                        if (removeItem != null)
                        {
                            character.CharacterBase.CharacterSkill.Remove(removeItem);
                        }

                        // IsTempDelete is reset before adding, so the fresh entry is not marked
                        // for deletion.
                        skill.IsTempDelete = false;
                        character.CharacterBase.CharacterSkill.Add(skill);
                        character.RefreshRevision();
                        
                        // Everyone updates the character data, but only party members of the local
                        // character see the message.
                        if (character.IsSamePartyWith(UserDataManager.Character.Id))
                        {
                            character.SkillList.ShowMessage(false, skill);
                        }
                    }
                }
            });
        }
    }
}
