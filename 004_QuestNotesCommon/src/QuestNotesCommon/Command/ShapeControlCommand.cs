/*
 * Defines a shape-control command with a colour setting and a consumer that does nothing beyond
 * the base invocation before completing at once with true.
 */
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.View;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    [Category("コントロール")]
    [Browsable(false)]
    [Description("図形コントロールを操作します。")]
    [Header("図形コントロールの操作")]
    public class ShapeControlCommand : ControlCommandBase
    {

        [Header("色")]
        [Description("文字の色を設定します。")]
        public string Color { get; set; }


        public override string ToString()
        {
            if (Type == ControlCommandType.Show)
                return String.Format("[{0}]　ID：{1} 操作:{2} ",
                Name, TargetId, Type.GetText());
            else
                return String.Format("[{0}]　ID：{1} 操作:{2}",
                Name, TargetId, Type.GetText());

        }

        /// <summary>
        /// Color starts as "#ff000000", so a new command has a value before any is assigned.
        /// </summary>
        public ShapeControlCommand()
        {
            this.Color = "#ff000000";
        }
    }


    [ConsumerType(typeof(ShapeControlCommand))]
    public class ShapeControlCommandConsumer : CommandConsumerBase<ShapeControlCommand>
    {
        public override Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            // SetResult completes at once, so the event moves on without waiting for anything.
            this.TaskSource.SetResult(true);

            return this.TaskSource.Task;
        }
    }
}
