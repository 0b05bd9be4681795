/*
 * Data-only message carrying a NavigateSpecialType for a special area-change instruction. ToString
 * joins the prefix and the type with no separator, followed by a trailing space.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// エリア移動の特殊指示通知
    /// </summary>
    public class NavigateSpecialMessage : MessageBase
    {
        [DataMember]
        public NavigateSpecialType Type { get; set; }

        public override string ToString()
        {
            return "Return" + this.Type + " ";
        }
    }
}
