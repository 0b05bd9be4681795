/*
 * An invite message with no members beyond those of InviteMessageBase.
 */
namespace QuestNotesCommon.Message
{
    public class AcceptMessage : InviteMessageBase
    {
    }
}
