using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
	/// <summary>
	/// Stamp is serialized with this record but User is not. With IsReference, a Stamp that is
	/// shared is written only once.
	/// </summary>
	[DataContract(IsReference = true)]
	public class UserStamp : PhoneGapSharpCore.StructuralObjectBase , Interface.IEntity, Interface.ISerializedCloneable
	{
		/// <summary>
		/// UserStamp ID
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// User の ID
		/// </summary>
		[DataMember]
		public string UserId { get; set; }

		/// <summary>
		/// Stamp の ID
		/// </summary>
		[DataMember]
		public string StampId { get; set; }

		/// <summary>
		/// UserStamp に紐づく User エンティティ
		/// </summary>
		[IgnoreDataMember]
		[XmlIgnore]
		public virtual User User { get; set; }

		/// <summary>
		/// UserStamp に紐づく Stamp エンティティ
		/// </summary>
		[DataMember]
		public virtual Stamp Stamp { get; set; }
	}
}
