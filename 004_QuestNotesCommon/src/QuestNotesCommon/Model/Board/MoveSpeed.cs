using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Board
{
    /// <summary>
    /// 移動速度（アニメーション）
    /// <remarks>単位ms</remarks>
    /// <example>Defaultは 500です。</example>
    /// </summary>
    public enum MoveSpeed
    {
        /// <summary>
        /// とても早い
        /// </summary>
        [Label("とても早い")]
        VeryFast = 250,
    
        /// <summary>
        /// 早い
        /// </summary>
        [Label("早い")]
        Fast = 350,

        /// <summary>
        /// 標準
        /// </summary>
        [Label("通常")]
        Default = 500,

        /// <summary>
        /// 遅い
        /// </summary>
        [Label("遅い")]
        Slow = 650,

        /// <summary>
        /// とても遅い
        /// </summary>
        [Label("とても遅い")]
        VerySlow = 750,
    }
}
