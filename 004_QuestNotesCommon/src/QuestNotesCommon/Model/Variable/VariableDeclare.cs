namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 変数の宣言
    /// </summary>
    public class VariableDeclare
    {
        /// <summary>
        /// 変数IDを取得または設定します。
        /// </summary>
        public string VariableId { get; set; }

        /// <summary>
        /// 初期値を取得または設定します。
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 配列変数かどうかを取得または設定します。
        /// </summary>
        public bool IsCollection { get; set; }
    }
}
