/*
 * Defines an empty EventMessageBase on top of CallbackMessageBase, and EventInvokeMessage on top
 * of that. EventInvokeMessage is a serializable record of one event invocation: message and
 * invoker types, the event string, and target and invoker character ids marked ValueLength(50). It
 * also holds a context id, a background flag, an argument and a return value.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    public class EventMessageBase : CallbackMessageBase
    {
    }

    public class EventInvokeMessage : EventMessageBase
    {
        [DataMember]
        public EventInvokeMessageType InvokeMessageType { get; set; }

        [DataMember]
        public EventInvokerType InvokerType { get; set; }

        [DataMember]
        public String Event { get; set; }

        [DataMember]
        [ValueLength(50)]
        public String TargetCharacterId { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string InvokerCharacterId { get; set; }

        [DataMember]
        public String ContextId { get; set; }

        [DataMember]
        public Boolean IsBackground { get; set; }

        [DataMember]
        public String Argument { get; set; }

        [DataMember]
        public String Return { get; set; }

        /// <summary>
        /// Formats the runtime type name in brackets, then the target id, invoke type, sender id
        /// and event, for example [EventInvokeMessage] followed by those values.
        /// </summary>
        public override String ToString()
        {
            return String.Format("[{0}] {1} type: {2} from: {3} event: {4}", this.GetType().Name, this.TargetCharacterId, this.InvokeMessageType, this.FromCharacterId, this.Event);
        }
    }
}
