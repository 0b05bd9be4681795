using System.Runtime.Serialization;

namespace QuestNotesCommon.Model.Entity
{	
	/// <summary>
	/// IsReference keeps shared instances as references when serialized. User is excluded, so only
	/// UserId travels.
	/// </summary>
	[DataContract(IsReference = true)]
	public class Block : Interface.IEntity, Interface.ISerializedCloneable
	{
		/// <summary>
		/// Block ID
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// Block の種類がキャラクターの場合そのキャラクター名、Word の場合その文字列
		/// </summary>
		[DataMember]
		public string Target { get; set; }

		/// <summary>
		/// Block の種類がキャラクターかどうか
		/// </summary>
		[DataMember]
		public bool IsCharacter { get; set; }

		/// <summary>
		/// Block を作成した User の ID
		/// </summary>
		[DataMember]
		public string UserId { get; set; }

		/// <summary>
		/// この Block に紐づく User エンティティ
		/// </summary>
		[IgnoreDataMember]
		public virtual User User { get; set; }

		/// <summary>
		/// Target holds a character name or a word, and the prefix shows which.
		/// </summary>
		public override string ToString()
		{
			if (this.IsCharacter)
			{
				return "[キャラクター]" + this.Target;
			}
			else
			{
				return "[ワード]" + this.Target;
			}
			
		}
	}
}
