/*
 * Applies a locally added character, item or skill to the scenario data. The payload is
 * deserialized into the matching entity and passed to the Update method with a predicate matching
 * entries whose LocalSourceId equals the entity's id.
 */
namespace QuestNotesCommon.Message
{
	using System;
	using QuestNotesCommon.Dependency;
	using QuestNotesCommon.Manager;
	using QuestNotesCommon.Model.Entity;
	using QuestNotesCommon.Utility;

	[ConsumerType(typeof(DatabaseMessage))]
	public class DatabaseMessageConsumer : MessageConsumerBase<DatabaseMessage>
	{
		public override void Invoke()
		{
			// Any message that is not both local and an Add throws; a local Add of another record
			// type passes through with no effect.
			if (this.Message.IsLocal && this.Message.DataOperation == DataOperations.Add)
			{
				if (this.Message.DatabaseMessageType == DatabaseMessageType.Character)
				{
					var character = SerializeUtility.Deserialize<CharacterBase>(this.Message.SerializedData);
					UserDataManager.ScenarioData.UpdateCharacter(character, p => p.LocalSourceId == character.Id);
				}

				if (this.Message.DatabaseMessageType == DatabaseMessageType.Item)
				{
					var item = SerializeUtility.Deserialize<Item>(this.Message.SerializedData);
					UserDataManager.ScenarioData.UpdateItem(item, p => p.LocalSourceId == item.Id);
				}

				if (this.Message.DatabaseMessageType == DatabaseMessageType.Skill)
				{
					var skill = SerializeUtility.Deserialize<Skill>(this.Message.SerializedData);
					UserDataManager.ScenarioData.UpdateSkill(skill, p => p.LocalSourceId == skill.Id);
				}
			}
			else
			{
				throw new InvalidOperationException("only [local data & add] is approved");
			}
		}
	}
}
