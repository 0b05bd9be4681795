/*
 * A party-scoped variable entity serialized by data contract. Its Value setter raises a property
 * change and OnValueChanged only when the string differs. LastUpdate is stored as JSON in Locker,
 * and PrivateId is derived from Id.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;
using PhoneGapSharpCore;
using QuestNotesCommon.Model.Variable;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace QuestNotesCommon.Model.Entity
{
	[DataContract(IsReference = true)]
	public class PartyVariable : VariableBase, Interface.IEntity, ISharedVariable, Interface.ISerializedCloneable
	{
		/// <summary>
		/// Variable ID
		/// </summary>
		[DataMember]
		public string Id { get; set; }

		/// <summary>
		/// Variable の値
		/// </summary>
		[DataMember]
		public string Value
		{
			get
			{
				return this.ValueField;
			}
			set
			{
				// Because the value is compared before it is assigned, setting the same string
				// raises nothing; the field is updated first, so handlers read the new value.
				if (this.ValueField != value)
				{
					//値が変わっていたら
					this.ValueField = value;
					RaisePropertyChanged(Capitalize.With("Value"));
					this.OnValueChanged();
				}
			}
		}
		private string ValueField;

		/// <summary>
		/// パーティー ID
		/// </summary>
		[DataMember]
		public string PartyId { get; set; }

		[XmlIgnore]
		[IgnoreDataMember]
		public string PrivateId {
			get {
				// Returns the part after the last '@', so "p1@count" gives "count". When there is
				// no '@', LastIndexOf gives -1 and Remove(0, 0) returns the whole Id.
				return this.Id.Remove (0, this.Id.LastIndexOf ("@") + 1);
			}
		}

		/// <summary>
		/// 最終更新日時をJSONで保持する
		/// </summary>
		[DataMember]
		public string Locker { get; set; }


		/// <summary>
		/// この Variable に紐づく Party エンティティ
		/// </summary>
		[IgnoreDataMember]
		public virtual Party Party { get; set; }

		[XmlIgnore]
		[IgnoreDataMember]
		public VariableDeclare Declare { get; set; }

		[XmlIgnore]
		[IgnoreDataMember]
		public DateTime LastUpdate {
			// Each get deserializes Locker again and each set rewrites it, so the two always
			// agree.
			get { return SerializeUtility.DeserializeJson<DateTime> (this.Locker); }
			set { this.Locker = SerializeUtility.SerializeJson (value); }
		}

		/// <summary>
		/// ファイル編集用の文字列
		/// </summary>
		[IgnoreDataMember]
		[XmlIgnore]
		public string OriginalValue { get; set; }
	}
}
