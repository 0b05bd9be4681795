/*
 * Defines a conditional branch command and its BranchData entries. Each BranchData pairs a
 * TriggerBase condition with the event ID to run when that condition holds. BranchCommand keeps an
 * ordered list of these plus FalseEventId for when none matches. BranchCommandCommandConsumer
 * checks the entries in list order and runs the first match.
 */
using Bridge;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Trigger;
using System.Collections.Generic;
using System.Linq;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 条件分岐を行うコマンドクラス。
    /// </summary>
    [Header("条件分岐")]
    [Category("基本")]
    [Description("条件によりコマンドを分岐させます。")]
    [RequiredAPI("個人イベントの場合は除きます。")]
    [Shared("個人イベントの場合は除きます。")]
    public class BranchCommand : CommandBase
    {
        /// <summary>
        /// The invoke type is None, unlike the OwnWithQuest commands.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.None;
            }
        }

        [Description("分岐させるための条件")]
        [Header("分岐")]
        public List<BranchData> Branchs { get; set; }

        /// <summary>
        /// 偽文に分岐するか
        /// </summary>
        [Description("条件が満たされない場合の分岐を作るかどうかを設定します。")]
        [Header("偽文に分岐")]
        public bool IsFalseEventNodeEnabled { get; set; }

        /// <summary>
        /// 偽文を実行した際のイベントID
        /// </summary>
        public string FalseEventId { get; set; }

        /// <summary>
        /// Starts with an empty branch list and the false branch off; FalseEventId is left null.
        /// </summary>
        public BranchCommand()
            : base()
        {
            Branchs = new List<BranchData>();
            IsFalseEventNodeEnabled = false;
        }

        /// <summary>
        /// 表記の文字列を返します。
        /// </summary>
        /// <returns>表記の文字列。</returns>
        public override string ToString()
        {
            // The listing shows only the first branch's trigger text. An empty list shows just
            // "[name]".
            var item = Branchs.FirstOrDefault();
            if (item != null)
            {
                var text = item.ToString();
                return string.Format("[{0}] {1}", Name, text);
            }

            return string.Format("[{0}]", Name);
        }
    }

    /// <summary>
    /// 分岐のデータ
    /// </summary>
    [Reflectable(Inherits = true)]
    public class BranchData
    {
        /// <summary>
        /// 分岐条件
        /// </summary>
        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// 分岐条件に合致したときのイベントID
        /// </summary>
        public string EventId { get; set; }

        public override string ToString()
        {
            // A branch with no trigger shows as an empty string.
            if (Trigger != null)
            {
                return Trigger.ToString();
            }
            return "";
        }

        /// <summary>
        /// 条件を満たすかどうかを確認する。
        /// </summary>
        public bool IsTriggered(Character character, EventInvoker invoker)
        {
            // A branch without a trigger never matches. Otherwise the trigger is given a new
            // TriggerContext built from the character, with the invoker attached.
            if (Trigger != null)
            {
                return Trigger.IsTriggered(new TriggerContext(character) { Invoker = invoker });
            }
            else
            {
                return false;
            }
        }
    }
}
