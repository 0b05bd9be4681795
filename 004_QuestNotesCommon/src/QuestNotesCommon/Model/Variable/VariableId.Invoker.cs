using System.Collections.Generic;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Variable
{
    public partial class VariableId
    {
        /// <summary>
        /// 変数の参照を解決した ID を取得します。
        /// </summary>
        /// <param name="invoker">変数のスコープを持つイベント実行者</param>
        /// <returns>ID</returns>
        public string GetActualId(EventInvoker invoker = null)
        {
            return TextUtility.ReplaceAllSpecialText(this.Value, invoker);
        }

        /// <summary>
        /// この ID の変数の値を取得します。
        /// </summary>
        /// <param name="invoker">変数のスコープを持つイベント実行者</param>
        /// <returns>値</returns>
        public string GetVariableValue(EventInvoker invoker = null)
        {
            return UserDataManager.VariableManager.Get(this.GetActualId(invoker), invoker);
        }

        /// <summary>
        /// この ID の配列変数の値を取得します。
        /// </summary>
        /// <param name="invoker">変数のスコープを持つイベント実行者</param>
        /// <returns>配列の値</returns>
        public IList<string> GetCollectionVariableValue(EventInvoker invoker = null)
        {
            return UserDataManager.VariableManager.GetCollection(this.GetActualId(invoker), invoker);
        }
    }
}
