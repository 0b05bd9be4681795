using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// スキルの操作の種類
    /// </summary>
    public enum SkillCommandType
    {
        /// <summary>
        /// スキルを習得させる
        /// </summary>
        [Label("習得")]
        Get,

        /// <summary>
        /// スキルを削除する
        /// </summary>
        [Label("削除")]
        Delete,
    }
}
