using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// アクション修正の対象
    /// </summary>
    public enum ActionSupoprtEffectType
    {
        /// <summary>
        /// 消費AP
        /// </summary>
        [Label("消費AP")]
        [Description("アクションの消費APを修正します。")]
        AP,

        /// <summary>
        /// 消費SP
        /// </summary>
        [Label("消費SP")]
        [Description("アクションの消費SPを修正します。")]
        SP,

        /// <summary>
        /// 命中
        /// </summary>
        [Label("HIT")]
        [Description("アクションの命中を修正します。")]
        Hit,

        /// <summary>
        /// 有効範囲
        /// </summary>
        [Label("RANGE")]
        [Description("アクションの有効範囲を修正します。")]
        Range,

        /// <summary>
        /// 最低有効範囲
        /// </summary>
        [Label("最低RANGE")]
        [Description("アクションの最低有効範囲を修正します。")]
        MinRange,
    }
}
