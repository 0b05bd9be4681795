/*
 * Board event ignition whose trigger type starts as Enter when an instance is created.
 */
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Event
{
    public class BoardEventIgnition : EventIgnition<BoardEventIgnitionType>
    {
        public BoardEventIgnition()
        {
            IgnitionType = BoardEventIgnitionType.Enter;
        }
    }
}
