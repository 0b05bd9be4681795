/*
 * Defines the quest state command, which carries the QuestState to apply. It is marked as needing
 * synced execution and uses the OwnWithQuest invoke type.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Message;

namespace QuestNotesCommon.Command
{
    [Header("クエストの操作")]
    [Description("クエストの完了、キャンセルを行います。")]
    [Category("基本")]
    [RequiredAPI]
    [Shared]
    public class QuestStateCommand : CommandBase, ISyncRequiredCommand
    {
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.OwnWithQuest; }
        }

        [Description("クエストクリアかクエストキャンセルかを選択します。")]
        [Header("タイプ")]
        public QuestState QuestState
        {
            get;
            set;
        }

        public QuestStateCommand()
        {
            // New commands default to clearing the quest.
            this.QuestState = QuestState.Cleared;
        }

        public override System.String ToString()
        {
            return string.Format("[{0}] 操作：{1}", this.Name, QuestState.GetText());
        }
    }
}
