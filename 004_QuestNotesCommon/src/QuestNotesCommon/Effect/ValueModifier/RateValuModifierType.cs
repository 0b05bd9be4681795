using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Effect.ValueModifier
{
    /// <summary>
    /// 倍率の種類。
    /// </summary>
    public enum RateValuModifierType
    {
        /// <summary>
        /// 値を2倍にします。
        /// </summary>
        [Label("2倍")]
        [Label("×2", "expression")]
        [Description("ダイスを含めた値を2倍にします。")]
        Double,

        /// <summary>
        /// 値を半分にします。
        /// </summary>
        [Label("半分")]
        [Label("÷2", "expression")]
        [Description("ダイスを含めた値を半分にします。")]
        Half,

        /// <summary>
        /// 値を1/3にします。
        /// </summary>
        [Label("1/3")]
        [Label("÷3", "expression")]
        [Description("ダイスを含めた値を1/3にします。")]
        OneThird,

        /// <summary>
        /// ステータス補正を2倍にします。
        /// </summary>
        [Label("ステータス補正2倍")]
        [Label("2倍", "name")]
        [Label("×2", "expression")]
        [Description("ステータスによる補正値とダイスを2倍にします。")]
        DoubleStatusBonus,

        /// <summary>
        /// ステータス補正を半分にします。
        /// </summary>
        [Label("ステータス補正半分")]
        [Label("半分", "name")]
        [Label("÷2", "expression")]
        [Description("ステータスによる補正値とダイスを半分にします。")]
        HalfStatusBonus,

        /// <summary>
        /// ステータス補正を1/3にします。
        /// </summary>
        [Label("ステータス補正1/3")]
        [Label("1/3", "name")]
        [Label("÷3", "expression")]
        [Description("ステータスによる補正値とダイスを1/3にします。")]
        OneThirdStatusBonus,
    }
}
