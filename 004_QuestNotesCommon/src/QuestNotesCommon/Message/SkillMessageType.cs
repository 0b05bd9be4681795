using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// スキルメッセージ種別
    /// </summary>
    public enum SkillMessageType
    {
        /// <summary>
        /// 習得
        /// </summary>
        Get,
    }
}
