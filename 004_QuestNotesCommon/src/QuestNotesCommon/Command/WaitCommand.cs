/*
 * Pauses an event. WaitCommand holds an Interval in milliseconds, and its consumer resolves that
 * value when run and completes TaskSource only after the delay.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using System.Threading.Tasks;
using System;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
namespace QuestNotesCommon.Command
{
    [Description("イベントを一時的に停止させます。")]
    [Category("その他")]
    [Header("ウェイト")]
    public class WaitCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.None;
            }
        }

        [Description("イベントを停止する時間（ミリ秒）を設定します。")]
        [Header("インターバル")]
        [Required()]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Interval { get; set; }

        public WaitCommand()
        {
            // The default wait is 1000 ms, i.e. one second.
            this.Interval = 1000;
        }

        public override string ToString()
        {
            return string.Format("[{0}] インターバル:{1}", Name, Interval);
        }
    }

    [ConsumerType(typeof(WaitCommand))]
    public class WaitCommandConsumer : CommandConsumerBase<WaitCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);
            // Run is queued on the dispatcher rather than called here, so Invoke returns
            // TaskSource.Task at once and the caller awaits the delay through it.
            UserDataManager.AsyncContext.DispatcherBeginInvoke(Run, eventInvoker);
            return this.TaskSource.Task;
        }

        void Run(EventInvoker eventInvoker)
        {
            var interval = this.Command.Interval.GetActualValue(eventInvoker);
            // AtLeast(0) is applied to the resolved value before it is turned into a TimeSpan.
            interval = interval.AtLeast(0);
            // PassThrough ties the delay to TaskSource, the same task Invoke already handed out.
            UserDataManager.AsyncContext.Delay(TimeSpan.FromMilliseconds(interval)).PassThrough(this.TaskSource);
        }
    }
}
