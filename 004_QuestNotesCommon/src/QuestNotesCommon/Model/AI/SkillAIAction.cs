/*
 * AI action that casts a skill: CreateActionData maps the configured skill to the character's own
 * usable entry and loads it, and Prepare fetches the skill definition.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Action;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Model.AI
{
	public class SkillAIAction : AIActionBase
	{
		public string SkillId { get; set; }

		public override ActionData CreateActionData(string characterId)
		{
			var ret = base.CreateActionData(characterId);
			ret.ActionType = ActionType.Skill;
			// If no id resolves, null is returned instead of an action.
			ret.EffectableDataId = this.GetSkillId(characterId, this.SkillId);
			if (string.IsNullOrEmpty(ret.EffectableDataId)) return null;
			ret.Load();
			return ret;
		}

		/// <summary>
		/// Uses the id of the first available entry for this skill; a player character without such
		/// an entry gets null, and any other character falls back to the raw skill id.
		/// </summary>
		private string GetSkillId(string characterId, string skillId)
		{
			var character = DataContainerManager.CharacterContainer.Get(characterId);
			var characterSkill = character.SkillList.List.Where(p => p.IsAvailable()).Where(p => p.Skill.Id == skillId).FirstOrDefault();
			if (characterSkill != null) return characterSkill.Id;
			if (character.CharacterBase.IsPlayerCharacter) return null;
			return skillId;
		}

		public override string ToString()
		{
			IDetailData data = DataContainerManager.SkillContainer.Get(SkillId);
			if (data == null) return "スキル:" + SkillId;
			return string.Format("{0}", data.Name);
		}
		public override Task Prepare()
		{
			return DataContainerManager.SkillContainer.GetOrLoadAsync(SkillId);
		}
	}
}
