/*
 * Plain data holder pairing a variable id with a response id and an optional success flag, marked
 * Reflectable so reflection can reach its properties.
 */
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    [Reflectable]
    public class VariableCallNext
    {
        public string VariableId { get; set; }
        public string ResponseId { get; set; }

        /// <summary>
        /// Nullable, so it has three states: true, false or not set.
        /// </summary>
        public bool? IsSuccess { get; set; }

    }
}
