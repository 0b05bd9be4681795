/*
 * Bundles the easing settings that an AnimationCommand carries. It records which easing curve to
 * use, an easing mode, and the tuning values Amplitude, Bounces, Bounciness and Power. The enum
 * members carry Label attributes that give each choice its display text. The constructor picks no
 * curve, the EaseIn mode, and zero for every tuning value.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// Easing関数の説明
    /// </summary>
    public class EasingFunctionInfo
    {
        /// <summary>
        /// None is the constructor's choice, and it is the first member and so the default value.
        /// PowerEase's label is a formula string rather than a word.
        /// </summary>
        public enum EasingFunctionTypes
        {
			[Label("なし")]
			None,
			[Label("振幅")]
			BackEase,
			[Label("弾み")]
			BounceEase,
			[Label("円関数")]
			CircleEase,
			[Label("f(t) = tp")]
			PowerEase,
			[Label("正弦")]
			SineEase,
        }

        /// <summary>
        /// EaseOut is value 0, so default(EasingModeType) is EaseOut, but the constructor sets
        /// EaseIn explicitly.
        /// </summary>
        public enum EasingModeType
        {
            EaseOut,
            EaseIn,
            EaseInOut,
        }

        /// <summary>
        /// Easingの種類
        /// </summary>
        [Header("イージング関数")]
        [Description("アニメーションの速度変化の種類を選択します。")]
        public EasingFunctionTypes EasingFunctionType { get; set; }

        /// <summary>
        /// Easingのモード
        /// </summary>
        [Header("イージングの種類")]
        [Description("アニメーションの速度変化の種類を選択できます。")]
        public EasingModeType EasingMode { get; set; }

        /// <summary>
        /// Easingに補助的に入力するAmplitude
        /// </summary>
        [Description("揺れ幅のを大きさを設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
        [Header("振幅")]
        public VariableProperty<double> Amplitude { get; set; }

        /// <summary>
        /// Easingに補助的に入力するBounces
        /// </summary>
        [Header("バウンス")]
        [Description("跳ねる数を設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Bounces { get; set; }

        /// <summary>
        /// Easingに補助的に入力するBounciness
        /// </summary>
        [Header("弾力")]
        [Description("跳ねる際の弾力を設定します。")]
		[CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Bounciness { get; set; }

        /// <summary>
        /// Easingに補助的に入力するPower
        /// </summary>
        [Header("パワー")]
		[CommandControlMember(CommandControlMemberType.Number)]
        [Description("速度変化の強さを設定します。")]
        public VariableProperty<double> Power { get; set; }

        /// <summary>
        /// Every tuning value starts at zero. Amplitude and Power take doubles, while Bounces and
        /// Bounciness take ints.
        /// </summary>
        public EasingFunctionInfo()
        {
            EasingFunctionType = EasingFunctionTypes.None;
            EasingMode = EasingModeType.EaseIn;
            Amplitude = 0d;
            Bounces = 0;
            Bounciness = 0;
            Power = 0d;
        }
    }
}
