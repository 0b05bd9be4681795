using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Effect
{
    /// <summary>
    /// ダメージタイプ
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// 継承
        /// </summary>
        [Label("継承")]
        [Description("オブジェクトが所持しているタイプを継承します。")]
        Inherit,

        /// <summary>
        /// なし
        /// </summary>
        [Label("なし")]
        [Description("ダメージタイプを持ちません。")]
        None,

        /// <summary>
        /// 斬
        /// </summary>
        [Label("斬")]
        [Description("斬りつけてダメージを与えます。")]
        Cut,

        /// <summary>
        /// 打
        /// </summary>
        [Label("打")]
        [Description("打撃を与えてダメージを与えます。")]
        Blow,

        /// <summary>
        /// 刺
        /// </summary>
        [Description("刺してダメージを与えます。")]
        [Label("刺")]
        Sting,

        /// <summary>
        /// Alias of None, which is 1; the zero default is Inherit. ToString on this value may give
        /// any alias.
        /// </summary>
        なし = None,

        /// <summary>
        /// A further alias of None; parsing either name yields the same value.
        /// </summary>
        Non = None,
    }
}
