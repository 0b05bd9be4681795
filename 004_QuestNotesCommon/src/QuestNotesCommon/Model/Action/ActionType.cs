using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// 行動種別
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// なし
        /// </summary>
        [Label("なし")]
        [Description("アクションを指定しません。")]
        None,

        /// <summary>
        /// 攻撃
        /// </summary>
        [Label("攻撃")]
        [Description("攻撃を指定します。")]
        [Tutorial(TutorialType.ActionAttack)]
        Attack,

        /// <summary>
        /// 待機
        /// </summary>
        [Label("待機")]
        [Description("待機を指定します。")]
        [Tutorial(TutorialType.ActionWait)]
        Wait,

        /// <summary>
        /// アイテム
        /// </summary>
        [Label("アイテム")]
        [Description("アイテムを指定します。")]
        Item,

        /// <summary>
        /// スキル
        /// </summary>
        [Label("スキル")]
        [Description("スキルを指定します。")]
        Skill,

        /// <summary>
        /// 移動
        /// </summary>
        [Tutorial(TutorialType.ActionMove)]
        [Label("移動")]
        [Description("移動を指定します。")]
        Move,

        /// <summary>
        /// アクション
        /// </summary>
        [Description("アクションを指定します。")]
        [Tutorial(TutorialType.ActionAttack)]
        [Label("アクション")]
        Action,

        /// <summary>
        /// 応急手当
        /// </summary>
        [Description("応急手当を指定します。")]
        [Label("応急手当")]
        FirstAid,

        /// <summary>
        /// 指定なし（<see cref="None"/>の別名）
        /// </summary>
        [Browsable(false)]
        Empty = None,
    }

}
