/*
 * Kinds of user report, bug or feedback. Bug is the default, 0.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Service
{
    public enum ReportType
    {
        Bug,
        Feedback
    }
}
