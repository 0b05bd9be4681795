/*
 * Reacts to event messages by starting an event, ending one or cancelling the main event,
 * depending on InvokeMessageType. Start requests are turned into an EventInvoker by CreateInvoker.
 * InvokeEvent then hands it to the event manager: foreground ones as invoked by another character,
 * background ones as a plain Invoke. End messages for boards release the event syncer's wait,
 * while other end messages go to OtherEventContainer.
 */
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Board;

namespace QuestNotesCommon.Message
{
    [ConsumerType(typeof(EventInvokeMessage))]
    public class EventInvokeMessageConsumer : MessageConsumerBase<EventInvokeMessage>
    {

        public override void Invoke()
        {
            //イベントデータ送信なら即実行
            if (this.Message.InvokeMessageType == EventInvokeMessageType.InvokeData)
            {
                // No return follows, but the later branches test other type values, so an
                // InvokeData message ends here in effect.
                InvokeEvent();
            }

            //ID・URL開始なら他キャラクター受信時のみ実行
            if (this.Message.InvokeMessageType == EventInvokeMessageType.Invoked)
            {
                //自キャラクターからの送信に対する応答であれば処理しない
                if (this.Message.FromCharacterId == UserDataManager.Character.Id)
                {
                    return;
                }
                InvokeEvent();
                return;
            }

            //イベント終了命令
            if (this.Message.InvokeMessageType == EventInvokeMessageType.End)
            {
                //ボードの場合、同期待ちを終了する
                if (this.Message.InvokerType == EventInvokerType.Board)
                {
                    // End is called only while the syncer is waiting, so an end arriving with no
                    // pending wait does nothing.
                    if (UserDataManager.EventManager.EventSyncer.IsWaiting)
                    {
                        UserDataManager.EventManager.EventSyncer.End();
                    }
                }
                else
                {
                    //自キャラクターからの送信の場合は処理しない
                    if (this.Message.FromCharacterId == UserDataManager.Character.Id)
                    {
                        return;
                    }
                    // Passes the target character, the event and the return variable id so the
                    // other event container can close the matching event.
                    UserDataManager.EventManager.OtherEventContainer.End(this.Message.TargetCharacterId,this.Message.Event, this.Message.Return);
                }
                return;
            }

            //イベントキャンセル命令
            if (this.Message.InvokeMessageType == EventInvokeMessageType.Cancel)
            {
                // Cancel acts only when a main event is running; it logs that the event was
                // interrupted and then cancels the current invoker.
                if (UserDataManager.EventManager.HasMainEvent)
                {
                    UserDataManager.MainView.LogView.AddMessage("イベントを中断しました。");
                    UserDataManager.EventManager.CurrentEventInvoker.Cancel();
                }
            }
        }

        private void InvokeEvent()
        {
            var value = CreateInvoker();
            if (!value.IsBackground)
            {
                UserDataManager.EventManager.InvokeByOther(value);
            }
            else
            {
                UserDataManager.EventManager.Invoke(value);
            }
        }

        private EventInvoker CreateInvoker()
        {
            var result = new EventInvoker();
            // The same Event string is read as event source data for InvokeData, and as an event
            // id or URL for Invoked.
            if (this.Message.InvokeMessageType == EventInvokeMessageType.InvokeData)
            {
                result.EventSource = this.Message.Event;
            }
            else
            {
                result.EventIdOrUrl = this.Message.Event;
            }
            result.IsInvokeNotified = true;
            result.IsBackground = this.Message.IsBackground;
            // Only foreground invokers get an invoker type and context id. For Party and Board the
            // context id is also stored on the local party or board before the invoker is
            // returned.
            if (!this.Message.IsBackground)
            {
                result.InvokerType = this.Message.InvokerType;
                if (this.Message.InvokerType == EventInvokerType.Personal)
                {
                    result.InvokedFrom = this.Message.FromCharacterId;
                }
                if (this.Message.InvokerType == EventInvokerType.Party)
                {
                    UserDataManager.Character.Party.EventContextId = this.Message.ContextId;
                }else if (this.Message.InvokerType == EventInvokerType.Board)
                {
                    UserDataManager.Character.Board.EventContextId = this.Message.ContextId;
                }
                result.ContextId =this.Message.ContextId;
            }
            result.InvokerCharacterId = this.Message.InvokerCharacterId;
            // ActorCharacterId is set for Personal invokers whether or not they run in the
            // background.
            if (this.Message.InvokerType == EventInvokerType.Personal)
            {
                result.ActorCharacterId = this.Message.TargetCharacterId;
            }
            result.Argument = this.Message.Argument;
            result.ReturnValueVariableId = this.Message.Return;
            return result;
        }

    }
}
