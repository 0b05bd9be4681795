using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// 軽減するダメージの種類
    /// </summary>
    public enum ReduceDamageType
    {
        /// <summary>
        /// すべて
        /// </summary>
        [Label("すべて")]
        [Description("すべてのダメージを軽減します。")]
        None,

        /// <summary>
        /// 物理
        /// </summary>
        [Label("物理")]
        [Description("物理ダメージを軽減します。")]
        Atk,

        /// <summary>
        /// 魔法
        /// </summary>
        [Label("魔法")]
        [Description("魔法ダメージを軽減します。")]
        Matk,
    }
}
