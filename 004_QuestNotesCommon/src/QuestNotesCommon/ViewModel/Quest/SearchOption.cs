using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.ViewModel.Quest
{
    /// <summary>
    /// Search filter criteria for scenarios. PlayerCount is a plain int and is not range-checked
    /// here.
    /// </summary>
    public class SearchOption
    {
        /// <summary>
        /// シナリオ種類。
        /// </summary>
        public ScenarioType Type { get; set; }

        /// <summary>
        /// プレイ時間。
        /// </summary>
        public RequireTimeType RequireTime { get; set; }

        /// <summary>
        /// レベル。
        /// </summary>
        public TargetLevelType TargetLevel { get; set; }

        /// <summary>
        /// 人数。
        /// </summary>
        public int PlayerCount { get; set; }
    }
}
