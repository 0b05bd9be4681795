using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Event;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// メッセージを表示し、プレイヤーの入力・選択を受け付けるコマンドのコンシューマーを表します。
    /// </summary>
    public interface IMessageCommandConsumer
    {
        /// <summary>
        /// 実行中のイベントを取得します。
        /// </summary>
        EventInvoker Invoker { get; }

        /// <summary>
        /// メッセージコマンドオブジェクトを取得します。
        /// </summary>
        MessageCommandBase MessageCommand { get; }

        /// <summary>
        /// 操作対象となっているキャラクターを取得します。
        /// </summary>
        Character OperateCharacter { get; }

        /// <summary>
        /// 選択可能な選択肢を取得します。
        /// </summary>
        IEnumerable<Option> SelectableOptions { get; }

        /// <summary>
        /// 表示する内容を取得します。
        /// </summary>
        string GetContenxt();

        /// <summary>
        /// 表示するサムネイルを取得します。
        /// </summary>
        string GetThumbnail();

        /// <summary>
        /// 入力を確定し、次に進みます。
        /// </summary>
        void GoNext();

        /// <summary>
        /// 選択肢を選択します。
        /// </summary>
        /// <param name="eventId">選択肢のイベントID</param>
        void InvokeSelection(string eventId);
    }
}
