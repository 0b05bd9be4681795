/*
 * Describes a control command that targets an image control. It adds the picture URL to the target
 * and operation handled by ControlCommandBase.
 */
using System;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Service;

namespace QuestNotesCommon.Command
{
    [Category("コントロール")]
    [Header("画像コントロールの操作")]
    [Description("画像コントロールを操作します。")]

    public class ImageControlCommand : ControlCommandBase
    {
        [Resource(ResourceType.Picture)]
        [CommandControlMember(CommandControlMemberType.None)]
        [Description("表示する画像のURLを指定します。")]
        [Header("URL")]
        public VariableProperty<string> ImageUrl { get; set; }

        /// <summary>
        /// This is None, as in FocusCommand, unlike the OwnWithQuest used by ItemCommand.
        /// </summary>
        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        public override string ToString()
        {
            // The URL is listed only for Show; other operations print just the ID and the
            // operation.
            if (Type == ControlCommandType.Show)
            {
                return string.Format("[{0}]　ID：{1} 操作:{2} URL:{3}", Name, TargetId, LabelAttribute.GetText(Type, null), ImageUrl);
            }
            else
            {
                return string.Format("[{0}]　ID：{1} 操作:{2}", Name, TargetId, LabelAttribute.GetText(Type, null));
            }
        }
        public ImageControlCommand()
            : base()
        {
            ImageUrl = "";
        }
    }
}
