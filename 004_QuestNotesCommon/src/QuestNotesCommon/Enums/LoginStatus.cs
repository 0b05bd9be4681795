/*
 * Login presence states with display labels; Away and AutoAway show the same label.
 */
using System;

namespace QuestNotesCommon.Enums
{
    /// <summary>
    /// ログインステータス
    /// </summary>
    public enum LoginStatus
    {
        [Attribute.Label("オンライン")]
        Online = 0,
        [Attribute.Label("取り込み中")]
        Busy,
        [Attribute.Label("退席中")]
        Away,
        [Attribute.Label("退席中")]
        AutoAway,
        [Attribute.Label("オフライン")]
        Offline,

        /// <summary>
        /// None aliases Online, so an unset status reads as online.
        /// </summary>
        None = Online
    }
}
