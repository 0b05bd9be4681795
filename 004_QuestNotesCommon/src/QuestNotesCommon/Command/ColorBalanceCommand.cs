/*
 * Describes a command that changes the screen's colour tone, with red, blue, green, alpha and
 * duration held as variable properties. The consumer base resolves the four channels through the
 * event invoker and clamps each one before building a Color. Drawing is left to derived consumers,
 * and the duration is not read here.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Command
{
    [Description("画面の色調を変更します。")]
    [Header("色調変更")]
    [Category("ボード")]
    public class ColorBalanceCommand : CommandBase
    {
        /// <summary>
        /// 赤
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("赤色の強さを0~255までで指定します。")]
        [Header("赤")]
        public Model.Variable.VariableProperty<int> Red { get; set; }

        [CommandControlMember(CommandControlMemberType.Number)]
        [Header("青")]
        [Description("青色の強さを0~255までで指定します。")]
        public Model.Variable.VariableProperty<int> Blue { get; set; }

        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("緑色の強さを0~255までで指定します。")]
        [Header("緑")]
        public Model.Variable.VariableProperty<int> Green { get; set; }

        /// <summary>
        /// 透明
        /// </summary>
        [CommandControlMember(CommandControlMemberType.Number)]
        [Header("透明")]
        [Description("透明度を0~255までで指定します。")]
        public Model.Variable.VariableProperty<int> Alpha { get; set; }

        [Header("時間")]
        [CommandControlMember(CommandControlMemberType.Number)]
        [Description("変更にかける時間（ミリ秒）を指定します。")]
        public Model.Variable.VariableProperty<int> Duration { get; set; }

        public override string ToString()
        {
            // The values are listed in A, R, G, B order, which differs from the order in which the
            // properties are declared.
            return string.Format("[{0}]　ARGB({1},{2},{3},{4})", this.Name, this.Alpha, this.Red, this.Green, this.Blue);
        }

        public ColorBalanceCommand()
            : base()
        {
            // A new command defaults to full red, green and blue with alpha 0, over 1000
            // milliseconds.
            Red = 255;
            Blue = 255;
            Green = 255;
            Alpha = 0;
            Duration = 1000;
        }
    }

    public abstract class ColorBalanceCommandConsumerBase : CommandConsumerBase<ColorBalanceCommand>
    {
        public Color GetColor(Model.Event.EventInvoker eventInvoker)
        {
            var red = this.Command.Red.GetActualValue(eventInvoker);
            var blue = this.Command.Blue.GetActualValue(eventInvoker);
            var green = this.Command.Green.GetActualValue(eventInvoker);
            var alpha = this.Command.Alpha.GetActualValue(eventInvoker);

            // Clamping keeps the byte casts from wrapping. A resolved 300 becomes 255 and -5
            // becomes 0; without the clamp, an unchecked (byte)300 would give 44.
            red = ValueAdjuster.Within(red, 0, 255);
            blue = ValueAdjuster.Within(blue, 0, 255);
            green = ValueAdjuster.Within(green, 0, 255);
            alpha = ValueAdjuster.Within(alpha, 0, 255);

            return new Color { A = (byte)alpha, B = (byte)blue, G = (byte)green, R = (byte)red };
        }
    }
}
