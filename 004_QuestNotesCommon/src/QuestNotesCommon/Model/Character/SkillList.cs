/*
 * Keeps an observable list of a character's learned skills merged with pending temporary skill
 * changes. The constructor copies the character's CharacterSkill collection and subscribes to
 * change events on it and on TempData.TempSkillList. It then replays the temp entries already
 * present, so List starts in the merged state. Later Add and Remove notifications from either
 * source are mirrored into List, and ShowMessage separately logs a learned or forgotten skill.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PhoneGapSharpCore;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Character
{
	public class SkillList : StructuralObjectBase
	{
		Entity.Character _character;
		public SkillList(Entity.Character character)
		{
			_character = character;
			// List is a copy, so later edits to List do not touch the character's own collection.
			List = new ObservableCollection<CharacterSkill>(_character.CharacterBase.CharacterSkill);
			_character.CharacterBase.CharacterSkill.CollectionChanged += CharacterSkill_CollectionChanged;
			_character.TempData.TempSkillList.CollectionChanged += TempSkillList_CollectionChanged;
			foreach (var item in _character.TempData.TempSkillList)
			{
				ApplyTempSkill(true, item);
			}
		}

		/// <summary>
		/// A temp entry whose IsDeleted equals isAdd removes the skill; otherwise the skill is
		/// added from the container. So adding a deleted entry removes the skill, and removing that
		/// entry later adds it back.
		/// </summary>
		private void ApplyTempSkill(bool isAdd, TempSkill newItem)
		{
			if (newItem.IsDeleted == isAdd)
			{
				// Only the first entry with the same skill id is removed, and no match does
				// nothing.
				var target = List.Where(p => p.Skill.Id == newItem.SkillId).FirstOrDefault();
				if (target != null)
				{
					List.Remove(target);
				}
			}
			else
			{
				var ct = DataContainerManager.CharacterSkillContainer.Get(newItem.SkillId);
				List.Add(ct);
			}
		}

		void TempSkillList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Remove are handled; Reset, Replace and Move notifications leave List
			// unchanged.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (TempSkill newItem in e.NewItems.OfType<TempSkill>())
				{
					ApplyTempSkill(true, newItem);
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				foreach (TempSkill newItem in e.OldItems.OfType<TempSkill>())
				{
					ApplyTempSkill(false, newItem);
				}
			}
		}

		void CharacterSkill_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (CharacterSkill newItem in e.NewItems.OfType<CharacterSkill>())
				{
					List.Add(newItem);
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				foreach (CharacterSkill newItem in e.OldItems.OfType<CharacterSkill>())
				{
					if (List.Contains(newItem))
					{
						List.Remove(newItem);
					}
				}
			}
		}

		public void ShowMessage(bool isDeleted, CharacterSkill characterSkill)
		{
			var record = characterSkill;
			if (isDeleted)
			{
				UserDataManager.MainView.LogView.AddMessage(string.Format("[{0}]を忘れました。", ((IDetailData)record).Name), record);
				TutorialUtility.ShowTutorial(Enums.TutorialType.TempDelete);
			}
			else
			{
				if (UserDataManager.ConfigData.IsShowDetailView(characterSkill))
				{
					DependencyUtility.Current.ShowAutoClosableDetailViewTaskAsync(characterSkill);
				}
				UserDataManager.MainView.LogView.AddMessage(string.Format("[{0}]を覚えました。", ((IDetailData)characterSkill).Name), characterSkill);
			}
		}

		public ObservableCollection<CharacterSkill> List { get; private set; }
	}
}
