using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ユーザー報告理由
    /// </summary>
    public enum UserReportReason
    {
        /// <summary>
        /// 迷惑行為
        /// </summary>
        [Label("迷惑行為を行っている")]
        Harassment,

        /// <summary>
        /// 不正行為
        /// </summary>
        [Label("不正行為を行っている")]
        Cheat,

        /// <summary>
        /// 不快な内容
        /// </summary>
        [Label("不快な内容が含まれている")]
        Unpleasant,

        /// <summary>
        /// 性的
        /// </summary>
        [Label("性的な内容が含まれている")]
        Sexual,

        /// <summary>
        /// グロテスク
        /// </summary>
        [Label("グロテスクな内容が含まれている")]
        Grotesque,

        /// <summary>
        /// 法令違反
        /// </summary>
        [Label("法令に違反する内容が含まれている")]
        Contravention,

        /// <summary>
        /// 権利侵害
        /// </summary>
        [Label("保有する権利が侵害されている（権利者の方のみ）")]
        RightsInfringement,

        /// <summary>
        /// その他
        /// </summary>
        [Label("その他")]
        Other,
    }
}
