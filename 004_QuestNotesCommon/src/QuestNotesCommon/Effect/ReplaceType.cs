using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 効果の移し替え先
    /// </summary>
    public enum ReplaceType
    {
        /// <summary>
        /// リアクションの対象
        /// </summary>
        [Label("対象をリアクションの対象")]
        [Description("アクションの対象を、リアクションで選んだ対象に変更します。")]
        None,

        /// <summary>
        /// 自分（エフェクトの対象への行使のみ）
        /// </summary>
        [Label("エフェクトの対象への行使の対象を自分")]
        [Description("エフェクトの対象へのアクションの対象を自分に変更します。")]
        Self,

        /// <summary>
        /// 行動者（エフェクトの対象への行使のみ）
        /// </summary>
        [Label("エフェクトの対象への行使の対象を行動者自身")]
        [Description("エフェクトの対象へのアクションの対象を、そのアクションの行動者自身に変更します。")]
        Own,

        /// <summary>
        /// 自分
        /// </summary>
        [Label("自分")]
        [Description("アクションの対象を必ず自分に変更します。")]
        SelfForce,

        /// <summary>
        /// 行動者
        /// </summary>
        [Label("行動者自身")]
        [Description("アクションの対象を必ずそのアクションの行動者自身に変更します。")]
        OwnForce,
    }
}
