/*
 * Life-cycle states of a user report. NotReviewed is 0, the default.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Service
{
    public enum ReportStatus
    {
        NotReviewed,
        InProgress,
        RequireMoreInformation,
        RequireQuestFixed,
        Fixed,
        Delivered
    }
}
