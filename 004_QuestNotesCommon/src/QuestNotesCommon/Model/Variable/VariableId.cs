/*
 * A variable id that may still contain variable references, converting implicitly to and from
 * string so it can be used where plain ids are expected.
 */
namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 変数ID（変数の参照を含むことができます）
    /// </summary>
    public partial class VariableId
    {
        /// <summary>
        /// VariableId のインスタンスを生成します。
        /// </summary>
        public VariableId()
        {
        }

        /// <summary>
        /// ID を指定して VariableId のインスタンスを生成します。
        /// </summary>
        /// <param name="value">ID</param>
        public VariableId(string value)
        {
            this.Value = value;
        }

        /// <summary>
        /// ID（変数の参照を含む文字列）を取得または設定します。
        /// </summary>
        public string Value { get; set; }

        public override string ToString()
        {
            return this.Value;
        }

        /// <summary>
        /// Every string converts, null included, so the result is a VariableId object whose Value
        /// is null rather than a null reference.
        /// </summary>
        public static implicit operator VariableId(string value)
        {
            return new VariableId(value);
        }

        public static implicit operator string(VariableId value)
        {
            // A null VariableId converts to a null string instead of throwing.
            return value == null ? null : value.Value;
        }
    }
}
