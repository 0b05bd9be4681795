/*
 * Callback payload carrying a ResultData serialized as JSON. EffectMessageConsumer deserializes
 * SerializedData, passes IsAction or IsRound as one flag and forwards OperatorId to
 * ShowResultAsync.
 */
using System.Runtime.Serialization;

using QuestNotesCommon.Model;

namespace QuestNotesCommon.Message
{
    public class EffectMessage : CallbackMessageBase
    {
        [DataMember]
        public string SerializedData
        {
            get;
            set;
        }

        [DataMember]
        public bool IsAction
        {
            get;
            set;
        }

        [DataMember]
        public bool IsRound
        {
            get;
            set;
        }

        [DataMember]
        public string OperatorId
        {
            get;
            set;
        }
    }
}
