/*
 * Tracks a character's standing in one class through two levels: ActualLevel, which experience
 * raises, and Level, which Levelup raises and CanGetSkill keeps below ActualLevel. GiveExperience
 * converts experience into ActualLevel. Reset refunds CP for this class's skills and yields the
 * ones to delete. Setters notify bound views only when the value changes.
 */
namespace QuestNotesCommon.Model.Entity {
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using PhoneGapSharpCore;
    using PhoneGapSharpCore.Json;
    using QuestNotesCommon.Interface;
    using QuestNotesCommon.Manager;
    using QuestNotesCommon.Message;
    using QuestNotesCommon.Utility;

	[DataContract(IsReference = true)]
	public class CharacterClass : StructuralObjectBase, IEntity, ISerializedCloneable {
		/// <summary>
		/// Cap on ActualLevel: at this level GiveExperience adds no more experience.
		/// </summary>
		public const int MaxLevel = 5;

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string ClassId { get; set; }

		[DataMember]
		public string CharacterBaseId { get; set; }

        private bool IsEnabledField;
		[DataMember]
		public bool IsEnabled { 
            get { return IsEnabledField; }
            set
            { 
                if (IsEnabledField != value)
	            {
		            IsEnabledField = value;
                    this.RaisePropertyChanged(Capitalize.With("IsEnabled"));
	            }
            }
        }

        private int LevelField;
		[DataMember]
		public int Level 
        { 
            get { return LevelField; }
            set
            { 
                if (LevelField != value)
	            {
		            LevelField = value;
                    this.RaisePropertyChanged(Capitalize.With("Level"));
	            }
            }
        }

		[DataMember]
		public bool IsMainClass { get; set; }

        private int ExperienceField;
		[DataMember]
		public int Experience 
        { 
            get { return ExperienceField; }
            set
            { 
                if (ExperienceField != value)
	            {
		            ExperienceField = value;
                    this.RaisePropertyChanged(Capitalize.With("Experience"));
                    this.RaisePropertyChanged(Capitalize.With("NextRequireExperience"));
	            }
            }
        }

        private int ActualLevelField;
        [DataMember]
        public int ActualLevel
        {
            get { return ActualLevelField; }
            set
            {
                if (ActualLevelField != value)
                {
                    ActualLevelField = value;
                    this.RaisePropertyChanged(Capitalize.With("ActualLevel"));
                } 
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        [Bindable]
        public int NextRequireExperience 
        {
            get
            {
                // Experience still needed: 2 to the power (ActualLevel - 1), minus what is held.
                // At ActualLevel 3 with Experience 1 this is 4 - 1 = 3. At ActualLevel 0 the power
                // is 0.5, which the cast turns into 0.
                return (int)Math.Pow(2, ActualLevel - 1) - Experience;
            }
            set
            {
            }
        }

		[IgnoreDataMember]
		public virtual CharacterBase CharacterBase { get; set; }

		[DataMember]
		public virtual Class Class { get; set; }

        /// <summary>
        /// Returns true only when the added point completes a level. At ActualLevel 1 one call
        /// levels up; at ActualLevel 2 it takes two.
        /// </summary>
        public bool GiveExperience()
        {
            if (ActualLevel >= MaxLevel)
            {
                return false;
            }
            this.Experience += 1;
            if (this.NextRequireExperience == 0)
            {
                // Experience is reset after ActualLevel rises. Because Experience was at least 1,
                // the reset always raises the NextRequireExperience notification, which the
                // ActualLevel setter does not raise.
                this.ActualLevel += 1;
                this.Experience = 0;
                return true;
            }
            return false;
        }

        public void Levelup(string skillId)
        {
            // While the character's ActualLevel is nonzero, a message is logged and nothing is
            // sent or changed.
            if (UserDataManager.Character.ActualLevel != 0)
            {
                UserDataManager.MainView.LogView.AddMessage("レベルシンク中はクラスレベルを変更できません。", null);
                return;
            }
            ClassMessage message = new ClassMessage();
            message.Type = ClassMessageType.Up;
            message.SkillId = skillId;
            message.Class = new Class();
            message.Class.Id = this.Class.Id;
            UserDataManager.QuestNotesClient.SendMessage(message, false);
            // Level rises locally right after sending, without any check against ActualLevel here.
            this.Level += 1;
        }

		/// <summary>
		/// Lazy iterator: nothing happens until the caller enumerates it, and Level becomes 1 only
		/// after the whole sequence is read.
		/// </summary>
		public IEnumerable<CharacterSkill> Reset(CharacterBase characterBase) {
			Class cls = this.Class;
			// ToList takes a snapshot, so the caller can remove yielded skills while enumerating.
			foreach (CharacterSkill characterSkill in characterBase.CharacterSkill.ToList()) {
				if (characterSkill.IsTemp) {
					continue;
				}
        		if (characterSkill.Skill.RequireClass != cls.Id) {
        			continue;
        		}
    			// Refunds three CP per level above 1, so a level 4 skill gives back 9.
    			characterBase.PlayerCharacter.CP += (characterSkill.Level - 1) * 3;
				// カスタマイズされているスキルはレベルを１に（スキルは残る、効果はオフにされる）

				if(characterSkill.HasCustomizeData){
        			characterSkill.Level = 1;
        			characterSkill.Effect = null;
        			characterSkill.IsEnabled = false;
				}else{
				// そうでない場合は削除
					yield return characterSkill;
				}
			}
			// クラスレベルを１に。
			this.Level = 1;
		}

        public bool CanGetSkill()
        {
            if (UserDataManager.IsInQuest())
            {
                return false;
            }
            // For example, Level 2 with ActualLevel 3 passes this check.
            if (Level >= ActualLevel)
            {
                return false;
            }
            if (UserDataManager.Character.ActualLevel != 0)
            {
                return false;
            }
            return true;
        }
	}
}
