/*
 * How an equipment trigger identifies items: by type, id, series or trigger.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Trigger
{
    public enum EquipTrigeerType
    {
        /// <summary>
        /// Type, Id and Series are Browsable(false), leaving Trigger as the only browsable member.
        /// </summary>
        [Description("アイテムを種類で指定します。")]
        [Browsable(false)]
        [Label("種類")]
        Type,

        [Description("アイテムをIDでを指定します。")]
        [Label("指定アイテム")]
        [Browsable(false)]
        Id,

        [Browsable(false)]
        [Label("シリーズ")]
        [Description("アイテムのシリーズを指定します。")]
        Series,

        [Label("トリガー")]
        [Description("アイテムのトリガーを指定します。")]
        Trigger,
    }
}
