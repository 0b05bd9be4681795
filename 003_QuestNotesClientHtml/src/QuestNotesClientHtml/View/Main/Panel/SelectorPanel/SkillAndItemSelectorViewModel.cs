/*
 * Gathers every skill and every item of the current character into one IDetailData list, with no
 * filtering and without BindCollection.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class SkillAndItemSelectorViewModel : SelectorViewModelBase<IDetailData>
	{
		public override Task Load()
		{
			this.Items.Clear();

			var skillList = UserDataManager.Character.SkillList;
			var itemList = UserDataManager.Character.CharacterBase.CharacterItem;

			// Skills are added before items, so the list shows all skills first, then all items.
			foreach (var item in skillList.List)
			{
				this.Items.Add(item);
			}

			foreach (var item in itemList)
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
