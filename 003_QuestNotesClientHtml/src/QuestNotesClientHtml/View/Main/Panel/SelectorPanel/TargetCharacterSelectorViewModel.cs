/*
 * Lists the characters that an ITargetSelector picks as targets. Load asks TargetSelector for a
 * result, passing null, looks up each returned character id in the character container, and adds
 * the characters in the order the ids come back.
 */
using System.Linq;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Target;
using QuestNotesCommon;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Interface;

namespace QuestNotesClientHtml.View.Main.Panel.SelectorPanel
{
	public class TargetCharacterSelectorViewModel : SelectorViewModelBase<QuestNotesCommon.Model.Entity.Character>
	{
		public ITargetSelector TargetSelector { get; set; } 

		public override Task Load()
		{
			this.Items.Clear();
			
			// TargetSelector must be set before Load. The Select is lazy, so each container lookup
			// happens only as the loop below runs.
			var targetItems = TargetSelector.GetTargetResult(null).TargetCharacterIds.Select(p=>DataContainerManager.CharacterContainer.Get(p));


			foreach (var item in targetItems)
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
}
