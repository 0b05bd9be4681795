/*
 * Dice modifier kinds: none, or halving with rounding up or rounding down.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Utility
{
    public enum DiceModifierType
    {
        None,
        HalfRoundUp,
        HalfRoundDown,
    }
}
