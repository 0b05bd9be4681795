/*
 * View model for the character-creation wizard, extending the shared register-character view
 * model. It builds a new Character with Sex true, Age 1, a linked PlayerCharacter at CP 20 and a
 * default face image, and keeps the image in step with Sex, Age and ThumbnailIndex. The bindable
 * properties raise a change notification only when the value actually changes. LoadClassData and
 * LoadSkillData fill Classes and BasicSkills from the base class's loaders through dispatcher
 * continuations, with skills cloned and capped at level 3 for player editing.
 */
using Newtonsoft.Json;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Json;
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Utility;
using QuestNotesCommon.ViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace QuestNotesClientHtml.View.Entrance.CreateCharacter
{
    using BindableAttribute = PhoneGapSharpCore.Json.BindableAttribute;

    public class CreateCharacterViewModel : QuestNotesCommon.ViewModel.Entrance.RegisterCharacterViewModel
    {
        /// <summary>
        /// Turned false by the skill tab when the points reach zero and back to true on reset.
        /// </summary>
        bool CanLevelUpField;
        [Bindable]
        public bool CanLevelUp
        {
            get { return CanLevelUpField; }
            set
            {
                if (CanLevelUpField != value)
                {
                    CanLevelUpField = value;
                    RaisePropertyChanged("CanLevelUp".With());
                }
            }
        }

        /// <summary>
        /// Default-image position 0..2 set by the basic tab; it is a plain property and raises no
        /// notification.
        /// </summary>
        public int ThumbnailIndex { get; set; }

        /// <summary>
        /// 画像を切り替える
        /// </summary>
        public void SetCharacterImage()
        {
            var ch = Character;
            // Sex is nullable, so .Value throws InvalidOperationException when it has no value.
            var url = GetDefaultCharacterImage(ch.CharacterBase.Sex.Value, (AgeType)ch.CharacterBase.Age, ThumbnailIndex);
            // Replaces any image uploaded earlier.
            ch.CharacterBase.FaceImage = url;
        }

        Character CharacterField;
        [Bindable]
        public Character Character
        {
            get { return CharacterField; }
            set
            {
                if (CharacterField != value)
                {
                    CharacterField = value;
                    RaisePropertyChanged("Character".With());
                }
            }
        }

        ObservableCollection<CharacterSkill> BasicSkillsField;
        [Bindable]
        public ObservableCollection<CharacterSkill> BasicSkills
        {
            get { return BasicSkillsField; }
            set
            {
                if (BasicSkillsField != value)
                {
                    BasicSkillsField = value;
                    RaisePropertyChanged("BasicSkills".With());
                }
            }
        }

        int SkillPointField;
        [Bindable]
        public int SkillPoint
        {
            get { return SkillPointField; }
            set
            {
                if (SkillPointField != value)
                {
                    SkillPointField = value;
                    RaisePropertyChanged("SkillPoint".With());
                }
            }
        }

        public Task LoadSkillData()
        {
            // 初期スキルを取得(作成用の複製: 読み込んだスキルはキャッシュのものなので変えない)
            return LoadSkills().ContinueWithOnDispatcher(p =>
                {
                    // BasicSkills is not cleared first, so each call appends another full set.
                    foreach (var s in p.Result.CloneList())
                    {
                        // ユーザ設定可能にしておく
                        s.IsEnableUserLevelup = true;
                        // The cap of 3 equals the starting SkillPoint, so all three points can go
                        // into one skill.
                        s.MaxLevel = 3;
                        var obj = new CharacterSkill
                        {
                            Skill = s
                        };
                        BasicSkills.Add(obj);
                    }
                });
        }

        ObservableCollection<Checkable<Class>> ClassesField;
        [Bindable]
        public ObservableCollection<Checkable<Class>> Classes
        {
            get { return ClassesField; }
            set
            {
                if (ClassesField != value)
                {
                    ClassesField = value;
                    RaisePropertyChanged("Classes".With());
                }
            }
        }

        public Task LoadClassData()
        {
            return LoadClasses().ContinueWithOnDispatcher(p =>
            {
                // Each class becomes a Checkable whose IsChecked and Value are read by
                // GetSelectedClasses; like the skills, entries are appended without clearing.
                foreach (var s in p.Result.ToRadioCheckables())
                {
                    Classes.Add(s);
                }
            });
        }

        public CreateCharacterViewModel()
        {
            // These starting values must match the skill tab's reset values.
            CanLevelUp = true;
            SkillPoint = 3;
            Character = new Character();
            // Sex and Age are set before FaceImage below, because the image is chosen from them.
            Character.CharacterBase = new CharacterBase
            {
                Sex = true,
                Age = 1,
            };

            // The PlayerCharacter points back to the same CharacterBase that owns it.
            Character.CharacterBase.PlayerCharacter = new PlayerCharacter
            {
                CharacterBase = Character.CharacterBase
            };

            // Uses Sex true and index 0 directly, matching the values just set and
            // ThumbnailIndex's default.
            Character.CharacterBase.FaceImage = GetDefaultCharacterImage(true, (AgeType)Character.CharacterBase.Age, 0);
            Character.CharacterBase.PlayerCharacter.CP = 20;

            // Subscribed after the initial image is set, so construction does not re-run
            // SetCharacterImage; later Sex or Age changes do.
            Character.CharacterBase.PropertyChanged += CharacterBase_PropertyChanged;

            // Both collections must exist before LoadClassData and LoadSkillData add to them.
            Classes = new ObservableCollection<Checkable<Class>>();
            BasicSkills = new ObservableCollection<CharacterSkill>();
        }

        void CharacterBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Age is matched through IsPropertyOf and Sex by a plain name comparison; other
            // property changes leave the image alone.
            if (e.IsPropertyOf("Age".With()) || e.PropertyName == "Sex")
            {
                SetCharacterImage();
            }
        }
    }
}
