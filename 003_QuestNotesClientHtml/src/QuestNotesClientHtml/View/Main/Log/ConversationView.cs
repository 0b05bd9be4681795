/*
 * Conversation view that turns messages into HTML through FragmentParser and hands them to the
 * page scripts addMessage, addSystemMessage and clear. UpdateViewModel swaps the view model used
 * both for data binding and for face lookup, so attendee face choices affect only messages added
 * afterward. The plain-text AddMessage overload takes the system-message path, and AddMessageLog
 * takes the character path.
 */
using System.Linq;

using QuestNotesClientHtml.Model;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Log;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;
using QuestNotesCommon.View;
using QuestNotesCommon.ViewModel;

using PhoneGapSharpCore.Utility;

namespace QuestNotesClientHtml.View.Main.Log
{
    /// <summary>
    /// 会話ビュー（発言を吹き出しで並べて表示する）
    /// </summary>
    public class ConversationView : LogViewBase, ITalkView
    {
        #region プロパティ

        /// <summary>
        /// 会話相手のキャラクターIDを取得または設定します。
        /// </summary>
        public string CharacterId { get; set; }

        /// <summary>
        /// 会話のビューモデルを取得します。
        /// </summary>
        public LogViewModel ViewModel { get; private set; }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 会話のビューモデルを差し替えます。
        /// </summary>
        /// <param name="viewModel">ビューモデル</param>
        public void UpdateViewModel(LogViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// キャラクターの発言を追加します。
        /// </summary>
        /// <param name="character">発言したキャラクター（不明な場合は null）</param>
        /// <param name="fragments">発言内容</param>
        /// <param name="type">発言の種類</param>
        /// <param name="isShowName">キャラクター名を表示するかどうか</param>
        public void AddMessage(Character character, FragmentCollection fragments, ChatMessageType type, bool isShowName = true)
        {
            var text = new FragmentParser().Parse(fragments, this.Id);
            var name = "";
            var faceImage = "";
            var isOwn = false;
            // With a null character, the name and face stay empty and the message is not marked as
            // the user's own. With isShowName false, the face still shows but the name is blank.
            if (character != null)
            {
                if (isShowName)
                {
                    name = character.Name;
                }
                faceImage = this.GetFaceImage(character);
                // isOwn compares ids with the logged-in character, so it is false whenever no user
                // character is set.
                isOwn = UserDataManager.Character != null && UserDataManager.Character.Id == character.Id;
            }
            // The face lookup can yield null, so it is replaced with an empty string before being
            // passed to the script.
            this.Invoke("addMessage", text, name, faceImage ?? "", type.ToString(), isOwn);
        }

        /// <summary>
        /// システムメッセージを追加します。
        /// </summary>
        /// <param name="content">テキスト</param>
        public void AddSystemMessage(string content)
        {
            this.Invoke("addSystemMessage", HtmlUtility.ReplaceNewLineEncoded(content));
        }

        /// <summary>
        /// 表示している発言を全て消去します。
        /// </summary>
        public void ClearMessages()
        {
            this.Invoke("clear");
        }

        /// <summary>
        /// テキストを会話に追加します。
        /// </summary>
        /// <param name="content">テキスト</param>
        /// <param name="detailData">コマンドの詳細データ</param>
        public void AddMessage(string content, IDetailData detailData = null)
        {
            // detailData is ignored here. Plain text always goes in as a system message, with its
            // newlines encoded.
            this.AddSystemMessage(content);
        }

        /// <summary>
        /// ログ情報を会話に追加します。
        /// </summary>
        /// <param name="log">メッセージログ情報</param>
        /// <param name="addHistory">履歴に追加するかどうか（会話履歴は受信側で追加済み）</param>
        public void AddMessageLog(MessageLog log, bool addHistory)
        {
            // The addHistory flag has no effect here. The log is shown with the default isShowName
            // of true, so the name always appears.
            this.AddMessage(log.Character, log.Fragments, log.Type);
        }

        /// <summary>
        /// ログをファイルに保存します。
        /// </summary>
        public void Save()
        {
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 発言者の顔画像を取得します（会話の参加者が選んだ表情があればそれを使います）。
        /// </summary>
        private string GetFaceImage(Character character)
        {
            // The first attendee whose CharacterId matches supplies the face through its FaceId.
            // When there is no view model, no attendee list or no match, the character's
            // ActualFaceImage is used instead.
            if (this.ViewModel != null && this.ViewModel.Attendees != null)
            {
                var attendee = this.ViewModel.Attendees.Where(p => p.CharacterId == character.Id).FirstOrDefault();
                if (attendee != null)
                {
                    return CharacterUtility.GetFaceImage(character, attendee.FaceId);
                }
            }
            return character.ActualFaceImage;
        }

        #endregion
    }
}
