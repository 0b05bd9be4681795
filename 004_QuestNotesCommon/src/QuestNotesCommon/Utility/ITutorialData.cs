/*
 * Lets a data type report its tutorial kind, or null when it has none.
 */
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Utility
{
    public interface ITutorialData
    {
        TutorialType? GetTutorial();
    }
}
