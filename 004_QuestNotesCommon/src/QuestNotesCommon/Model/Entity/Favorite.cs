/*
 * Stores a named URL that belongs to a user through UserId. The User navigation property is left
 * out of the data contract, and ToString gives the name for display.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Interface;
using Simple.OData.Client;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Model.Entity
{
    /// <summary>
    /// お気に入り情報
    /// </summary>
    [DataContract(IsReference = true)]
    public class Favorite : StructuralObjectBase, IEntity, ISerializedCloneable
    {
        /// <summary>
        /// お気に入りID
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// URL
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// ユーザー
        /// </summary>
        [IgnoreDataMemberAttribute]
        public virtual User User { get; set; }

        public override string ToString()
        {
            // Returns Name as stored, so an unnamed favorite displays as null.
            return Name;
        }
    }
}
