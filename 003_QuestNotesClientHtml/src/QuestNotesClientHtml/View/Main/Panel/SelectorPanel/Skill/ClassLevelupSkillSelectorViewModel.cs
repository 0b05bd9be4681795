/*
 * Lists the skills offered when the assigned CharacterClass levels up. Load asks
 * ClassLevelUpViewModel for the skills and, on the dispatcher, wraps each one in a new
 * CharacterSkill before adding it to Items. Unlike its sibling view models, it returns that task.
 */
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.ViewModel;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill
{
	public class ClassLevelupSkillSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.CharacterSkill>
	{
		public CharacterClass CharacterClass { get; set; }
		
		public override System.Threading.Tasks.Task Load()
		{
			this.Items.Clear();

			var levelUpViewModel = new ClassLevelUpViewModel();

			// Items is cleared at once but filled only when the returned task continues, so
			// callers must await it to see the results.
			return levelUpViewModel.Load(this.CharacterClass).ContinueWithOnDispatcher(p =>
			{
				foreach(var item in p.Result)
				{
					// Each wrapper carries only its Skill; no other CharacterSkill member is set
					// here.
					CharacterSkill skill = new CharacterSkill();
					skill.Skill = item;
					this.Items.Add(skill);
				}
			});
		}

		public override string SelectButtonText
		{
			get { return "習得"; }
		}
	}
}
