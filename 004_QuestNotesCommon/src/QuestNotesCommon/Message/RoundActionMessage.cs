/*
 * Sends a round action for a target character, with its data serialized as a JSON string. The
 * consumer waits for ActionManager.ReadyTask. A Plot decodes ActionData and sets the round plot,
 * then stops. ReactionWithCancel first cancels the target after the current step and then, like
 * every other type, decodes ReactionData and sets the step plot.
 */
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// ラウンドアクション通知
    /// </summary>
    public class RoundActionMessage : CallbackMessageBase
    {
        [DataMember]
        public string TargetCharacterId { get; set; }

        [DataMember]
        public RoundActionType Type { get; set; }

        /// <summary>
        /// シリアライズされたデータ
        /// ジェネリクスを含むTypeのシリアライズは、含まれるClassのnamespaceがnullになったりするため、string型でシリアライズしておく
        /// </summary>
        [DataMember]
        public string SerializedData { get; set; }
    }

    [ConsumerType(typeof(RoundActionMessage))]
    public class RoundActionMessageConsumer : MessageConsumerBase<RoundActionMessage>
    {
        public override void Invoke()
        {
            UserDataManager.ActionManager.ReadyTask.ContinueWithIfOnDispatcher(p =>
            {
                if (this.Message.Type == RoundActionType.Plot)
                {
                    // Plot returns right after setting the round plot, so it never reaches the
                    // step plot below.
                    var datas = this.GetActionDatas<Model.Action.ActionData>();
                    UserDataManager.ActionManager.Round.SetPlotAsync(this.Message.TargetCharacterId, datas);
                    return;
                }
                else if (this.Message.Type == RoundActionType.ReactionWithCancel)
                {
                    // No return here: after cancelling, control falls through to set the step
                    // plot.
                    UserDataManager.ActionManager.Round.CancelAfterCurrentStep(this.Message.TargetCharacterId);
                }

                var actionDatas =  this.GetActionDatas<Model.Action.ReactionData>();
                UserDataManager.ActionManager.Round.Step.SetPlotAsync(this.Message.TargetCharacterId, actionDatas);
            });
        }

        /// <summary>
        /// Returns null when SerializedData is null or empty, and that null is passed on to
        /// SetPlotAsync.
        /// </summary>
        private IEnumerable<T> GetActionDatas<T>()
        {
            List<T> actionDatas = null;
            if (!String.IsNullOrEmpty(this.Message.SerializedData))
            {
                actionDatas = SerializeUtility.DeserializeJson<List<T>>(this.Message.SerializedData);
            }

            return actionDatas;
        }
    }
}
