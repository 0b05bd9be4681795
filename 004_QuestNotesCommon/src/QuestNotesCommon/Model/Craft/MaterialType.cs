using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Craft
{
    /// <summary>
    /// マテリアル種別
    /// </summary>
    public enum MaterialType
    {
        /// <summary>
        /// 丸い
        /// </summary>
        [Label("丸い")]
        Round,

        /// <summary>
        /// 平たい
        /// </summary>
        [Label("薄い")]
        Flat,

        /// <summary>
        /// 細い
        /// </summary>
        [Label("細い")]
        Fine,

        /// <summary>
        /// 尖った
        /// </summary>
        [Label("尖った")]
        Spiny,

        /// <summary>
        /// 硬い
        /// </summary>
        [Label("硬い")]
        Hard,

        /// <summary>
        /// 柔らかい
        /// </summary>
        [Label("やわらかい")]
        Soft,

        /// <summary>
        /// べとべとな
        /// </summary>
        [Label("べとべとな")]
        Gook,

        /// <summary>
        /// さらさらな
        /// </summary>
        [Label("さらさらな")]
        Dry,

        /// <summary>
        /// 液体の
        /// </summary>
        [Label("液体の")]
        Liquid,

        /// <summary>
        /// 不思議な
        /// </summary>
        [Label("不思議な")]
        Wonder,

        /// <summary>
        /// 肉の
        /// </summary>
        [Label("肉の")]
        Meat,

        /// <summary>
        /// 野菜の
        /// </summary>
        [Label("野菜の")]
        Vegetable,

        /// <summary>
        /// 魚の
        /// </summary>
        [Label("魚の")]
        Fish,

        /// <summary>
        /// 穀物の
        /// </summary>
        [Label("穀物の")]
        Cereal,

        /// <summary>
        /// きれいな
        /// </summary>
        [Label("きれいな")]
        Pretty,
    }
}
