/*
 * Action properties a trigger can test: AP cost, Will use, action and reaction type, and hit
 * result.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum ActionDataTriggerType
    {
        [Label("消費AP")]
        [Description("アクションの消費APを指定します。")]
        AP,

        [Label("消費Will")]
        [Description("消費Will利用数を指定します。")]
        Will,

        [Label("アクション")]
        [Description("アクションのタイプを指定します。")]
        ActionType,

        [Label("リアクション")]
        [Description("リアクションのタイプを指定します。")]
        ReactionType,

        [Label("判定結果")]
        [Description("アクションの命中判定結果を指定します。")]
        HitResult,

        /// <summary>
        /// ActionPoint aliases AP, value 0.
        /// </summary>
        ActionPoint = AP,
    }
}
