/*
 * Broadcasts a skill level-up. EffectData is stored only as the string EffectDataSerialized. The
 * property serializes on set and deserializes on every get.
 */
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Utility;
using System;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// スキルレベルアップ時の通知
    /// </summary>
    public class SkillLevelUpMessage : BroadcastMessageBase
    {
        [DataMember]
        public string CharacterSkillId { get; set; }

        /// <summary>
        /// <Note>DataMemberの中にDataMember属性を付けているクラスを入れるとNetDataContract serializerで正しくシリアライズされないため、別で定義する</Note>
        /// </summary>
        public EffectData EffectData
        {
            get
            {
                // Only the string is kept, so changes to a returned EffectData are lost unless it
                // is assigned back.
                return SerializeUtility.Deserialize<EffectData>(this.EffectDataSerialized);
            }
            set
            {
                this.EffectDataSerialized = SerializeUtility.Serialize<EffectData>(value);
            }
        }

        [DataMember]
        public String EffectDataSerialized { get; set; }
    }
}
