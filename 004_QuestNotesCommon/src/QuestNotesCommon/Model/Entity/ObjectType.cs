/*
 * Kinds of object on a board, each with a display label.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Model.Entity
{
    public enum ObjectType
    {
        [Label("NPC")]
        NonPlayer,
        
        [Label("PC")]
        Player,

        [Label("オブジェクト")]
        Object,

        [Label("アイテムオブジェクト")]
        Item,

        [Label("チップオブジェクト")]
        TipObject,

        [Label("その他")]
        Other,

        /// <summary>
        /// None and Npc both equal NonPlayer, value 0, so a default ObjectType is a non-player.
        /// </summary>
        None = NonPlayer,

        Npc = NonPlayer
    }
}
