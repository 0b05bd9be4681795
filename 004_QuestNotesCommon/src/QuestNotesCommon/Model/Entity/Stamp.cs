using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
	/// <summary>
	/// IsReference lets one Stamp be shared by several UserStamp records. The UserStamp list is
	/// excluded from both serializers.
	/// </summary>
	[DataContract(IsReference = true)]
	public class Stamp : PhoneGapSharpCore.StructuralObjectBase, Interface.IEntity, Interface.ISerializedCloneable
	{
		/// <summary>
		/// Stamp ID
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// Stamp の URL
		/// </summary>
		[DataMember]
		public string Url { get; set; }

		/// <summary>
		/// Stamp の名前
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// この Stamp を削除したかどうか
		/// </summary>
		[DataMember]
		public bool IsDeleted { get; set; }

		/// <summary>
		/// Stamp を作成した User の ID
		/// </summary>
		[DataMember]
		public string UserId { get; set; }

		/// <summary>
		/// この Stamp に紐づく UserStamp エンティティ
		/// </summary>
		[XmlIgnore]
		[IgnoreDataMember]
		public virtual List<UserStamp> UserStamp { get; set; }
	}
}
