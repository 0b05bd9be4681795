/*
 * Equipment slots a trigger can inspect. Values are explicit from 0 to 10, so inserting a member
 * shifts none of them.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum EquipTriggerPositions : int
    {
        /// <summary>
        /// None, 0, means every slot rather than no slot.
        /// </summary>
        [Description("全ての装備を指定します。")]
        [Label("全て")]
        None = 0,

        [Description("右手に装備しているアイテムを指定します。")]
        [Label("右手")]
        Right = 1,

        [Description("左手に装備しているアイテムを指定します。")]
        [Label("左手")]
        Left = 2,

        /// <summary>
        /// RightOrLeft and Subs are members of their own, meaning either hand or any accessory
        /// slot. The enum is not marked [Flags].
        /// </summary>
        [Description("右手と左手のアイテムを指定します。")]
        [Label("どちらかの手")]
        RightOrLeft = 3,

        [Description("アクセサリー1に装備しているアイテムを指定します。")]
        [Label("アクセサリー1")]
        Sub = 4,

        [Label("アクセサリー2")]
        [Description("アクセサリー2に装備しているアイテムを指定します。")]
        Sub2 = 5,

        [Label("アクセサリー3")]
        [Description("アクセサリー3に装備しているアイテムを指定します。")]
        Sub3 = 6,

        /// <summary>
        /// Subs is 7, while the individual accessory slots are 4, 5 and 6.
        /// </summary>
        [Label("いずれかのアクセサリー")]
        [Description("アクセサリーに装備しているアイテムを指定します。")]
        Subs = 7,

        [Label("胴部")]
        [Description("胴部に装備しているアイテムを指定します。")]
        Protective = 8,

        [Label("頭部")]
        [Description("頭部に装備しているアイテムを指定します。")]
        ProtectiveHead = 9,

        [Label("足部")]
        [Description("足部に装備しているアイテムを指定します。")]
        ProtectiveFoot = 10
    }
}
