/*
 * Severity levels for command log entries, from Error down to Info.
 */
namespace QuestNotesCommon.Utility
{
    public enum CommandLogType
    {
        Error,
        Warn,
        Info,
    }
}
