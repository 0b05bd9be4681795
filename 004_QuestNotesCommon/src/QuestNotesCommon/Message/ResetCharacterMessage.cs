/*
 * Resets the status of the character that sent the message. Any pending temporary status change is
 * rolled back first, whoever the character is. The player gets a modal notice and other characters
 * get a log line. Every enabled class except Master is disabled and its reset skills are removed,
 * then StatusReseter.Reset runs on the character base. Finally the source, default and actual
 * level are cleared, and the class state and revision are refreshed.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Character;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.View;
using System.Linq;

namespace QuestNotesCommon.Message
{
	/// <summary>
	/// ステータスリセット
	/// </summary>
	public class ResetCharacterMessage : CallbackMessageBase
	{
	}

	/// <summary>
	/// メッセージを受信して処理を行います。
	/// </summary>
	[ConsumerType(typeof(ResetCharacterMessage))]
	public class ResetCharacterMessageConsumer : MessageConsumerBase<ResetCharacterMessage>
	{
		public override void Invoke()
		{
			var character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
			if (character == null)
			{
				return;
			}
            // 仮ステータス替えを一度終了させる
            if (character.TemporaryStatusChangeData.HasChanges)
            {
                // これは変更済み仮ステータスのバックアップを全て旧ステータスに戻すメソッドです
                character.TemporaryStatusChangeData.Rollback();
            }
            
		    var characterBase = character.CharacterBase;
			if (character.Id == UserDataManager.Character.Id)
			{
				var message = "ステータスをリセットしました。";
				// The modal's task is not awaited, so the reset below continues at once.
				DependencyUtility.Current.ShowModalNotifyTaskAsync(message, NotifyWindowButton.OK, NotifyWindowType.Info);
			}
			else
			{
				var message = string.Format("{0}がステータスをリセットしました。", characterBase.Name);
				UserDataManager.MainView.LogView.AddMessage(message);
			}

            // マスター以外の職業を無効化する
            foreach (var item in characterBase.CharacterClass.Where(p => p.IsEnabled && p.ClassId != "Master"))
            {
                // Each skill returned by Reset is removed only if the character still holds it.
                foreach (var skill in item.Reset(characterBase))
                {
                    if (characterBase.CharacterSkill.Contains(skill))
                    {
                        characterBase.CharacterSkill.Remove(skill);
                    }
                }

                // The Master class keeps its flags, because the filter above skips it.
                item.IsEnabled = false;
                item.IsMainClass = false;
			}

            // 常時スキルを復活させる
            var reseter = new StatusReseter();
            reseter.Reset(characterBase);


            
			character.CharacterSource = null; // リセット
			character.Default = null;
			character.ActualLevel = 0;  // リセット
			character.CharacterBase.RefreshClassState();
			character.RefreshRevision();  // 不正な判定をされないように
		}
	}
}
