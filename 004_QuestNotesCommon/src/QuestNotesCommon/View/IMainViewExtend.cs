/*
 * Picks the log view for a broadcast type: Room goes to RoomView, and personal types go to the
 * talk view for the target character or otherwise to NotifyView. Every other type goes to LogView.
 */
using System.Linq;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.View
{
    public static class IMainViewExtend
    {
        // ReSharper disable once MethodOverloadWithOptionalParameter
        public static ILogView GetLogView(this IMainView mainView, BroadcastType type, string target = null)
        {
            if (type == BroadcastType.Room) return mainView.RoomView;

            if (type == BroadcastType.Personal || type == BroadcastType.PersonalGlobal)
            {
                // With target left null, only a talk view whose CharacterId is null can match.
                var talkView = mainView.TalkViews.Where(p => p.CharacterId == target).FirstOrDefault();
                if (talkView != null) return talkView;

                return mainView.NotifyView;
            }

            return mainView.LogView;
        }
    }
}
