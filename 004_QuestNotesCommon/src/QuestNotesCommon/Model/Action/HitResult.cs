using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 命中結果
    /// </summary>
    public enum HitResult
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// 命中
        /// </summary>
        [Label("命中")]
        Hit,

        /// <summary>
        /// ミス
        /// </summary>
        [Label("ミス")]
        [Description("ミス！")]
        Miss,

        /// <summary>
        /// レジスト
        /// </summary>
        [Description("")]
        [Label("抵抗")]
        Resist,

        /// <summary>
        /// クリティカル
        /// </summary>
        [Description("クリティカル！")]
        [Label("クリティカル")]
        Critical,

        /// <summary>
        /// 失敗
        /// </summary>
        [Label("失敗")]
        [Description("行動は失敗しました。")]
        Interrupt,

        /// <summary>
        /// ファンブル
        /// </summary>
        [Description("ファンブル！")]
        [Label("ファンブル")]
        Fumble,

        /// <summary>
        /// 範囲失敗
        /// </summary>
        [Description("失敗しました。距離が合いません。")]
        FailedByRange,

        /// <summary>
        /// AP失敗
        /// </summary>
        [Description("失敗しました。APが足りません。")]
        FailedByAP,

        /// <summary>
        /// 対象失敗
        /// </summary>
        [Description("失敗しました。適切な対象がいません。")]
        FailedByObject,

        /// <summary>
        /// SP失敗
        /// </summary>
        [Description("失敗しました。SPが足りません。")]
        FailedBySP,

        /// <summary>
        /// Will失敗
        /// </summary>
        [Description("失敗しました。Willが足りません。")]
        FailedByWill,

        /// <summary>
        /// 状態失敗
        /// </summary>
        [Description("失敗しました。状態によって不可能です。")]
        FailedByCondition,

        /// <summary>
        /// 対象失敗
        /// </summary>
        [Description("失敗しました。対象には無効です。")]
        FailedByTarget,
    }
}
