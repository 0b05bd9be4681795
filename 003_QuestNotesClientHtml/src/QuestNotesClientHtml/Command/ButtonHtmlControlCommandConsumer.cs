/*
 * Turns a button control command into a button view. It creates the view, then fills the text and
 * image URL from the command's values resolved against the event invoker.
 */
using QuestNotesClientHtml.View.Main.Control;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(ButtonControlCommand))]
    public class ButtonHtmlControlCommandConsumer : HtmlControlCommandConsumerBase<ButtonControlCommand>
    {
        public override ControlViewBase CreateControl()
        {
            return new ButtonControlView();
        }

        protected override void SetControlProperties(ControlViewBase control, EventInvoker invoker)
        {
            // Base properties are applied first, and the cast then lets a control of another type
            // keep only those.
            base.SetControlProperties(control, invoker);

            var view = control as ButtonControlView;
            if (view != null)
            {
                view.Text = this.Command.Text.GetActualValue(invoker);
                view.ImageUrl = UriUtility.CreateOrDefault(this.Command.ImageUrl.GetActualValue(invoker));
            }
        }
    }
}
