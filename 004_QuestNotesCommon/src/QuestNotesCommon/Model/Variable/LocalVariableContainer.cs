/*
 * A variable container whose prefix follows the running event's execution context instead of a
 * fixed id.
 */
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// イベントのローカル変数のコンテナ
    /// 変数はイベントの実行コンテキストに属する
    /// </summary>
    public class LocalVariableContainer : VariableContainer<LocalVariable>
    {
        /// <summary>
        /// 変数を持つイベント
        /// </summary>
        public EventInvoker EvnetInvoker { get; set; }

        /// <summary>
        /// イベントの実行コンテキストのID
        /// </summary>
        public override string Id
        {
            get
            {
                // When the invoker has a ContextId it takes priority over any stored id; the
                // setter below still writes the stored id, which is used only when there is no
                // context.
                if (EvnetInvoker != null && !string.IsNullOrEmpty(EvnetInvoker.ContextId))
                {
                    return EvnetInvoker.ContextId;
                }
                return base.Id;
            }
            set { base.Id = value; }
        }
    }
}
