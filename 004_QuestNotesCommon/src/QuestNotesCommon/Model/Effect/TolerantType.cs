/*
 * Names the tolerance categories that scale a value, from unchanged through weak and resist to
 * deny.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Model.Effect
{
    public enum TolerantType
    {
        [Label("なし")]
        [Description("値を等倍にする。")]
        None,

        [Description("値が3分の1追加される。")]
        [Label("弱点")]
        Weak,

        [Label("耐性")]
        [Description("値を3分の2にする。")]
        Resist,

        [Label("無効")]
        [Description("値を0にする。")]
        Deny,

        /// <summary>
        /// Absorb is Browsable(false) and, unlike the rest, has no Description.
        /// </summary>
        [Browsable(false)]
        [Label("吸収")]
        Absorb
    }
}
