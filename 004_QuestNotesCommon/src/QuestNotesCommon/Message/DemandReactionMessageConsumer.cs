/*
 * Ignores messages sent by the local character. Otherwise it waits for ActionManager.ReadyTask,
 * then for CharacterLoadMonitor.WhenAll, and only then calls DemandReaction with the message's
 * step and actions.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// 他プレイヤーのキャラクターが反応を実行するメッセージを受け取ったときの動作
    /// </summary>
    [ConsumerType(typeof(DemandReactionMessage))]
    public class DemandReactionMessageConsumer : MessageConsumerBase<DemandReactionMessage>
    {
        public override void Invoke()
        {
            this.InvokeAsync();
        }

        public void InvokeAsync()
        {
            if (this.Message.FromCharacterId == UserDataManager.Character.Id)
            {
                return;
            }

            // The waits are nested, so WhenAll is called only after ReadyTask has completed, not
            // at the same time.
            UserDataManager.ActionManager.ReadyTask.ContinueWithOnDispatcher(p =>
            {
                UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll().ContinueWithOnDispatcher(p2 =>
                {
                    UserDataManager.ActionManager.DemandReaction(this.Message.Step, this.Message.ActionDatas);
                });
            });
        }
    }
}
