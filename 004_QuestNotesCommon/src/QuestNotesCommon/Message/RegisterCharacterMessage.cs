/*
 * Data-only message carrying a CharacterBase, its skill ids and a class id for registering a
 * character.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// キャラクター登録通知
    /// </summary>
    public class RegisterCharacterMessage : MessageBase
    {
        [DataMember]
        public CharacterBase CharacterBase { get; set; }

        [DataMember]
        public List<string> SkillIds { get; set; }

        [DataMember]
        public string ClassId { get; set; }
    }
}
