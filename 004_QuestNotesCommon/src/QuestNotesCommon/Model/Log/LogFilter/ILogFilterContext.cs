/*
 * Supplies what a log filter sees for one message: its fragments, sending character, text content
 * and ChatMessageType.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using System;

namespace QuestNotesCommon.Model.Log.LogFilter
{
    using Character = QuestNotesCommon.Model.Entity.Character;
    public interface ILogFilterContext
    {
        FragmentCollection Fragments { get; }

        Character Character { get; }

        string Content { get; }

        ChatMessageType Type { get; }

        /// <summary>
        /// DetailData is the only settable member, so a filter can attach detail data while the
        /// others stay read-only here.
        /// </summary>
        IDetailData DetailData { get; set; }
    }
}
