/*
 * Takes CheckMessage notifications for one command, named by CommandId, and exposes a Task<bool>
 * that callers can await.
 */
using QuestNotesCommon.Message;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.Event
{
    public interface ICheckConsumer
    {
        Task<bool> Task { get; }

        void NotifyMessage(CheckMessage message);

        string CommandId { get; }
    }
}
