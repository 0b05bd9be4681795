/*
 * Describes, as editable data, a command that changes one property of a control over a set time.
 * It holds the target control ID, which property to change, the duration in milliseconds, From, To
 * and By values, whether to wait, and the easing settings. The attributes supply the editor
 * header, category, description, required check and input kind for each member.
 * AnimationCommandConsumerBase reads these values when the command runs.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.View.Control;

namespace QuestNotesCommon.Command
{
    using Validation = QuestNotesCommon.Attribute.Validation;
    /// <summary>
    /// ゲームの要素をアニメーションさせるコマンドクラス。
    /// </summary>
    [Header("コントロールのアニメーション")]
    [Category("コントロール")]
    [Description("コントロールのプロパティを一定時間かけて変更します。")]
    public class AnimationCommand : CommandBase
    {
		/// <summary>
		/// Required, so a command with no target ID does not pass validation; the consumer resolves
		/// it against the running event before looking up the control.
		/// </summary>
		[CommandControlMember(CommandControlMemberType.Control)]
        [Description("アニメーションの対象コントロールのIDを設定します。")]
        [Header("対象ID")]
        [Validation.Required]
        public VariableProperty<string> TargetId { get; set; }

        [Description("変更させる要素の種類を設定します。")]
        [Header("要素")]
        public ControlPropertyType Property { get; set; }

        [Header("時間")]
		[CommandControlMember(CommandControlMemberType.Number)]
        [Description("アニメーションを完了させるまでの時間（ミリ秒）を設定します。")]
        public VariableProperty<int> Duration { get; set; }

        [Header("起点")]
        [Description("開始時の値を設定します。設定しないと、現在の値になります。")]
		[CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double> From { get; set; }

        [Description("終点時の値を設定します。")]
        [Header("終点")]
		[CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double> To { get; set; }

        [Header("変化量")]
        [Description("値を相対的に変化させる場合、増減させる値を設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<double> By { get; set; }

        [Header("待機")]
        [Description("アニメーションが完了するまで次のコマンドの実行を待機するか設定します。")]
        public bool Waits { get; set; }

        public EasingFunctionInfo EasingFunction { get; set; }

        /// <summary>
        /// The defaults are the Height property, an empty target, 1000 ms, and zero for From, To
        /// and By. These literals become VariableProperty values through implicit conversions.
        /// EasingFunction starts as a new EasingFunctionInfo, whose constructor selects no easing.
        /// </summary>
        public AnimationCommand()
        {
            Property = ControlPropertyType.Height;
            TargetId = "";
            Duration = 1000;
            From = 0d;
            To = 0d;
            By = 0d;
            EasingFunction = new EasingFunctionInfo();
        }

        /// <summary>
        /// 表記の文字列を返します。
        /// </summary>
        /// <returns>表記の文字列。</returns>
        public override string ToString()
        {
            // Uses Name from CommandBase and Property.GetText() for the property label, so the
            // listing shows the command name, target ID and property text.
            return string.Format("[{0}]　対象ID：{1}　プロパティ：{2}", Name, TargetId, Property.GetText());
        }
    }
}
