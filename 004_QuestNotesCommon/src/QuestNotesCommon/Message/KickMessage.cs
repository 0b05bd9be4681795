/*
 * Removes the local character from a room, party or board when a kick message arrives, choosing by
 * AttendType.
 */
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.View;
using System;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    public class KickMessage : AttendMessageBase
    {
        [DataMember]
        [ValueLength(50)]
        public string TargetCharacterId { get; set; }
    }

    [ConsumerType(typeof(KickMessage))]
    public class KickMessageConsumer : MessageConsumerBase<KickMessage>
    {
        public override void Invoke()
        {
            // TargetCharacterId is not compared here; the consumer applies the kick to the local
            // character.
            if (this.Message.AttendType == AttendType.Room)
            {
                //ルームから退出
                UserDataManager.Character.CharacterBase.PlayerCharacter.Room = null;
                UserDataManager.MainView.LogView.AddMessage("ルームからキックされました。");
            }
            else if (this.Message.AttendType == AttendType.Party)
            {
                // Room and party kicks take effect at once, with only a log line and no dialog.
                UserDataManager.Character.Party = null;
                UserDataManager.MainView.LogView.AddMessage("パーティーからキックされました。");
            }
            else if(this.Message.AttendType == AttendType.Board)
            {
                UserDataManager.MainView.LogView.AddMessage("ボードからキックされました。");
                var message = "ボードからキックされました。" + Environment.NewLine + "ホームポイントに戻ります。";
                // The board case shows a modal notice first, and returns to the home point only
                // after the notice is closed.
                DependencyUtility.Current.ShowModalNotifyTaskAsync(message,NotifyWindowButton.OK,NotifyWindowType.Info).ContinueWithOnDispatcher(p =>
                {
                    UserDataManager.BoardNavigator.ReturnHomePointAsync();
                });
                    
            }
        }
    }
}
