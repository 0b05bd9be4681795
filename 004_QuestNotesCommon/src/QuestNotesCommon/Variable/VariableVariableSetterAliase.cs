/*
 * Makes \variable an alias of the variable-value setter. It inherits all behaviour and changes
 * only the name it is written with.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Variable
{
    /// <summary>
    /// 変数の値を変数に代入します。（\variable の表記で \v と同じ値を参照します）
    /// </summary>
    [Header("変数"), Description("変数の値を変数に代入します。")]
    public class VariableVariableSetterAliase : VariableVariableSetter, IAlias
    {
        public VariableVariableSetterAliase()
        {
        }

        /// <summary>
        /// Passes all three strings to the base parser unchanged.
        /// </summary>
        public VariableVariableSetterAliase(string type = null,
            string argument = null, string index = null)
            : base(type, argument, index)
        {
        }

        /// <summary>
        /// 参照の名称を取得します。
        /// </summary>
        public override string VariableName
        {
            get { return "variable"; }
        }
    }
}
