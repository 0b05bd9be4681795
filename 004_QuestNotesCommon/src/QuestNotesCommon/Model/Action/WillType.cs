using QuestNotesCommon.Attribute;
namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// Willタイプ
    /// </summary>
    public enum WillType
    {
        /// <summary>
        /// なし
        /// </summary>
        [Description("")]
        None,

        /// <summary>
        /// 命中
        /// </summary>
        [Description("命中判定に +6の修正を与えます。")]
        Hit,

        /// <summary>
        /// 効果値
        /// </summary>
        [Description("効果に +6の修正を与えます。")]
        Value,

        /// <summary>
        /// 速度
        /// </summary>
        [Description("Speedに +1の修正を与えます。")]
        Speed,

        /// <summary>
        /// AP
        /// </summary>
        [Description("消費APに -3の修正を与えます。")]
        AP,

        /// <summary>
        /// SP
        /// </summary>
        [Description("消費SPをなくします。")]
        SP,

        /// <summary>
        /// 既定（<see cref="None"/>の別名）
        /// </summary>
        [Description("")]
        Default = None,

        /// <summary>
        /// 効果値（<see cref="Value"/>の別名）
        /// </summary>
        [Description("効果に +6の修正を与えます。")]
        Activation = Value,

        /// <summary>
        /// AP（<see cref="AP"/>の別名）
        /// </summary>
        [Description("消費APに -3の修正を与えます。")]
        LongRun = AP,

        /// <summary>
        /// SP（<see cref="SP"/>の別名）
        /// </summary>
        [Description("消費SPをなくします。")]
        Back = SP,

        /// <summary>
        /// 最後のWillの取り消し（<see cref="None"/>の別名）
        /// </summary>
        [Description("")]
        ReJudge = None,
    }
}
