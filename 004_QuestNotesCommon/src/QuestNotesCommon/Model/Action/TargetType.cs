using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 対象タイプ
    /// </summary>
    public enum TargetType
    {
        /// <summary>
        /// 通常
        /// </summary>
        [Label("通常")]
        [Description("固定対象を指定しません。")]
        None,

        /// <summary>
        /// 自分
        /// </summary>
        [Label("自分")]
        [Description("自分を対象に指定します。")]
        Own,

        /// <summary>
        /// 行動者
        /// </summary>
        [Label("行動者")]
        [Description("行動者を対象に指定します。")]
        ActionOwner,

        /// <summary>
        /// 地点のみ
        /// </summary>
        [Label("地点のみ")]
        [Description("地点のみを対象に指定します。")]
        Location,
    }
}
