/*
 * Carries a variable change from another character. The consumer applies it to the variable
 * manager under a lock.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
	public class VariableMessage : CallbackMessageBase
	{
		[DataMember, ValueLength(100)]
		public string VariableId
		{
			get;
			set;
		}

		[DataMember, ValueLength(2000)]
		public string Value
		{
			get;
			set;
		}

		[DataMember, ValueLength(50)]
		public string Locker
		{
			get;
			set;
		}

		[DataMember]
		public VariableType VariableType
		{
			get;
			set;
		}

		[DataMember]
		public VariableOperationType OperationType
		{
			get;
			set;
		}

		[DataMember]
		public string ContextId
		{
			get;
			set;
		}
	}

	public static class VariableExtend
	{
		/// <summary>
		/// Both Private and Local count as private; other types do not.
		/// </summary>
		public static bool IsPrivate(this VariableType type)
		{
			if (type == VariableType.Private || type == VariableType.Local)
			{
				return true;
			}

			return false;
		}
	}

	[ConsumerType(typeof(VariableMessage))]
	public class VariableMessageConsumer : MessageConsumerBase<VariableMessage>
	{
		public override void Invoke()
		{
			if (this.Message.FromCharacterId != UserDataManager.Character.Id)
			{
				// Locking VariableManager keeps the locker check, the update and the monitor
				// notice together against other code that locks the same object.
				lock (UserDataManager.VariableManager)
				{
					if (UserDataManager.VariableManager.ValidateLocker(this.Message.VariableId, this.Message.Locker))
					{
						// A null Value deletes the variable. Otherwise the value is set and the
						// locker recorded.
						if (this.Message.Value != null)
						{
							UserDataManager.VariableManager.Set(this.Message.VariableId, this.Message.Value, null);
							UserDataManager.VariableManager.SetLocker(this.Message.VariableId, this.Message.Locker);
						}
						else
						{
							UserDataManager.VariableManager.Delete(this.Message.VariableId, null);
						}
					}

					// The monitor is notified whenever ContextId is set, even if the locker check
					// failed.
					if (!string.IsNullOrEmpty(this.Message.ContextId))
					{
						UserDataManager.VariableManager.VariableMonitor.OnValueSet(this.Message.VariableId);
					}
				}
			}
		}
	}
}
