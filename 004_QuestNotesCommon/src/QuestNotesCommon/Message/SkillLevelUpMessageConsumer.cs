/*
 * Applies a skill level-up for a character. It finds the character and its skill, raises the
 * level, appends the message's effect, and refreshes the character's revision.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Message
{
	[ConsumerType(typeof(SkillLevelUpMessage))]
	public class SkillLevelUpMessageConsumer : MessageConsumerBase<SkillLevelUpMessage>
	{
		public override void Invoke()
		{
			var character = DataContainer.DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);

			if (character != null)
			{
				// スキルを取得
				var skill = character.CharacterBase.CharacterSkill.Find(this.Message.CharacterSkillId);

				// If the skill is missing, only the revision refresh below runs.
				if (skill != null)
				{
					// LVアップし
					skill.Level++;

					// 効果を追加
					skill.EffectListOwn.Add(this.Message.EffectData);

					// Logs only when the sender is the local user and the container returned that
					// same character instance.
					if (this.Message.FromCharacterId == UserDataManager.Character.Id && character == UserDataManager.Character)
					{
						// メッセージ通知
						UserDataManager.MainView.LogView.AddMessage(string.Format("[{0}]のスキルLVが{1}になりました。", ((IDetailData)skill).Name, skill.Level), skill);
					}
				}

				// リビジョン更新
				character.RefreshRevision();
			}
		}
	}
}
