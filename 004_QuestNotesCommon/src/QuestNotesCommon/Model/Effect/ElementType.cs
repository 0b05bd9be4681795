/*
 * Lists the element an effect carries. Inherit is first, so it is the default value 0, and None is
 * 1.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Effect
{
    public enum ElementType
    {
        [Label("継承")]
        [Description("オブジェクトが所持している属性を継承します。")]
        Inherit,

        [Label("なし")]
        [Description("属性を持ちません。")]
        None,

        [Description("火属性を持ちます。")]
        [Label("火")]
        Fire,

        [Label("水")]
        [Description("水属性を持ちます。")]
        Water,

        [Label("風")]
        [Description("風属性を持ちます。")]
        Wind,

        [Label("地")]
        [Description("地属性を持ちます。")]
        Earth,

        [Description("光属性を持ちます。")]
        [Label("光")]
        Light,

        [Description("闇属性を持ちます。")]
        [Label("闇")]
        Dark,

        /// <summary>
        /// Both なし and Non are aliases of None, so either name parses to value 1.
        /// </summary>
        なし = None,

        Non = None
    }
}
