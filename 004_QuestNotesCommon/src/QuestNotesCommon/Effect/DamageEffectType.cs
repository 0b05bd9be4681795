using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// ダメージの計算方式
    /// </summary>
    public enum DamageEffectType
    {
        /// <summary>
        /// なし（防御力で軽減されません）
        /// </summary>
        [Description("防御力による軽減を受けないダメージを指定します。")]
        None,

        /// <summary>
        /// 物理
        /// </summary>
        [Label("物理")]
        [Description("DEFで軽減される物理ダメージを指定します。")]
        Physics,

        /// <summary>
        /// 魔法
        /// </summary>
        [Label("魔法")]
        [Description("MDEFで軽減される魔法ダメージを指定します。")]
        Magic,
    }
}
