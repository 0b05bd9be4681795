/*
 * Command data for operating a button control. It adds a display text and a picture-resource image
 * URL to ControlCommandBase. ToString includes the URL only for the Change operation.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Service;
using QuestNotesCommon.Model.Variable;
using System;

namespace QuestNotesCommon.Command
{
    [Description("ボタンコントロールを操作します。")]
    [Category("コントロール")]
    [Header("ボタンコントロールの操作")]
    public class ButtonControlCommand : ControlCommandBase
    {
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("表示するテキストを入力します。")]
        [Header("テキスト")]
        public VariableProperty<string> Text { get; set; }

		[Description("表示する画像のURLを指定します。")]
		[CommandControlMember(CommandControlMemberType.None)]
		[Header("画像のURL")]
		[Resource(ResourceType.Picture)]
        public VariableProperty<string> ImageUrl { get; set; }
        
        /// <summary>
        /// 解説テキストを返します。
        /// </summary>
        /// <returns>表記の文字列。</returns>
        public override string ToString()
        {
            // Type and TargetId come from ControlCommandBase. Other operation types leave the URL
            // out of the listing.
            if (Type == ControlCommandType.Change)
            {
                return string.Format("[{0}]　ID：{1} 操作:{2} URL:{3} ", Name, TargetId, Type.GetText(), ImageUrl);
            }
            return string.Format("[{0}]　ID：{1} 操作:{2}", Name, TargetId, Type.GetText());
        }

        /// <summary>
        /// After the base constructor runs, both the text and the image URL start as empty strings.
        /// </summary>
        public ButtonControlCommand()
            : base()
        {
            ImageUrl = "";
            Text = "";
        }
    }
}
