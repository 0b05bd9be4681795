/*
 * Enables the received class on the sender's character. A disabled CharacterClass with the same
 * ClassId is reused; otherwise a new entry starting at level 1 is added. In both cases the entry
 * becomes enabled and the main class before RefreshClassState runs. When the sender is the local
 * user, or shares a party with them, a level-up sound, a log line naming the class and the class
 * tutorial follow.
 */
using System;
using System.Linq;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Manager;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(ClassMessage))]
    public class ClassMessageConsumer : MessageConsumerBase<ClassMessage>
    {
        /// <summary>
        /// Returns the first entry that is both disabled and has a matching ClassId, or null.
        /// Enabled entries are never returned, so when only an enabled entry for that class exists,
        /// Invoke adds a new one.
        /// </summary>
        private CharacterClass GetDisalbedClass(Character character, string classId)
        {
            return character.CharacterBase.CharacterClass.Where(p => p.IsEnabled == false && p.ClassId == classId).FirstOrDefault();
        }

        public override void Invoke()
        {
            Class gotClass = this.Message.Class;
            Character character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);

            if (character != null)
            {
                CharacterClass characterClass = GetDisalbedClass(character, gotClass.Id);
                if (characterClass == null)
                {
                    characterClass = new CharacterClass() { Class = gotClass, Level = 1, ActualLevel = 1, ClassId = gotClass.Id };
                    character.CharacterBase.CharacterClass.Add(characterClass);
                }
                // Both flags are set before RefreshClassState, so that call sees this entry as
                // enabled and main.
                characterClass.IsEnabled = true;
                characterClass.IsMainClass = true;
                character.CharacterBase.RefreshClassState();

                if (this.Message.FromCharacterId == UserDataManager.Character.Id)
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");

                    UserDataManager.MainView.LogView.AddMessage(gotClass.Name + "になりました。");

                    TutorialUtility.ShowTutorial(gotClass);
                }
                else if (character.IsSamePartyWith(UserDataManager.Character.Id))
                {
                    UserDataManager.SoundManager.PlaySystemSound("Sound/levelup.mp3");

                    var render = String.Format("{0}が[{1}]になりました。", character.Name, gotClass.Name);
                    UserDataManager.MainView.LogView.AddMessage(render);

                    TutorialUtility.ShowTutorial(gotClass);
                }
            }
        }
    }
}
