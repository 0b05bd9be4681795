/*
 * Holds one friend link with a label, a friendship value and a state. The state is stored as a
 * string for serialization and exposed as the FriendState enum. Setting FriendState rewrites that
 * string, refreshes the target character's message, and notifies bound views of State, FriendState
 * and IsAccepted together.
 */
namespace QuestNotesCommon.Model.Entity {
	using System.Runtime.Serialization;
	using System.Xml.Serialization;
    using PhoneGapSharpCore;
	using PhoneGapSharpCore.Json;
	using QuestNotesCommon.Interface;
    using QuestNotesCommon.Utility;

	[DataContract(IsReference = true)]
	public class CharacterFriend : StructuralObjectBase, IEntity, ISerializedCloneable {
		public const int MaxFrinedCount = 50;

		public CharacterFriend() {
		}

		[DataMember]
		public string Id { get; set; }

		[IgnoreDataMember]
		public string Owner { get; set; }

		[IgnoreDataMember]
		public string Character { get; set; }

		[DataMember]
		public string Label { get; set; }

		[DataMember]
		public int Friendship { get; set; }

		[DataMember]
		public string State { get; set; }

		[IgnoreDataMember]
		[XmlIgnore]
		public FriendState FriendState {
			// Parses the stored string on every read.
			get { return this.State.ToEnum<FriendState>(); }
			set {
				this.State = value.ToString();
				// Casting to object compares by reference, bypassing any overloaded equality
				// operator.
				if ((object)this.PlayerCharacterTarget != null) {
					this.PlayerCharacterTarget.RefreshMessage();
				}
				this.RaisePropertyChanged(Capitalize.With("State"));
				this.RaisePropertyChanged(Capitalize.With("FriendState"));
                this.RaisePropertyChanged(Capitalize.With("IsAccepted"));
			}
		}

        [XmlIgnore]
        [IgnoreDataMember]
        [Bindable]
        public bool IsAccepted
        {
            get { return FriendState == FriendState.None; }
        }

		[IgnoreDataMember]
		public virtual PlayerCharacter PlayerCharacter { get; set; }
		
		private PlayerCharacter PlayerCharacterTargetField;
		[Bindable]
		[DataMember]
		public virtual PlayerCharacter PlayerCharacterTarget {
			get { return this.PlayerCharacterTargetField; }
			set {
				// Notifies even when the same target is assigned again.
				this.PlayerCharacterTargetField = value;
				this.RaisePropertyChanged(Capitalize.With("PlayerCharacterTarget"));
			}
		}
	}
}
