using System.Runtime.Serialization;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 商店でのゴールド・アイテムの売買通知
    /// </summary>
    public class ShopMessage : MessageBase
    {
        /// <summary>
        /// 購入したアイテムのキャラクターアイテムID
        /// </summary>
        [DataMember]
        public string[] BuyIds { get; set; }

        /// <summary>
        /// 売却したアイテムのアイテムID
        /// </summary>
        [DataMember]
        public string[] SellIds { get; set; }

        /// <summary>
        /// キャラクターが保持しているゴールド
        /// </summary>
        [DataMember]
        public int Money { get; set; }
    }
}
