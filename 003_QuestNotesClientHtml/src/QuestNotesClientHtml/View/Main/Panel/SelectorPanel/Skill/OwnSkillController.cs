/*
 * Lists the current character's skills that report IsAvailable, for selection. Load binds Items to
 * the character's skill list through the virtual Filter, which subclasses may narrow, and copies
 * the matching skills in. The internal class declared below has no members.
 */
using System;
using System.Linq;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel.Skill
{
	public class OwnSkillSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.CharacterSkill>
	{
		protected virtual Predicate<QuestNotesCommon.Model.Entity.CharacterSkill> Filter
		{
			get
			{
				return p =>
				{
					if (!p.IsAvailable())
					{
						return false;
					}

					return true;
				};
			}
		}

		public override System.Threading.Tasks.Task Load()
		{
			this.Items.Clear();

			// The same Filter goes to BindCollection and to the initial fill, and Items is cleared
			// first so that repeated loads add no duplicates.
			this.BindCollection(QuestNotesCommon.Manager.UserDataManager.Character.SkillList.List, this.Filter);

			foreach (var item in QuestNotesCommon.Manager.UserDataManager.Character.SkillList.List.Where(p => this.Filter(p)))
			{
				this.Items.Add(item);
			}

			return null;
		}

		public override string SelectButtonText
		{
			get { return "選択"; }
		}
	}

	internal class SkillTypeOnwSkillSelectorViewModel
	{

	}
}
