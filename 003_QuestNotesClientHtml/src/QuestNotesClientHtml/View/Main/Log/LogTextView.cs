/*
 * Text view of the global log. It converts content to HTML fragments and passes them to page
 * scripts, along with an icon URL and a card key for any detail data. System logs are parsed from
 * raw text and shown only after their fragments finish loading, back on the dispatcher. Message
 * logs arrive as fragments and are shown immediately.
 */
using QuestNotesClientHtml.Model;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.View.Log;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.View.Main.Log
{
    /// <summary>
    /// 全体ログのテキスト表示ビュー
    /// </summary>
    public class LogTextView : LogViewBase
    {
        #region パブリックメソッド

        /// <summary>
        /// システムのログを追加します。
        /// </summary>
        /// <param name="content">テキスト（アイコン等の埋め込み表現を含む）</param>
        /// <param name="detailData">ログに関連する詳細データ（アイコンを表示し、クリックで詳細を開く）</param>
        public void AddSystemLog(string content, IDetailData detailData)
        {
            var fragments = new TextParser(true).Parse(content);
            // Because the invoke waits for Load to complete, a system log can appear after
            // messages that were added later.
            fragments.Load().ContinueWithOnDispatcher(p =>
            {
                var text = new FragmentParser().Parse(fragments, this.Id);
                this.Invoke("addSystemLog", text, GetIconUrl(detailData), GetCardId(detailData));
            });
        }

        /// <summary>
        /// 発言等のログを追加します。
        /// </summary>
        /// <param name="fragments">ログの内容</param>
        /// <param name="type">ログの種類</param>
        public void AddMessage(FragmentCollection fragments, ChatMessageType type)
        {
            var text = new FragmentParser().Parse(fragments, this.Id);
            this.Invoke("addMessage", text, type.ToString());
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 詳細データのアイコンのURLを取得します。
        /// </summary>
        private static string GetIconUrl(IDetailData detailData)
        {
            if (detailData == null || detailData.ThumbnailImageUri == null)
            {
                return "";
            }
            return detailData.ThumbnailImageUri.ToUrlString().ToSecureUrl();
        }

        /// <summary>
        /// OnCardClicked に渡す「種類:ID」を取得します（詳細を読み込めないデータは空）。
        /// </summary>
        private static string GetCardId(IDetailData detailData)
        {
            // Produces the lowercase detail type name joined to the id; for example, a skill with
            // Id 12 gives skill:12. Any other type, including null, gives an empty key.
            if (detailData is Character)
            {
                return DetailType.Character.ToString().ToLower() + ":" + detailData.Id;
            }
            if (detailData is CharacterSkill)
            {
                return DetailType.Skill.ToString().ToLower() + ":" + detailData.Id;
            }
            if (detailData is CharacterItem)
            {
                return DetailType.Item.ToString().ToLower() + ":" + detailData.Id;
            }
            return "";
        }

        #endregion
    }
}
