/*
 * Sends a skill level-up request for CharacterSkill, which must be set before the call, unless
 * level sync is active (ActualLevel nonzero). It deducts 3 CP locally right after sending, without
 * waiting for a reply.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.ViewModel
{
    public class SkillLevelUpViewModel : StructuralObjectBase
    {
        public CharacterSkill CharacterSkill { get; set; }

        public void SendLevelUpMessage(SkillLevelUpData data)
        {
            if (UserDataManager.Character.ActualLevel != 0)
            {
                string text = "レベルシンク中はスキルレベルの変更はできません。";
                UserDataManager.MainView.LogView.AddMessage(text);
                return;
            }

            var message = new SkillLevelUpMessage();
            message.CharacterSkillId = CharacterSkill.Id;
            message.EffectData = data.EffectData;
            UserDataManager.QuestNotesClient.SendMessage(message, false);

            UserDataManager.Character.CharacterBase.PlayerCharacter.CP -= 3;
        }
    }
}
