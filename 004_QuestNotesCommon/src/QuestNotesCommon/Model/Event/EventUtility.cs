/*
 * Wraps serialized event data, its scope and the operating character's ID into an invoke message
 * and hands it to the shared client; nothing runs locally here, and execution waits for the
 * server's copy.
 */
using System;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.Event
{
    /// <summary>
    /// イベントに関するユーティリティ
    /// </summary>
    public static class EventUtility
    {
        /// <summary>
        /// イベントデータを送信し、ボード（パーティー）の全員で実行します。
        /// 送信者自身も、サーバーから戻ってきたメッセージを受けて実行します。
        /// </summary>
        /// <param name="eventData">実行するイベントデータ</param>
        /// <param name="invokerType">イベントの実行範囲</param>
        public static void BroadcastEvent(EventData eventData, EventInvokerType invokerType)
        {
            // Each call gets a fresh GUID, so every broadcast has its own ContextId.
            // OperateContext must already hold a character, or reading its Id fails.
            var message = new EventInvokeMessage
            {
                InvokeMessageType = EventInvokeMessageType.InvokeData,
                InvokerType = invokerType,
                Event = SerializeUtility.Serialize(eventData),
                InvokerCharacterId = UserDataManager.OperateContext.GetCharacter().Id,
                ContextId = Guid.NewGuid().ToString(),
            };

            UserDataManager.QuestNotesClient.SendMessage(message);
        }
    }
}
