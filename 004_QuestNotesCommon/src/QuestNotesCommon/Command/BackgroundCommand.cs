/*
 * Defines the command data for replacing the board background with a picture resource. It also
 * holds a flag that says whether the event should stop until the image has loaded. Its invoke type
 * is OwnWithQuest, and BackgroundCommandConsumer carries it out.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// 背景を変更する
    /// </summary>
    [Category("ボード")]
    [RequiredAPI]
    [Shared]
    [Header("背景の操作")]
    [Description("背景の画像を変更します。")]
    public class BackgroundCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.OwnWithQuest;
            }
        }


        /// <summary>
        /// 背景画像ファイル名
        /// </summary>
        [Header("ファイル")]
        [Description("背景にする画像ファイルを選択します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        [Resource(ResourceType.Picture)]
        public VariableProperty<string> FilePath { get; set; }

        /// <summary>
        /// ロードを待機するかどうか
        /// </summary>
        [Optional]
        [Header("ローディング待機")]
        [Description("ロードが終了するまでイベントを停止するかどうかを設定します")]
        public bool WaitsLoading { get; set; }

        /// <summary>
        /// The defaults are an empty file path and no waiting for the load, so a fresh command
        /// finishes as soon as the image is requested.
        /// </summary>
        public BackgroundCommand()
        {
            FilePath = "";
            WaitsLoading = false;
        }

        /// <summary>
        /// 解説テキストを返します。
        /// </summary>
        /// <returns>表記の文字列。</returns>
        public override string ToString()
        {
            // Shows FilePath.Value, the configured text rather than a value resolved against an
            // event, and passes it through RemoveIf(30).
            return string.Format("[{0}]　ファイル：{1}", Name, FilePath.Value.RemoveIf(30));
        }
    }
}
