/*
 * A temp skill change identified by SkillId, with IsDeleted marking removal. Load caches a level-1
 * CharacterSkill for it, and ShowLog logs the change for party members of the current user
 * character.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Interface;

namespace QuestNotesCommon.Model.Character
{
    public class TempSkill : TempDataItemBase
    {
		[DataMember]
		public string SkillId
		{
			get;
			set;
		}
		[DataMember]
		public bool IsDeleted
		{
			get;
			set;
		}
		public override Task<IDetailData> Load()
		{
			// Ids starting with "local:" are not loaded. A placeholder CharacterSkill with that id
			// is cached and returned as an already-completed task.
			if (this.SkillId.StartsWith("local:"))
			{
				CharacterSkill characterSkill = new QuestNotesCommon.Model.Entity.CharacterSkill
				{
					LocalSourceId = this.SkillId,
					Id = this.SkillId,
					Level = 1
				};
				DataContainerManager.CharacterSkillContainer.Set(characterSkill);
				return TaskUtility.AsTask((IDetailData)characterSkill);
			}
			// The Skill is loaded first and then wrapped in a level-1 CharacterSkill whose Id is
			// the loaded Skill's Id. The continuation goes through ContinueWithOnDispatcher.
			return DataContainerManager.SkillContainer.GetOrLoadAsync(this.SkillId).ContinueWithOnDispatcher<Skill, IDetailData>(delegate(Task<Skill> p)
			{
				CharacterSkill characterSkill = new QuestNotesCommon.Model.Entity.CharacterSkill
				{
					Skill = p.Result,
					Id = p.Result.Id,
					Level = 1
				};
				DataContainerManager.CharacterSkillContainer.Set(characterSkill);
				return characterSkill;
			});
		}

        public override void ShowLog(QuestNotesCommon.Model.Entity.Character character)
        {
            // Nothing is logged for characters outside the current user character's party.
            if (character.IsSamePartyWith(Manager.UserDataManager.Character.Id))
            {
                var characterSkill = DataContainerManager.CharacterSkillContainer.Get(this.SkillId);
                character.SkillList.ShowMessage(this.IsDeleted, characterSkill);
            }
        }
	}
}
