using System;
using QuestNotesCommon.View;

namespace QuestNotesCommon.ViewModel
{
    using Character = QuestNotesCommon.Model.Entity.Character;

    /// <summary>
    /// 通知ビューに表示する通知(メール・トークの着信など)です。
    /// </summary>
    public class NotifySystemMessage : IQueueMessage
    {
        /// <summary>
        /// 通知のID(メールならメールのID)を取得または設定します。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 通知アイコンの種類を取得または設定します。
        /// </summary>
        public NotifyIconType NotifyIconType { get; set; }

        /// <summary>
        /// 送り主のキャラクターを取得または設定します。
        /// </summary>
        public Character Character { get; set; }

        /// <summary>
        /// 通知の内容を取得または設定します。
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 詳細を開いたときの処理を取得または設定します。nullなら種類ごとの既定の画面を開きます。
        /// </summary>
        public Action Action { get; set; }
    }
}
