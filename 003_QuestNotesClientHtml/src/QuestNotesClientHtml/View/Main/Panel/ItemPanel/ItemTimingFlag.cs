/*
 * Members are distinct powers of two, so they combine bitwise; for example, Weapon | Protection is
 * 12.
 */
using System;

namespace QuestNotesClientHtml.View.Main.Panel.ItemPanel
{
    /// <summary>
    /// アイテム使用タイミングフラグ
    /// </summary>
    [Flags]
    public enum ItemTimingFlag
    {
        None = 1,
        Consumable = 2,
        Weapon = 4,
        Protection = 8,
        Other = 16,
    }
}
