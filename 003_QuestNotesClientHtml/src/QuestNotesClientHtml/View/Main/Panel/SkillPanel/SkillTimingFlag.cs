/*
 * Members are distinct powers of two, so they combine as flags; for example, Action | Reaction is
 * 12.
 */
using System;

namespace QuestNotesClientHtml.View.Main.Panel.SkillPanel
{
    /// <summary>
    /// 特技タイミングフラグ
    /// </summary>
    [Flags]
    public enum SkillTimingFlag
    {
        None = 1,
        Passive = 2,
        Action = 4,
        Reaction = 8,
    }
}
