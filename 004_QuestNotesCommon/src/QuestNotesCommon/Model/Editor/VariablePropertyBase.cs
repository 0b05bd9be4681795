/*
 * Base for editable properties that keep a value or a variable reference as one string, which
 * ToString returns unchanged.
 */
namespace QuestNotesCommon.Model.Editor
{
    /// <summary>
    /// 値または変数の参照を文字列で保持する、エディト可能なプロパティの基底クラス
    /// </summary>
    public abstract class VariablePropertyBase
    {
        /// <summary>
        /// 値（変数の参照を含む文字列）を取得または設定します。
        /// </summary>
        public string Value { get; set; }

        public override string ToString()
        {
            return this.Value;
        }
    }
}
