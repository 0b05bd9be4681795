/*
 * Lists the Reaction-timed skills of the assigned Character. Load reads that Character's skill
 * list, so Character must be set first, then binds Items with the Reaction predicate and adds
 * every matching skill.
 */
using System.Linq;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill
{
	public class ReactionSkillSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.CharacterSkill>
	{
		public QuestNotesCommon.Model.Entity.Character Character{ get;set;}

		public override System.Threading.Tasks.Task Load()
		{
			this.Items.Clear();

			// The same Reaction test appears again in the loop below; change both together.
			this.BindCollection(this.Character.SkillList.List, p => p.Skill.SkillTimingType == SkillTimingType.Reaction);

			foreach (var item in this.Character.SkillList.List.Where(p => p.Skill.SkillTimingType == SkillTimingType.Reaction))
			{
				this.Items.Add(item);
			}

			return null;
		}

		public override string SelectButtonText
		{
			get { return "使用"; }
		}
	}
}
