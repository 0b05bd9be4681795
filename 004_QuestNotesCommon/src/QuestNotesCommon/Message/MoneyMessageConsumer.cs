/*
 * Applies a money change to a target character. The local character's balance is changed and a
 * gain or loss is written to the log. Any other character is changed only if the player character
 * container holds it.
 */
using System;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Message
{
    public class MoneyMessage : ValueTargetMessageBase { }

    [Dependency.ConsumerType(typeof(MoneyMessage))]
    public class MoneyMessageConsumer : MessageConsumerBase<MoneyMessage>
    {
        public override void Invoke()
        {
            if(Message.TargetCharacterId == UserDataManager.Character.Id)
            {
                UserDataManager.Character.CharacterBase.PlayerCharacter.Money += Message.Value;
                // A Value of 0 takes the loss branch and logs a loss of 0.
                if(Message.Value > 0)
                {
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}ルド手に入れた。", Message.Value));
                }
                else
                {
                    // For a Value of -30, Money drops by 30 and the log shows 30.
                    var value = Math.Abs(Message.Value);
                    UserDataManager.MainView.LogView.AddMessage(string.Format("{0}ルド失った。", value));
                }
            }
            else
            {
                // When the container has no entry for the target id, the change is dropped.
                var partyChracter = DataContainerManager.PlayerCharacterContainer.Get(Message.TargetCharacterId);
                if(partyChracter != null)
                {
                    partyChracter.Money += Message.Value;
                }
            }
        }
    }
}
