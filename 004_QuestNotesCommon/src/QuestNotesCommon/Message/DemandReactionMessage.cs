/*
 * Callback payload asking another client to run reactions. DemandReactionMessageConsumer passes
 * ActionDatas and Step to ActionManager.DemandReaction.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Message
{
    public class DemandReactionMessage : CallbackMessageBase
    {
        [DataMember]
        public ActionData[] ActionDatas { get; set; }

        [DataMember]
        public Int32 Step { get; set; }

        [DataMember]
        public String TargetCharacter { get; set; }
    }
}
