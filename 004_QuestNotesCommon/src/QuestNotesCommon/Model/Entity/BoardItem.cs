/*
 * Records a character item placed on a board, with its grid coordinates and owning board.
 * SetupBoardObject turns it into a BoardObject of type Item at (LocationX, LocationY) and stores
 * it on the item. The Board and BoardObject links are not serialized, so they have to be set again
 * after loading.
 */
using System.Xml.Serialization;
using PhoneGapSharpCore.Json;
using System.Runtime.Serialization;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// ボードに置かれたキャラクターアイテムエンティティ
    /// </summary>
    [DataContract(IsReference=true)]
    public class BoardItem: IEntity,ISerializedCloneable
    {
        #region //フィールド

            [DataMember] public string Id {get; set;}
            [DataMember] public int LocationX {get; set;}
            [DataMember] public int LocationY {get; set;}
            [DataMember] public string CharacterItemId {get; set;}
            [DataMember] public string BoardId {get; set;}
            [DataMember] public bool IsRare {get; set;}

            [IgnoreDataMemberAttribute] [XmlIgnore] public virtual Board Board {get; set;}
            [DataMember] public virtual CharacterItem CharacterItem {get; set;}

            [IgnoreDataMemberAttribute] [XmlIgnore] public virtual BoardObject BoardObject {get; set;}

        #endregion

        #region //初期化

            /// <summary>
            /// Requires CharacterItem to be set. The BoardObject takes the CharacterItem's Id, not
            /// this item's own Id. Each call replaces any earlier BoardObject with a new one.
            /// </summary>
            public void SetupBoardObject()
            {
                var boardObject = new BoardObject();
                boardObject.DetailData = this.CharacterItem;
                boardObject.Id = this.CharacterItem.Id;
                boardObject.ObjectType = ObjectType.Item;
                boardObject.Location = new Location(this.LocationX, this.LocationY);
                this.BoardObject = boardObject;
            }

        #endregion
    }
}
