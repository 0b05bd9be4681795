/*
 * Defines the editable settings shared by every command that shows, hides or removes an on-screen
 * control by ID: an action type, position, size, opacity, depth, help text, click and enter event
 * IDs, and an optional visibility trigger. Most values are VariableProperty wrappers, so a
 * consumer resolves them against an event invoker when the command runs. The constructor sets
 * defaults, so a freshly created command means "show, fully opaque, depth 1, at 0,0".
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Attribute.Validation;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Trigger;
using QuestNotesCommon.View.Control;
using System;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コントロールコマンド。
    /// </summary>
    public abstract class ControlCommandBase : CommandBase
    {
        /// <summary>
        /// コントロールの種別を表す列挙型。
        /// </summary>
        public enum ControlCommandType
        {
            /// <summary>
            /// Show is also the value behind the hidden aliases Create and Change, so any of these
            /// three takes the same show branch in a consumer.
            /// </summary>
            [Label("表示")]
            [Description("コントロールを表示します。")]
            Show,

            /// <summary>
            /// Hide only changes visibility, and the control stays registered under its ID.
            /// </summary>
            [Label("非表示")]
            [Description("コントロールを非表示にします。")]
            Hide,

            /// <summary>
            /// Remove unregisters the control and deletes it from the view.
            /// </summary>
            [Label("削除")]
            [Description("コントロールを削除します。")]
            Remove,

            /// <summary>
            /// 作成（<see cref="Show"/>の別名）
            /// </summary>
            [Browsable(false)]
            Create = Show,

            /// <summary>
            /// 変更（<see cref="Show"/>の別名）
            /// </summary>
            [Browsable(false)]
            Change = Show,
        }

        /// <summary>
        /// ヘルプテキストを取得または設定します。
        /// </summary>
        [Header("ヘルプ")]
        [Description("マウスがコントロール内に入ったときに表示するヘルプテキストを設定します。")]
        [CommandControlMember(CommandControlMemberType.None)]
        public VariableProperty<string> HelpText { get; set; }

        /// <summary>
        /// 対象のコントロールのIDを取得または設定します。
        /// </summary>
        [Header("コントロールID")]
        [Description("対象となるコントロールのIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Control)]
        [Required]
        public VariableProperty<string> TargetId { get; set; }

        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        [Header("X")]
        [Description("[コントロールのX座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double?> LocationX { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        [Header("Y")]
        [Description("コントロールのY座標を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double?> LocationY { get; set; }

        /// <summary>
        /// クリック時イベントのIDを取得または設定します。
        /// </summary>
        [Header("クリックイベント")]
        [Description("クリックしたときに呼び出したいイベントのIDを指定します。")]
        public string ClickEventId { get; set; }

        /// <summary>
        /// エンター時イベントのIDを取得または設定します。
        /// </summary>
        [Header("エンターイベント")]
        [Description("マウスがコントロール内に入ったときに呼び出したいイベントのIDを指定します。")]
        public string EnterEventId { get; set; }

        /// <summary>
        /// 高さを取得または設定します。
        /// </summary>
        [Header("高さ")]
        [Description("高さを設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double?> Height { get; set; }

        /// <summary>
        /// 幅を取得または設定します。
        /// </summary>
        [Header("横幅")]
        [Description("横幅を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double?> Width { get; set; }

        /// <summary>
        /// 不透明度を取得または設定します。
        /// </summary>
        [Header("透明度")]
        [Description("透明度を設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double> Opacity { get; set; }

        /// <summary>
        /// 種別を取得または設定します。
        /// </summary>
        [Header("タイプ")]
        [Description("コントロールのタイプを選択します。")]
        public ControlCommandType Type { get; set; }

        /// <summary>
        /// トリガーを取得または設定します。
        /// </summary>
        [Header("トリガー")]
        [Description("表示の切り替えの条件を指定します。")]
        [Optional]
        public TriggerBase Trigger { get; set; }

        /// <summary>
        /// 深さを取得または設定します。
        /// </summary>
        [Header("深度")]
        [Description("画像のを設定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Optional]
        public VariableProperty<int> Depth { get; set; }
        

        /// <summary>
        /// Sets defaults so every VariableProperty is non-null before editing or deserialization,
        /// and a consumer's null checks only skip values that resolve to null.
        /// </summary>
        public ControlCommandBase()
        {
            // Defaults to Show, the same value as Create and Change.
            Type = ControlCommandType.Show;
            // 1.0 is fully opaque; the consumer copies this value to the control with no clamping.
            Opacity = 1.0;
            // Depth 1 falls inside the 0 to 300 range the consumer allows, so the default passes
            // through unchanged.
            Depth = 1;

            // Empty event IDs make the consumer's click and enter handlers return without raising
            // an event.
            ClickEventId = "";
            EnterEventId = "";
            // The cast to double? lets the literal convert to VariableProperty<double?> rather
            // than to a non-nullable property.
            LocationX = (double?)0;
            LocationY = (double?)0;
            TargetId = "";
            HelpText = "";

            // Width and Height are built through the string constructor rather than a numeric
            // value; the resulting value resolves through VariableProperty at run time.
            Width = new VariableProperty<double?>("");
            Height = new VariableProperty<double?>("");
        }
    }
}
