/*
 * Holds the data of a message-display command: text, thumbnail picture and display type, on top of
 * MessageCommandBase.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Model.Service;

namespace QuestNotesCommon.Command
{
    [Category("基本")]
    [Header("メッセージの表示")]
    [Description("メッセージを表示させます。")]
    public class MessageCommand : MessageCommandBase, ICommandRequireOperation
    {
        [Description("表示するメッセージの内容を入力します。")]
        [Header("コンテント")]
        public VariableProperty<string> Content { get; set; }

        [Header("サムネイル")]
        [Description("表示するサムネイルを選択します。")]
        [Resource(ResourceType.Picture)]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> Thumbnail { get; set; }

        [Header("タイプ")]
        [Description("メッセージ表示の種類を選択します。")]
        public MessageType Type { get; set; }

        public MessageCommand()
            : base()
        {
            // ServiceNotifierCharacterId comes from MessageCommandBase and is cleared along with
            // this class's own fields.
            ServiceNotifierCharacterId = "";
            Content = "";
            Thumbnail = "";
            // New messages default to the window display type.
            Type = MessageType.Window;
        }

        public override string ToString()
        {
            // Uses Content.Value directly, so the summary shows the stored text without resolving
            // it through an event invoker.
            return string.Format("[{0}] {1}", Name, Content.Value.RemoveIf(30));
        }
    }
}
