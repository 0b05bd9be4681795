/*
 * Size scale from XXS at zero to XXL at six, with explicit values so sizes can be compared as
 * numbers.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum SizeType
    {
        /// <summary>
        /// XXS and XXL are marked Browsable(false) and carry no label or description; XXS is still
        /// the zero default.
        /// </summary>
        [Attribute.Browsable(false)]
        XXS = 0,
        [Attribute.Label("極小")]
        [Attribute.Description("とても小さなアイテムで手で持つことができません。")]
        XS = 1,
        [Attribute.Label("小")]
        [Attribute.Description("小さなアイテムで手のひらに収まります。")]
        S = 2,
        [Attribute.Description("中くらいの大きさのアイテムで片手を使えば持てます。")]
        [Attribute.Label("中")]
        M = 3,
        [Attribute.Description("大きなアイテムで両手を使って持ちます。")]
        [Attribute.Label("大")]
        L = 4,
        [Attribute.Description("とても大きなアイテムで手に持つことが出来ません。")]
        [Attribute.Label("特大")]
        XL = 5,
        [Attribute.Browsable(false)]
        XXL = 6
    }
}
