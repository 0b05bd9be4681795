/*
 * Base data for commands that write a variable: the destination variable ID, whether the write is
 * temporary, an optional variable that receives the save result, and a lock flag.
 * VariableCommandConsumerBase requires IVariableCommand and reads VariableId, ResponseId and
 * IsTemporary from it.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 変数に関する処理のコマンド基底
    /// </summary>
    public class VariableCommandBase : CommandBase, IVariableCommand
    {

        /// <summary>
        /// 変数ID
        /// </summary>
        [Required, Header("変数ID")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        [Description("代入先の変数のIDを指定します。")]
        public VariableId VariableId { get; set; }

        /// <summary>
        /// 保存しないか（一時変数の適用を行うのか）のフラグ
        /// </summary>
        [Description("変数を保存しないかを指定します。")]
        [Header("保存しない")]
        [Optional]
        public bool IsTemporary { get; set; }

        /// <summary>
        /// 変数の保存結果を保存する変数
        /// </summary>
        [Description("変数の保存結果を保存する変数IDを指定します。")]
        [Header("保存結果")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId ResponseId { get; set; }

        /// <summary>
        /// 保存時のロックをかけるか
        /// </summary>
        [Description("変数の同時書き込みを禁止します。")]
        [Optional]
        [Header("ロック")]
        public bool IsLocked { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VariableCommandBase()
            : base()
        {
            // Both IDs start empty through implicit conversion into VariableId. IsTemporary and
            // IsLocked keep their default of false.
            VariableId = "";
            ResponseId = "";
        }
    }
}
