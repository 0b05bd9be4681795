/*
 * Records an item that a character may drop, with a Rate counted out of 2000, and links it to the
 * character by CharacterId and to the item through Item. ToString shows the item's name next to
 * that rate.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;
using Simple.OData.Client;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// ドロップ情報
    /// キャラクターが特定条件下で所持を許可しているもの
    /// </summary>
    [DataContract(IsReference = true)]
    public class Drop
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// キャラクターID
        /// </summary>
        [DataMember]
        public string CharacterId { get; set; }

        /// <summary>
        /// 入手確率。/2000中の確率で、繰り返し存在すれば/20とかにできる
        /// </summary>
        [DataMember]
        public int Rate { get; set; }

        /// <summary>
        /// アイテムID
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }

        /// <summary>
        /// ナビゲーションプロパティ
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public virtual CharacterBase CharacterBase { get; set; }

        /// <summary>
        /// ドロップするアイテム本体
        /// </summary>
        [DataMember]
        public CharacterItem Item { get; set; }

        public override string ToString()
        {
            // The name is read through the IDetailData interface of Item. Rate 100 shows as "name
            // 100/2000", and a null Item throws here.
            return string.Format("{0}   {1}/2000", ((IDetailData)Item).Name, Rate);
        }
    }
}
