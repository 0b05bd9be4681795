/*
 * Drives a message window. MessageSplitter breaks the text into chunks, and this class decides the
 * title, whether the local player may operate the message, and how the window advances in each
 * event process mode. One constructor takes a command consumer and reads the text from it; the
 * other takes plain text and sets no consumer. IsOperatable, GetTitle,
 * ShowOperateWaitingMessageIfOther and OnChangedProcessMode all read MessageCommandConsumer, so
 * they rely on the first constructor having been used.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Command;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using System.Linq;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace QuestNotesCommon.ViewModel
{
    /// <summary>
    /// メッセージの描画を行います。
    /// </summary>
    public class MessageViewModel
    {
        IMessageViewer _viewer = null;

        /// <summary>
        /// Created once per instance from the message text; GetNextChunk and ReadToEnd both draw
        /// from it.
        /// </summary>
        MessageSplitter _splitter;
        /// <summary>
        /// メッセージコマンドの実行者
        /// </summary>
        public IMessageCommandConsumer MessageCommandConsumer { get; set; }

        /// <summary>
        /// インスタンスを生成します。(メッセージコマンドを使用する場合)
        /// </summary>
        /// <param name="messageConsumer"></param>
        public MessageViewModel(IMessageCommandConsumer messageConsumer, IMessageViewer viewer)
        {
            this._viewer = viewer;
            this.MessageCommandConsumer = messageConsumer;
            // The text comes from the consumer's GetContenxt result rather than from a parameter.
            var message = MessageCommandConsumer.GetContenxt();
            _splitter = new MessageSplitter(message);
        }

        /// <summary>
        /// インスタンスを生成します。(メッセージコマンドを使用しない場合)
        /// </summary>
        /// <param name="message"></param>
        public MessageViewModel(string message, IMessageViewer viewer)
        {
            this._viewer = viewer;
            _splitter = new MessageSplitter(message);
        }

        /// <summary>
        /// 操作可能かどうかを返します。
        /// </summary>
        public bool IsOperatable
        {
            get
            {
                // Returns false only if all three hold: a Board invoker, an operate character that
                // needs no proxy, and a locally operated character that is someone else. For
                // example, in a board event operated by another player who is online, this returns
                // false.
                if (MessageCommandConsumer.Invoker.InvokerType == EventInvokerType.Board
                    && !CharacterUtility.IsRequireProxy(MessageCommandConsumer.OperateCharacter.Id)
                    && UserDataManager.OperateContext.GetCharacter().Id != MessageCommandConsumer.OperateCharacter.Id)
                {
                    return false;
                }
                
                return true;
            }
        }

        public string GetTitle()
        {
            // A null Invoker gives an empty title. Party and Board invokers get a prefixed title,
            // and every other invoker type gets the plain "Message".
            if (MessageCommandConsumer.Invoker != null)
            {
                if (MessageCommandConsumer.Invoker.InvokerType == EventInvokerType.Party)
                {
                    return "[Party]Message";
                }
                else if (MessageCommandConsumer.Invoker.InvokerType == EventInvokerType.Board)
                {
                    return "[Board]Message";
                }
                else
                {
                    return "Message";
                }
            }

            return "";
        }

        public void ReadToEnd()
        {
            // Pulls chunks until the splitter returns null and discards them; with the default
            // isWriteLog, each chunk is still logged.
            for (string text = GetNextChunk(); text != null; text = GetNextChunk())
            {
                
            }
        }

        /// <summary>
        /// 処理モードによって、文章の表示を終了させます。
        /// </summary>
        /// <returns></returns>
        public string GetNextChunk(bool isWriteLog = true)
        {
            return _splitter.GetNextChunk(isWriteLog);
        }

        private void SetAutoTimer(string textAmount)
        {
            //文章の長さ × 0.1秒 + タイムラグ(0.8秒) + オプション表示時間(0.7秒)
            var plusWaitTime = 1500;
            // For example, a 20-character text waits 1500 + 20 × 100 = 3500 ms.
            var textWaitTime = textAmount.Length * 100;
            var allWaitTime = plusWaitTime + textWaitTime;

            _viewer.StartAutoTimer(allWaitTime);
        }

        public void ShowOperateWaitingMessageIfOther()
        {
            // A message with no input type and no options needs nothing from anyone, so no waiting
            // line is logged for it.
            if (MessageCommandConsumer.MessageCommand.InputDataType == InputDataType.None 
                && MessageCommandConsumer.MessageCommand.Options.Count == 0)
            {
                return;
            }

            if (IsOperatable)
            {
                return;
            }

            string text = string.Format("{0}の入力を待機しています。", MessageCommandConsumer.OperateCharacter.Name);
            UserDataManager.MainView.LogView.AddMessage(text);
        }

        /// <summary>
        /// 処理モードが変更された際のハンドリングを行います。
        /// </summary>
        public void OnChangedProcessMode(string text)
        {
            // The auto timer is stopped first so that a timer started under an earlier mode does
            // not fire after the switch.
            _viewer.StopAutoTimer();

            // Without an Invoker, only the next button is enabled; IsEnabled is set only on the
            // invoker path.
            if (MessageCommandConsumer.Invoker == null)
            {
                _viewer.EnableNextButton();
            }
            else
            {
                _viewer.IsEnabled = true;
                // The process mode affects only plain messages with no input and no options: Skip
                // breaks, Auto starts the timer from this text, and any other mode enables the
                // next button. Messages that need input or a choice always wait for the next
                // button.
                if (MessageCommandConsumer.MessageCommand.InputDataType == InputDataType.None
                    && MessageCommandConsumer.MessageCommand.Options.Count == 0)
                {
                    if (UserDataManager.EventManager.EventProcessMode == EventProcessMode.Skip)
                    {
                        _viewer.Break();
                    }
                    else if (UserDataManager.EventManager.EventProcessMode == EventProcessMode.Auto)
                    {
                        SetAutoTimer(text);
                    }
                    else
                    {
                        _viewer.EnableNextButton();
                    }
                }
                else
                {
                    _viewer.EnableNextButton();
                }
            }
        }
    }
}
