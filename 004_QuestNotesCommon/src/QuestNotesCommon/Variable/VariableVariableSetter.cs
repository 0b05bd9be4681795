/*
 * Reads the value of another script variable, either whole or as one element of its collection,
 * and returns it as text. VariableId and Index are resolved through the EventInvoker.
 * GetValueAsync does the lookup in UserDataManager.VariableManager, and GetValue blocks on that
 * task. Missing values come back as an empty string rather than null.
 */
namespace QuestNotesCommon.Variable
{
    using Attribute;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utility;
    using Model.Event;
    using QuestNotesCommon.Model.Variable;
    using QuestNotesCommon.Manager;
    using System.Threading.Tasks;

    /// <summary>
    /// 変数の値を変数に代入します。
    /// </summary>
    [Header("変数"), Description("変数の値を変数に代入します。")]
    public class VariableVariableSetter : VariableSetterBase
    {
        /// <summary>
        /// 値のタイプを取得します。
        /// </summary>
        public override VariableValueType ValueType
        {
            // Always String, whatever the referenced variable holds.
            get { return VariableValueType.String; }
        }

        /// <summary>
        /// VariableVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        public VariableVariableSetter()
        {
            VariableId = "";
            Index = new VariableProperty<int?>();
        }

        /// <summary>
        /// VariableVariableSetter クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="argument"></param>
        /// <param name="index"></param>
        public VariableVariableSetter(string type = null,
            string argument = null, string index = null)
        {
            // The type argument is ignored, and the index text is handed to VariableProperty to
            // interpret.
            VariableId = argument;
            Index = new VariableProperty<int?>(index);
        }

        /// <summary>
        /// この変数を文字列型として出力します。
        /// </summary>
        public override string ToScript()
        {
            // The first slot is left null, and the variable id and index fill the other two.
            return CreateString(null, VariableId, Index);
        }

        /// <summary>
        /// 式を取得します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("[{1}] 変数ID：{0}", VariableId, Name);
        }

        /// <summary>
        /// 入力インターフェース用の変数テキストを取得します。
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> GetExpression()
        {
            // A template whose {0} takes a variable ID, followed by that placeholder's label.
            yield return "\\" + VariableName + "[{0}]";
            yield return "変数ID";
        }

        /// <summary>
        /// 配列の位置を取得または設定します。
        /// </summary>
        [Header("位置"), Description("配列の位置を指定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int?> Index { get; set; }

        /// <summary>
        /// 変数IDを取得または設置します。
        /// </summary>
        [Header("変数ID"), Description("変数IDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId VariableId { get; set; }

        /// <summary>
        /// 参照の名称を取得します。
        /// </summary>
        public override string VariableName
        {
            get { return "v"; }
        }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="eventInvoker"></param>
        /// <returns></returns>
        public override string GetValue(EventInvoker eventInvoker)
        {
            // Blocks on the task. GetValueAsync does its lookups synchronously before wrapping the
            // result.
            return GetValueAsync(eventInvoker).Result;
        }

        /// <summary>
        /// 値を取得する関数を実行します。
        /// </summary>
        /// <param name="eventInvoker"></param>
        /// <returns></returns>
        public override Task<string> GetValueAsync(EventInvoker eventInvoker)
        {
            // Both the index and the id are resolved against the current invoker before the
            // lookup.
            var p = Index.GetActualValue(eventInvoker);
            var id = VariableId.GetActualId(eventInvoker);

            if (p != null)
            {
                // Skip followed by FirstOrDefault picks the element at position p. For a
                // collection a, b, c, p = 1 gives b and p = 5 finds nothing. A negative p skips
                // nothing and gives the first element.
                var v = UserDataManager.VariableManager.GetCollection(id, eventInvoker).Skip(p.Value).FirstOrDefault();

                // An out-of-range position gives an empty string, not null.
                if (v == null) return TaskUtility.AsTask("");
                return TaskUtility.AsTask(v);
            }
            else
            {
                // Without an index the whole variable value is read, and null is also mapped to an
                // empty string.
                var value = UserDataManager.VariableManager.Get(id, eventInvoker);
                if (value == null) return TaskUtility.AsTask("");
                return TaskUtility.AsTask(value);
            }
        }
    }
}
