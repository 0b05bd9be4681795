/*
 * Holds the acting Character, the action data and target action data, an EventInvoker and the
 * EffectData as one settable IContext; nothing here checks or fills them.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Effect;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Variable
{
    public class EffectContext : IContext
    {
        public Character Actor { get; set; }
        public IActionData TargetActionData { get; set; }
        public IActionData ActionData { get; set; }
        public EventInvoker Invoker { get; set; }
        public EffectData EffectData { get; set; }
    }
}
