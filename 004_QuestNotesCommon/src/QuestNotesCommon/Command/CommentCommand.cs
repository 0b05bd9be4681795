/*
 * Lets an event carry a note that is only logged. CommentCommand stores text shown as "//" plus
 * the content and reports CommandInvokeType.None. Its consumer queues Run on the dispatcher, and
 * Run writes the text to the log view only when the current character is a master.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コメント
    /// </summary>
    [Description("イベントの注釈を残しておくことができます。（このコマンドは動作をしません）")]
    [Header("コメント")]
    [Category("その他")]
    public class CommentCommand : CommandBase
    {
        /// <summary>
        /// コメントの内容が入る
        /// </summary>
        [CommandControlMember(CommandControlMemberType.None)]
        [Header("内容")]
        [Description("注釈のメッセージを入力します。")]
        public string Content { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.None;
            }
        }

        public CommentCommand()
            : base()
        {
            // An empty default makes ToString show just "//".
            this.Content = "";
        }

        public override string ToString()
        {
            return string.Format("//{0}", this.Content);
        }


    }

    [ConsumerType(typeof(CommentCommand))]
    public class CommentCommandConsumer : CommandConsumerBase<CommentCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            // base.Invoke stores the invoker before Run is queued.
            base.Invoke(eventInvoker);
            UserDataManager.AsyncContext.DispatcherBeginInvoke(this.Run, eventInvoker);

            return null;
        }

        protected void Run(EventInvoker eventInvoker)
        {
            // Characters that are not masters see nothing from this command.
            if (UserDataManager.Character.CharacterBase.IsMaster())
            {
                UserDataManager.MainView.LogView.AddMessage(this.Command.Content);
            }
        }
    }
}
