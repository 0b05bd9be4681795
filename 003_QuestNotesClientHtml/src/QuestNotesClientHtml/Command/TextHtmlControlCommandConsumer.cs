/*
 * Builds text controls: after the shared properties are set, it resolves the command's content and
 * size against the invoker, sets the colour from the command's colour code, and scales the font
 * size.
 */
using QuestNotesClientHtml.View.Main.Control;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(TextControlCommand))]
    public class TextHtmlControlCommandConsumer : HtmlControlCommandConsumerBase<TextControlCommand>
    {
        public override ControlViewBase CreateControl()
        {
            return new TextControlView();
        }

        protected override void SetControlProperties(ControlViewBase control, EventInvoker invoker)
        {
            base.SetControlProperties(control, invoker);

            var view = control as TextControlView;
            if (view != null)
            {
                var text = this.Command.Content.GetActualValue(invoker);
                view.Text = text;
                view.Foreground = Color.FromColorCode(this.Command.Color);

                var size = this.Command.Size.GetActualValue(invoker);
                // Example: a resolved size of 20 becomes 17 here, before ValueAdjuster.AtLeast is
                // applied with 1.
                size = size * 0.85d; //　テキストは通常のテキストの85％で表示する//
                size = ValueAdjuster.AtLeast(size, 1);
                view.FontSize = size;
            }
        }
    }
}
