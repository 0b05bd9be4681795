using System;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ドロップ種類
    /// </summary>
    public enum DropType
    {
        /// <summary>
        /// オブジェクト
        /// </summary>
        Object,

        /// <summary>
        /// 効果のオブジェクトへの効果
        /// </summary>
        EffectToObject,

        /// <summary>
        /// 効果の効果
        /// </summary>
        Effect,

        /// <summary>
        /// 効果のアイテムによる効果
        /// </summary>
        EffectByItem,
    }
}
