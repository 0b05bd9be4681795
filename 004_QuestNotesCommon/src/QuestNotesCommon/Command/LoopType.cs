using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 繰り返し処理の種類
    /// </summary>
    public enum LoopType
    {
        /// <summary>
        /// 条件を満たす間繰り返す
        /// </summary>
        [Label("条件")]
        [Description("条件のトリガーを満たす間、イベントを繰り返します。")]
        While,

        /// <summary>
        /// 指定した回数繰り返す
        /// </summary>
        [Label("回数")]
        [Description("値の回数だけイベントを繰り返します。")]
        For,

        /// <summary>
        /// 配列変数の要素ごとに繰り返す
        /// </summary>
        [Label("配列変数の要素")]
        [Description("配列変数の要素の数だけイベントを繰り返します。")]
        Foreach,
    }
}
