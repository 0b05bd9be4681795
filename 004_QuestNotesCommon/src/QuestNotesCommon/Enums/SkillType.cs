/*
 * Skill kinds with labels: none at zero, base and class.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum SkillType
    {
        [Attribute.Label("なし")]
        None = 0,
        [Attribute.Label("基本")]
        Base,
        [Attribute.Label("クラス")]
        Class
    }
}
