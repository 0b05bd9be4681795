/*
 * Command data for a window operation: a target id that may come from a variable, and a
 * WindowCommandType that chooses the kind of window.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Command;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Enums;

namespace QuestNotesCommon.Command
{
    [RequiredAPI("詳細のみ")]
    [Description("ウィンドウに関する操作を行います。")]
    [Header("ウィンドウの操作")]
    [Category("コントロール")]
    public class WindowCommand : CommandBase
    {
        public override CommandInvokeType CommandInvokerType
        {
            get
            {
                return CommandInvokeType.None;
            }
        }

        [CommandControlMember(CommandControlMemberType.None)]
        [Description("表示させるウィンドウの対象を指定します。")]
        [Header("値")]
        public VariableProperty<string> TargetId { get; set; }

        [Description("表示させるウィンドウの種類を選択します。")]
        [Header("タイプ")]
        public WindowCommandType WindowCommandType { get; set; }

        /// <summary>
        /// The defaults are an empty target id and the NavigateWindow type.
        /// </summary>
        public WindowCommand()
        {
            TargetId = "";
            this.WindowCommandType = WindowCommandType.NavigateWindow;
        }

        public override string ToString()
        {
            // The summary shows the Label text of the type but not TargetId.
            return string.Format("[{0}] タイプ：{1}", Name, LabelAttribute.GetText(this.WindowCommandType));
        }
    }


}
