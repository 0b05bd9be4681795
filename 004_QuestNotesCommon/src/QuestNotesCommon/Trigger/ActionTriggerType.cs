/*
 * Roles and objects a trigger can refer to within an action: actor, target, effect target,
 * condition source, skill, item or the action data.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Trigger
{
    public enum ActionTriggerType
    {
        [Description("アクションの行動者を指定します。")]
        [Label("行動者")]
        Actor,

        [Label("対象者")]
        [Description("アクションの対象者を指定します。")]
        Target,

        [Description("エフェクトの対象者を指定します。")]
        [Label("エフェクト対象者")]
        EffetTarget,

        /// <summary>
        /// AttachedBy refers to whoever attached a condition, not a participant of the current
        /// action.
        /// </summary>
        [Label("付与者")]
        [Description("状態異常の付与者を指定します。")]
        AttachedBy,

        [Description("スキルを指定します。")]
        [Label("スキル")]
        Skill,

        [Description("アイテムを指定します。")]
        [Label("アイテム")]
        Item,

        [Label("アクション情報")]
        [Description("アクション情報を指定します。")]
        Action,
    }
}
