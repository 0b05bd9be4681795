/*
 * Bit flags choosing which parts of a character to fetch. The Deep variants sit beside their
 * shallow bits, so they can be combined, for example Skill | Item = 2 | 8 = 10.
 */
using System;

namespace QuestNotesCommon.Model.Service
{
    [Flags]
    public enum GetCharacterDataFlag
    {
        None = 0,

        All = 1 << 0,
        Skill = 1 << 1,
        SkillDeep = 1 << 2,
        Item = 1 << 3,
        ItemDeep = 1 << 4,
        Quest = 1 << 5,
        QuestDeep = 1 << 6,
        Class = 1 << 7,
        ClassDeep = 1 << 8,
        Party = 1 << 9,
        PartyDeep = 1 << 10,
        Drop = 1 << 11,
        Board = 1 << 12,
        BoardDeep = 1 << 13,
        Friend = 1 << 14,
        Room = 1 << 15,
        RoomDeep = 1 << 16,
        Condition = 1 << 17,
        BoardObject = 1 << 18,
        /// <summary>
        /// Bits 19 to 23 are unused, so BaseCharacter jumps to 1 &lt;&lt; 24, 16777216.
        /// </summary>
        BaseCharacter = 1 << 24,
        PlayerCharacter = 1 << 25,
        Status = 1 << 26,
        Min = 1 << 27,
        ExcludeCharacterItem = 1 << 28
    }
}
