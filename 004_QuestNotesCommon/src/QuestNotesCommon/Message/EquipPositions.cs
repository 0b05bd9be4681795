using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 装備箇所
    /// </summary>
    public enum EquipPositions
    {
        /// <summary>
        /// 右手
        /// </summary>
        [Label("右手")]
        [Description("右手に装備しているアイテムを指定します。")]
        Right,

        /// <summary>
        /// 左手
        /// </summary>
        [Label("左手")]
        [Description("左手に装備しているアイテムを指定します。")]
        Left,

        /// <summary>
        /// アクセサリー
        /// </summary>
        [Label("アクセサリー")]
        [Description("アクセサリーに装備しているアイテムを指定します。")]
        Sub,

        /// <summary>
        /// アクセサリー2
        /// </summary>
        [Label("アクセサリー2")]
        [Description("アクセサリー2に装備しているアイテムを指定します。")]
        Sub2,

        /// <summary>
        /// アクセサリー3
        /// </summary>
        [Label("アクセサリー3")]
        [Description("アクセサリー3に装備しているアイテムを指定します。")]
        Sub3,

        /// <summary>
        /// 胴部
        /// </summary>
        [Label("胴部")]
        [Description("胴部に装備しているアイテムを指定します。")]
        Protective,

        /// <summary>
        /// 頭部
        /// </summary>
        [Label("頭部")]
        [Description("頭部に装備しているアイテムを指定します。")]
        ProtectiveHead,

        /// <summary>
        /// 足部
        /// </summary>
        [Label("足部")]
        [Description("足部に装備しているアイテムを指定します。")]
        ProtectiveFoot,

        /// <summary>
        /// 右手(Right の別名)
        /// </summary>
        RightHand = Right,

        /// <summary>
        /// 左手(Left の別名)
        /// </summary>
        LeftHand = Left,

        /// <summary>
        /// 胴部(Protective の別名)
        /// </summary>
        Body = Protective,

        /// <summary>
        /// 頭部(ProtectiveHead の別名)
        /// </summary>
        Head = ProtectiveHead,

        /// <summary>
        /// 足部(ProtectiveFoot の別名)
        /// </summary>
        Leg = ProtectiveFoot,

        /// <summary>
        /// アクセサリー(Sub の別名)
        /// </summary>
        LeftFinger = Sub,

        /// <summary>
        /// アクセサリー2(Sub2 の別名)
        /// </summary>
        Arm = Sub2,

        /// <summary>
        /// アクセサリー3(Sub3 の別名)
        /// </summary>
        Waist = Sub3,

        /// <summary>
        /// 右手(Right の別名)
        /// </summary>
        None = Right,
    }
}
