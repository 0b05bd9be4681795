/*
 * Callback payload for an equip change on TargetCharacterId at EquipPosition. A null or empty
 * CharacterItemId means unequip that slot; otherwise the item with that id is equipped.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 装備描画メッセージ
    /// </summary>
    public class EquipMessage : CallbackMessageBase
    {
        [DataMember]
        [ValueLength(50)]
        public string TargetCharacterId { get; set; }

        [DataMember]
        [ValueLength(50)]
        public string CharacterItemId { get; set; }

        [DataMember]
        public EquipPositions EquipPosition { get; set; }
    }
}
