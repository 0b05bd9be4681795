/*
 * Role choices with display labels; None at zero is the default.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum RoleType
    {
        [Attribute.Label("なし")]
        None = 0,
        [Attribute.Label("アタッカー")]
        Attacker,
        [Attribute.Label("ディフェンダー")]
        Defender,
        [Attribute.Label("サポーター")]
        Supporter
    }
}
