/*
 * Represents one choice offered in a message: its displayed text, an optional trigger that decides
 * whether it appears, and the event it leads to. Text and Trigger raise change notifications for
 * themselves and for the derived Header.
 */
using PhoneGapSharpCore;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Trigger;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// ユーザーに対して提示する選択肢を操作します。
    /// </summary>
    public class Option : StructuralObjectBase, ISerializedCloneable
    {
        [Description("表示するテキストを設定できます。")]
        [Header("テキスト")]
        public VariableProperty<string> Text
        {
            get
            {
                return TextField;
            }
            // Header is computed from Text, so a change here also announces Header; setting the
            // same value raises nothing.
            set
            {
                if (TextField != value)
                {
                    TextField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Text)));
                    RaisePropertyChanged(Capitalize.With(nameof(Header)));
                }
            }
        }
        private VariableProperty<string> TextField;

        [Header("表示条件")]
        [Description("選択肢の表示する条件を指定できます。")]
        public TriggerBase Trigger
        {
            get
            {
                return TriggerField;
            }
            // Header shows a marker only when a trigger is set, so replacing the trigger also
            // announces Header.
            set
            {
                if (TriggerField != value)
                {
                    TriggerField = value;
                    RaisePropertyChanged(Capitalize.With(nameof(Trigger)));
                    RaisePropertyChanged(Capitalize.With(nameof(Header)));
                }
            }
        }
        private TriggerBase TriggerField;

        /// <summary>
        /// Message consumers run this event when the option is chosen and match it against
        /// submitted values when logging a selection.
        /// </summary>
        public string EventId { get; set; }

        /// <summary>
        /// Prefixes the text with [!] when a trigger is set; for example, Text "Go" with a trigger
        /// gives "[!] Go", and without one just "Go".
        /// </summary>
        public string Header
        {
            get
            {
                var text = Text.Value;
                if (Trigger != null) { text = "[!] " + text; }
                return text;
            }
        }

        /// <summary>
        /// Text starts non-null, so Header can read Text.Value on a new option.
        /// </summary>
        public Option()
        {
            Text = "";
        }

    }
}
