/*
 * Holds the settings for a command that switches one kind of operation between prohibited and
 * allowed: IsDisabled picks which, DisableType picks the kind, and the defaults prohibit board
 * operation.
 */
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Command
{
    [Header("操作の禁止")]
    [Category("その他")]
    [Description("操作の禁止・許可を切り替えます。")]
    public class DisableCommand : CommandBase
    {
        [Header("禁止")]
        [Description("禁止するか許可するかを設定します。")]
        public bool IsDisabled { get; set; }

        [Header("タイプ")]
        [Description("禁止するか種類を設定します。")]
        public DisableType DisableType { get; set; }

        public override string ToString()
        {
            // The label shows only IsDisabled; DisableType is not included.
            return string.Format("[{0}]　禁止：{1}", Name, IsDisabled);
        }

        public DisableCommand()
        {
            IsDisabled = true;
            DisableType = DisableType.Board;
        }
    }
}
