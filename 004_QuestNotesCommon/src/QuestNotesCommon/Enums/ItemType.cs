/*
 * Item kinds covering consumables, weapons, armour pieces and accessories, each with a label and a
 * description; values run from None at zero to Accessory at thirteen.
 */
using System;

namespace QuestNotesCommon.Enums
{
    public enum ItemType
    {
        /// <summary>
        /// None is labeled as other and, being zero, is the default.
        /// </summary>
        [Attribute.Label("その他")]
        [Attribute.Description("その他を指定します。")]
        None = 0,
        [Attribute.Description("消耗品を指定します。")]
        [Attribute.Label("消耗品")]
        UseItem,
        [Attribute.Description("剣を指定します。")]
        [Attribute.Label("剣")]
        Sword,
        [Attribute.Label("斧")]
        [Attribute.Description("斧を指定します。")]
        Ax,
        [Attribute.Label("槍")]
        [Attribute.Description("槍を指定します。")]
        Spear,
        [Attribute.Description("杖を指定します。")]
        [Attribute.Label("杖")]
        Rod,
        [Attribute.Label("弓")]
        [Attribute.Description("弓を指定します。")]
        Bow,
        [Attribute.Label("短剣")]
        [Attribute.Description("短剣を指定します。")]
        Dagger,
        [Attribute.Label("鈍器")]
        [Attribute.Description("鈍器を指定します。")]
        Mace,
        [Attribute.Description("盾を指定します。")]
        [Attribute.Label("盾")]
        Shield,
        [Attribute.Description("兜を指定します。")]
        [Attribute.Label("兜")]
        Head,
        [Attribute.Description("鎧を指定します。")]
        [Attribute.Label("鎧")]
        Body,
        [Attribute.Description("靴を指定します。")]
        [Attribute.Label("靴")]
        Foot,
        [Attribute.Description("アクセサリーを指定します。")]
        [Attribute.Label("アクセサリー")]
        Accessory,

        /// <summary>
        /// These aliases share values with existing members: Other equals None, Consumable equals
        /// UseItem and Leg equals Foot, so ToString on such a value may return either name.
        /// </summary>
        Other = None,
        Consumable = UseItem,
        Leg = Foot
    }
}
