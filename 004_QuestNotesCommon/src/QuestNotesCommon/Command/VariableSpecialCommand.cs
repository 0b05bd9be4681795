/*
 * Defines a variable command whose value comes from a VariableSetterBase, plus the consumer bound
 * to it by ConsumerType. The consumer only supplies GetValue, so the rest of the variable handling
 * is left to VariableCommandConsumerBase.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using System;
namespace QuestNotesCommon.Command
{

    [Category("変数")]
    [Header("特殊変数の代入")]
    [Description("変数に特殊変数を代入します。")]
    public class VariableSpecialCommand : VariableCommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.None;
            }
        }

        [Description("代入方法を選択します。")]
        [Header("タイプ")]
        public VariableSetterBase Setter { get; set; }

        public VariableSpecialCommand()
        {
        }

        public override string ToString()
        {
            // Without a setter, the summary stops after the variable id.
            if (this.Setter != null)
            {
                return string.Format("[{0}] 変数:{1} = {2}", Name, VariableId, this.Setter.ToString());
            }

            return string.Format("[{0}] 変数:{1}", Name, VariableId);
        }

    }

    [ConsumerType(typeof(VariableSpecialCommand))]
    public class VariableSpecialCommandConsumer : VariableCommandConsumerBase<VariableSpecialCommand>
    {
        protected override System.Threading.Tasks.Task<string> GetValue(EventInvoker eventInvoker)
        {
            // No setter gives an already completed task holding an empty string.
            if (this.Command.Setter == null)
            {
                return TaskUtility.AsTask("");
            }
            // A referred setter yields its script text from ToScript() instead of being evaluated
            // against the event invoker.
            if (this.Command.Setter.IsRefered)
            {
                return TaskUtility.AsTask(this.Command.Setter.ToScript());
            }
            return this.Command.Setter.GetValueAsync(eventInvoker);
        }
    }
}
