/*
 * Groups, in one settable object, the character acting, an event invoker, and two separate
 * action-data slots: the targeted action and the current action.
 */
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Interface
{
    public interface IContext
    {
        Character Actor { get; set; }
        EventInvoker Invoker { get; set; }
        IActionData TargetActionData { get; set; }
        IActionData ActionData { get; set; }
    }
}
