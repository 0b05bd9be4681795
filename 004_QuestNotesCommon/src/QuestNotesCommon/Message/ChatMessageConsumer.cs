/*
 * Handles an incoming ChatMessage. Invoke filters and preprocesses it and parses the text into
 * fragments; once their Load task completes, ShowMessage sends the result to a view. System and
 * Log types skip the sender and block checks and go only to the system message display and the
 * main log. Other types need a known, unblocked sender and have their text passed through
 * BlockChecker.CheckTextContent; they then become a MessageLog in the log view chosen by broadcast
 * type. Personal broadcasts go through OnPrivateMessage first, which can end processing, and Board
 * or Party chats also make the sender's board figure speak.
 */
using System;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Utility;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.View;

namespace QuestNotesCommon.Message
{
    /// <summary>
    /// チャットメッセージを受け取った際の動作クラス
    /// </summary>
    [ConsumerType(typeof(ChatMessage))]
    public class ChatMessageConsumer : BroadcastMessageConsumerBase<ChatMessage>
    {
        public override void Invoke()
        {
            var character = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);
            string processedContent = this.Message.Content;

            // システムメッセージ以外はキャラクター一覧に存在している場合のみ通知 & 通報チェック
            if (this.Message.ChatMessageType != ChatMessageType.System && this.Message.ChatMessageType != ChatMessageType.Log)
            {
                if (character == null)
                {
                    return;
                }
                if (BlockChecker.IsBlocked(this.Message.FromCharacterId))
                {
                    return;
                }
                // The content is replaced by BlockChecker's processed text before parsing, so
                // every later step, including OnPrivateMessage, sees that text rather than the raw
                // content.
                processedContent = BlockChecker.CheckTextContent(processedContent);
            }

            if (this.Message.BroadcastType == BroadcastType.Personal || this.Message.BroadcastType == BroadcastType.PersonalGlobal)
            {
                // The default personal format is name, colon, text, and Notice drops the colon.
                // Character can be null here for System or Log messages, because the null check
                // above is skipped for those types.
                var format = "{0} : {1}";
                if (this.Message.ChatMessageType == ChatMessageType.Notice)
                {
                    format = "{0} {1}";
                }
                if (!OnPrivateMessage(character, processedContent, format))
                {
                    return;
                }
            }

            // Fragments are built from the processed text. ShowMessage is registered as a
            // continuation of fragments.Load(), so rendering happens only after loading.
            var parser = new TextParser(false);
            var fragments = parser.Parse(processedContent);

            // 非同期でデータ取得を開始し、終了後に処理実行
            fragments.Load().ContinueWithOnDispatcher(p => { ShowMessage(fragments); });
        }

        private void ShowMessage(FragmentCollection fragments)
        {
            var renderText = fragments.ToString();

            // System text is shown and logged only when it is non-empty, while Log text is added
            // to the main log even when empty.
            if (this.Message.ChatMessageType == ChatMessageType.System)
            {
                if (!String.IsNullOrEmpty(renderText))
                {
                    UserDataManager.MainView.ShowSystemMessage(renderText);
                    UserDataManager.MainView.LogView.AddMessage(renderText, null);
                }
            }
            else if (this.Message.ChatMessageType == ChatMessageType.Log)
            {
                UserDataManager.MainView.LogView.AddMessage(renderText, null);
            }
            else
            {
                // The sender is looked up again here instead of reusing Invoke's result, so this
                // reflects CharacterContainer at render time, after the asynchronous load.
                var sendCharacter = DataContainerManager.CharacterContainer.Get(this.Message.FromCharacterId);

                var messageLog = new MessageLog(sendCharacter, fragments, this.Message.ChatMessageType);

                if (IsPrivateCallback)
                {
                    messageLog.IsRead = true;
                }

                // When no log view exists for this broadcast type and view character, the message
                // is dropped: there is no log entry, no history entry and no speech.
                var logView = UserDataManager.MainView.GetLogView(this.Message.BroadcastType, this.GetViewCharacterId());
                if (logView == null)
                {
                    return;
                }

                logView.SetTempFace(this.Message.BroadcastType, fragments, sendCharacter);

                // For an INotifyView on a private callback, the talk view is opened instead of
                // appending the log or recording talk history.
                if (logView is View.INotifyView && IsPrivateCallback)
                {
                    UserDataManager.MainView.ShowTalkView(GetViewCharacterId());
                }
                else
                {

                    // 個別の場合は会話履歴に残しておく
                    if (this.Message.BroadcastType == BroadcastType.Personal || this.Message.BroadcastType == BroadcastType.PersonalGlobal)
                    {
                        UserDataManager.TalkHistory.Add(GetViewCharacterId(), messageLog);
                    }

                    logView.AddMessageLog(messageLog, true);
                }

                // ボード・パーティエリアはキャラクターの発言として飛ばす(ターゲット・マップマークは除く)
                if (this.Message.BroadcastType == BroadcastType.Board || this.Message.BroadcastType == BroadcastType.Party)
                {
                    SpeakCharacter();
                    UserDataManager.MainView.ShowCharacterTag(sendCharacter, messageLog);
                }
            }
        }

        /// <summary>
        /// キャラクター立ち絵をトークさせる
        /// </summary>
        private void SpeakCharacter()
        {
            // The board object is found by the sender id; a sender with no board object does not
            // speak.
            var boardObject = UserDataManager.Scene.GetBoardObject(this.Message.FromCharacterId);
            if (boardObject != null)
            {
                boardObject.View.Speak(this.Message.ChatMessageType);
            }
        }
    }
}
