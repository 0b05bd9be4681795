/*
 * Data-only notice of gold and items moved into or out of the repository. The type sets the
 * direction, and the item ids list the character items involved.
 */
using System;
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ゴールド・アイテムの倉庫預け入れ、引出し通知
    /// </summary>
    public class RepositoryMessage : MessageBase
    {
        /// <summary>
        /// 倉庫に預けた、引出したゴールド
        /// 預けた場合は加算される
        /// </summary>
        [DataMember]
        public int Money { get; set; }

        /// <summary>
        /// 倉庫に預けた、引出したアイテム
        /// </summary>
        [DataMember]
        public string[] CharacterItemIds { get; set; }

        [DataMember]
        public RepositoryMessageType Type { get; set; }
    }
}
