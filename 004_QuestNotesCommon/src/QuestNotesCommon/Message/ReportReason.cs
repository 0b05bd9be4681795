using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 報告理由
    /// </summary>
    public enum ReportReason
    {
        /// <summary>
        /// クリア不可
        /// </summary>
        [Label("クリア不可、不十分の内容になっている")]
        Incomplete,
    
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
