/*
 * Replays another player's effect result locally. After CharacterLoadMonitor.WhenAll completes,
 * the JSON ResultData is deserialized and handed to ActionManager.ShowResultAsync, whose task is
 * linked to the wait TaskCompletionSource through PassThrough. Messages from the local character
 * are skipped.
 */
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model;
using QuestNotesCommon.Utility;
using System.Threading.Tasks;
using QuestNotesCommon.Model.Action;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(EffectMessage))]
    public class EffectMessageConsumer : MessageConsumerBase<EffectMessage>
    {
        public override void Invoke()
        {
            if (UserDataManager.Character.Id == this.Message.FromCharacterId)
            {
                //自分のキャラのエフェクトは飛ばさない。
                return;
            }

            UserDataManager.ActionManager.CharacterLoadMonitor.WhenAll().ContinueWithOnDispatcher(p =>
            {
                var wait = new TaskCompletionSource<bool>();
                var resultData = SerializeUtility.DeserializeJson<ResultData>(this.Message.SerializedData);

                // An action message forces TacticsMode.Result and increments the board step count.
                // Otherwise, when the mode is not already Result and the action or any reaction
                // has a board effect for its operating character, the event manager is suspended
                // on wait.Task. That task is the one PassThrough links to ShowResultAsync below.
                if (this.Message.IsAction)
                {
                    // ターンを送っていきなり実行してきた場合はターンを進める
                    UserDataManager.ActionManager.TacticsMode = TacticsMode.Result;
                    UserDataManager.Character.Board.IncrementStepCount();
                }
                else if (UserDataManager.ActionManager.TacticsMode != TacticsMode.Result && HasBoardEffect(resultData))
                {
                    UserDataManager.EventManager.SuspendIfPersonal(wait.Task);
                }

                // OperatorIDを渡し実行状態を変更する
                UserDataManager.ActionManager.ShowResultAsync(resultData, this.Message.IsAction || this.Message.IsRound, Message.OperatorId).PassThrough(wait);
            });
        }

        /// <summary>
        /// True when the main action's effects, or any reaction's, contain a board effect for the
        /// character that performs them. A null ReactionDatas counts as having no reactions.
        /// </summary>
        private bool HasBoardEffect(ResultData resultData)
        {
            if (EffectUtility.HasBoardEffectForOperatingCharacter(resultData.ActionData.ResultEffects, resultData.ActionData.CharacterId))
            {
                return true;
            }

            if (resultData.ReactionDatas != null)
            {
                foreach (var reactionData in resultData.ReactionDatas)
                {
                    if (EffectUtility.HasBoardEffectForOperatingCharacter(reactionData.ResultEffects, reactionData.CharacterId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
