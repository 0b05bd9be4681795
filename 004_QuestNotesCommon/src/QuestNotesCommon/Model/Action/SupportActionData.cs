/*
 * Serializable data contract holding one settable string, the character skill id, for a support
 * action.
 */
using System;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Model.Action
{
    [DataContract]
    public class SupportActionData
    {
        [DataMember]
        public String CharacterSkillId
        {
            get;
            set;
        }
    }
}
