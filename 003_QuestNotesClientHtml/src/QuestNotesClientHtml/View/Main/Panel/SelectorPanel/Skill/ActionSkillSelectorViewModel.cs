/*
 * Lists the skills of the assigned Character whose timing type is Action. Character must be set
 * before Load, which binds Items to that skill list with the Action predicate and then copies in
 * the matching skills.
 */
using System;
using QuestNotesCommon.Model.Entity;
using System.Linq;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Enums;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill
{
    public class ActionSkillSelectorViewModel : SelectorViewModelBase<CharacterSkill>
	{
		public QuestNotesCommon.Model.Entity.Character Character { get; set; }

		public override System.Threading.Tasks.Task Load()
		{
			this.Items.Clear();

			// The Action test is written in two separate lambdas, here and in the loop below, so
			// keep them in step when changing either.
			this.BindCollection(this.Character.SkillList.List, p => p.Skill.SkillTimingType == SkillTimingType.Action);

			foreach (var item in this.Character.SkillList.List.Where(p => p.Skill.SkillTimingType == SkillTimingType.Action))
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
