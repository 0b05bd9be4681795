/*
 * Resolves the references in Value using the invoker's scope, then converts the text with
 * ConvertFromString.
 */
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Variable
{
    public partial class VariableProperty<T>
    {
        /// <summary>
        /// 変数の参照を解決した値を取得します。
        /// </summary>
        /// <param name="invoker">変数のスコープを持つイベント実行者</param>
        /// <returns>値</returns>
        public T GetActualValue(EventInvoker invoker = null)
        {
            return ConvertFromString(TextUtility.ReplaceAllSpecialText(this.Value, invoker));
        }
    }
}
