/*
 * Skill timings with labels for passive, action and reaction, plus aliases sharing those values.
 */
using System;

namespace QuestNotesCommon.Enums
{
    /// <summary>
    /// スキルタイミング指定
    /// </summary>
    public enum SkillTimingType
    {
        [Attribute.Label("パッシヴ")]
        Passive = 0,    //パッシブ
        [Attribute.Label("アクション")]
        Action,          //アクション
        [Attribute.Label("リアクション")]
        Reaction,        //リアクション

        /// <summary>
        /// None aliases Passive and Active aliases Action, so ToString may return either name.
        /// </summary>
        None = Passive,

        Active = Action,

        /// <summary>
        /// Without the explicit 3, OnUse would follow AlwaysEffected as 1 and collide with Action.
        /// </summary>
        AlwaysEffected = Passive,

        /// <summary>
        /// 使用時
        /// </summary>
        [Attribute.Browsable(false)]
        OnUse = 3
    }
}
