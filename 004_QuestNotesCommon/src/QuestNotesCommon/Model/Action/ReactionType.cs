using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Model.Action
{
    /// <summary>
    /// リアクション種別
    /// </summary>
    public enum ReactionType
    {
        /// <summary>
        /// なし
        /// </summary>
        [Label("なし")]
        [Description("リアクションを指定しません。")]
        None,

        /// <summary>
        /// 抵抗
        /// </summary>
        [Label("抵抗")]
        [Description("抵抗判定を指定します")]
        [Tutorial(TutorialType.ReactionResist)]
        Resist,

        /// <summary>
        /// 回避
        /// </summary>
        [Label("回避")]
        [Description("回避判定を指定します")]
        [Tutorial(TutorialType.ReactionDodge)]
        Dodge,

        /// <summary>
        /// 防御
        /// </summary>
        [Label("防御")]
        [Description("防御を指定します")]
        [Tutorial(TutorialType.ReactionBlock)]
        Block,

        /// <summary>
        /// スキル
        /// </summary>
        [Label("スキル")]
        [Description("スキルを指定します。")]
        Skill,

        /// <summary>
        /// 道具
        /// </summary>
        [Description("アイテムを指定します。")]
        [Label("アイテム")]
        Item,

        /// <summary>
        /// 指定なし（<see cref="None"/>の別名）
        /// </summary>
        [Browsable(false)]
        Empty = None,
    }
}
