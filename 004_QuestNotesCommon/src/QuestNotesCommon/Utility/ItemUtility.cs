/*
 * Maps a weapon item type to the damage type it deals: axes, swords and daggers cut, bows and
 * spears sting, and maces deal blows.
 */
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Effect;

namespace QuestNotesCommon.Utility
{
    public static class ItemUtility
    {
        /// <summary>
        /// アイテムタイプから属性を取得
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static DamageType GetDamageType(ItemType itemType)
        {
            switch (itemType)
            {
                case ItemType.Ax:
                case ItemType.Sword:
                case ItemType.Dagger:
                    return DamageType.Cut;
                case ItemType.Bow:
                case ItemType.Spear:
                    return DamageType.Sting;
                // Every item type not listed shares the Mace branch through default.
                case ItemType.Mace:
                default:
                    return DamageType.Blow;
            }
        }
    }
}
