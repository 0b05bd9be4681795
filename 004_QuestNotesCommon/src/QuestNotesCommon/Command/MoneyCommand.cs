/*
 * Describes a command that changes a character's money by a signed amount. MoneyCommandConsumer
 * resolves CharacterId and Value against the running event and sends the change as a message.
 */
using Newtonsoft.Json;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 所持金の操作を行う命令を表します。
    /// </summary>
    [Shared]
    [RequiredAPI]
    [Description("所持金を変更します。")]
    [Header("所持金の操作")]
    [Category("キャラクター")]
    public class MoneyCommand : CommandBase
    {
        /// <summary>
        /// Returns OwnWithQuest for every instance.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.OwnWithQuest;
            }
        }
        /// <summary>
        /// 対象とするキャラクターのIDを取得または設定します。
        /// </summary>
        [Required]
        [Description("所持金を変更するキャラクターのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Header("対象ID")]
        public VariableProperty<string> CharacterId { get; set; }

        /// <summary>
        /// 増減させる値を取得または設定します。
        /// </summary>
        [Required]
        [Description("対象のキャラクターの所持金を指定した値だけ増減させます。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Header("値")]
        public VariableProperty<int> Value { get; set; }

        /// <summary>
        /// Defaults to no target character and a change of zero.
        /// </summary>
        public MoneyCommand()
        {
            Value = 0;
            CharacterId = "";
        }

        /// <summary>
        /// Formats the command name and the configured Value for display.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]　値{1}", Name, Value);
        }
    }
}
