/*
 * Repeats an event as a While, For or Foreach loop. Each time the invoker reaches the loop, Run
 * picks the next step: either the body event with an argument, or null to leave the loop.
 * LoopCommandContext keeps the pass count and the Foreach snapshot between those visits. When
 * progress must be reported, steps are also sent as "id?arg=value" strings, and CallNext splits
 * such strings back into an event ID and an argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Command
{
    [Category("基本")]
    [Header("繰り返し処理")]
    [Description("繰り返し処理を行います。")]
    [Shared("個人イベントの場合は除きます。")]
    [RequiredAPI("個人イベントの場合は除きます。")]
    public class LoopCommand : CommandBase
    {
        [Description("繰り返し処理の種類をを選択します。")]
        [Header("タイプ")]
        public LoopType Type { get; set; }

        [Header("変数ID")]
        [Description("繰り返し処理に利用する変数のIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId VariableId { get; set; }

        [Header("条件")]
        [Description("条件とするトリガーを設定します。")]
        public TriggerBase Trigger { get; set; }

        [Header("値")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("繰り返し処理に利用する値を指定します。")]
        public VariableProperty<int> Value { get; set; }

        public string EventId { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public LoopCommand()
            : base()
        {
            EventId = "";
            Type = LoopType.While;
            VariableId = "";
            // The default Value of 1 gives a For loop exactly one pass.
            Value = 1;
        }

        public override string ToString()
        {
            if (Type == LoopType.While)
            {
                if (Trigger != null)
                {
                    return string.Format("[{0}]{1}", Name, Trigger.ToString());
                }
                else
                {
                    return string.Format("[{0}]", Name);
                }
            }
            else if (Type == LoopType.For)
            {
                return string.Format("[{0}]{1}回", Name, Value);
            }
            else
            {
                return string.Format("[{0}]配列変数:{1}の要素", Name, VariableId);
            }
        }
    }

    public class LoopCommandContext : CommandContextBase
    {
        /// <summary>
        /// 反復子インデックスを取得または設定します。
        /// </summary>
        public int IteratorIndex { get; set; }

        /// <summary>
        /// A snapshot of the collection variable taken on the first Foreach pass. Later passes read
        /// this list, not the variable.
        /// </summary>
        public List<string> ForeachArguments { get; set; }
    }

    [Dependency.ConsumerType(typeof(LoopCommand))]
    public class LoopCommandConsumer : ParentCommandConsumerBase<LoopCommand, LoopCommandContext>
    {
        private const string ArgumentText = "?arg=";

        /// <summary>
        /// Steps Invoker.Index back by one before starting a body event. A null or empty id, which
        /// ends the loop, leaves the index as it is.
        /// </summary>
        protected override void InvokeEvent(string id, string argument = null)
        {
            if (!string.IsNullOrEmpty(id))
            {
                Invoker.Index--;
            }
                
            base.InvokeEvent(id, argument);
        }

        public override void CallNext(EventProgress progress)
        {
            // 自キャラクターからの通知時は破棄
            if (progress.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }

            var nextId = progress.Value;
            if (!string.IsNullOrEmpty(nextId)
                && nextId.Contains(ArgumentText))
            {
                // For "evt1?arg=3", IndexOf gives 4. Removing the first 9 characters yields the
                // argument "3", and removing from index 4 onward yields the event ID "evt1". Only
                // the first "?arg=" counts.
                var nextArgument = nextId.Remove(0, nextId.IndexOf(ArgumentText) + ArgumentText.Length);
                var nextEventId = nextId.Remove(nextId.IndexOf(ArgumentText));
                InvokeEvent(nextEventId, nextArgument);
            }
            else
            {
                InvokeEvent(nextId);
            }
        }

        public override void InvokeEventOrServiceNotice(string id, string argument = null)
        {
            // The step is sent only when progress must be reported, but it is always run locally
            // afterwards.
            if (Invoker.IsRequireProgressNotify(false))
            {
                var sendId = id;
                if (!string.IsNullOrEmpty(argument))
                {
                    sendId = sendId + ArgumentText + argument;
                }

                SendGoNextMessage(sendId);
            }

            InvokeEvent(id, argument);
        }

        public override System.Threading.Tasks.Task<bool> Invoke(EventInvoker eventInvoker)
        {
            base.Invoke(eventInvoker);

            Run(eventInvoker);

            return TaskSource.Task;
        }
        
        private void Run(EventInvoker eventInvoker)
        {
            if (eventInvoker.IsInNotifyRole())
            {
                if (Command.Type == LoopType.While)
                {
                    InvokeWhile(eventInvoker);
                }
                if (Command.Type == LoopType.Foreach)
                {
                    Context.IteratorIndex++;
                    InvokerForeach(eventInvoker);
                }
                else if (Command.Type == LoopType.For)
                {
                    Context.IteratorIndex++;
                    InvokerFor(eventInvoker);
                }
            }
            
        }

        private void InvokerForeach(EventInvoker eventInvoker)
        {
            // Reading the collection only on pass 1 keeps the item order fixed for the whole loop.
            if (Context.IteratorIndex == 1)
            {
                Context.ForeachArguments = Command.VariableId.GetCollectionVariableValue(eventInvoker).ToList();
            }

            // With 3 items, passes 1 to 3 pass items 0 to 2 as the argument, and pass 4 sends null
            // to end the loop. An empty collection ends the loop on pass 1.
            if (Context.ForeachArguments.Count >= Context.IteratorIndex)
            {
                var argument = Context.ForeachArguments[Context.IteratorIndex - 1];
                InvokeEventOrServiceNotice(Command.EventId, argument);
            }
            else
            {
                InvokeEventOrServiceNotice(null);
            }
        }

        private void InvokerFor(EventInvoker eventInvoker)
        {
            // Value is re-read on every pass, so a variable count can change the number of passes
            // mid-loop.
            var value = Command.Value.GetActualValue(eventInvoker);
            // For a Value of 3, passes 1 to 3 send the arguments "0", "1" and "2", and pass 4 ends
            // the loop because 3 < 3 fails. A Value of zero or less ends the loop on the first
            // pass.
            if (Context.IteratorIndex - 1 < value)
            {
                InvokeEventOrServiceNotice(Command.EventId, (Context.IteratorIndex - 1).ToString());
            }
            else
            {
                InvokeEventOrServiceNotice(null);
            }
        }

        private void InvokeWhile(EventInvoker eventInvoker)
        {
            // Without a trigger, no step is issued at all.
            if (Command.Trigger != null)
            {
                var triggerContext = new TriggerContext(null);    // ここではキャラクターを特定しない
                triggerContext.Invoker = eventInvoker;

                if (Command.Trigger.IsTriggered(triggerContext))
                {
                    InvokeEventOrServiceNotice(Command.EventId);
                }
                else
                {
                    InvokeEventOrServiceNotice(null);
                }
            }
        }
    }
}
