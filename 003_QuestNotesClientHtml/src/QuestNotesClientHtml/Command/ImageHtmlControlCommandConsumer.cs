/*
 * Builds image controls: it creates an ImageControlView and, after the shared control properties
 * are set, assigns the command's image URL to it.
 */
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.View.Main.Control;
using QuestNotesCommon.Command;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Utility;

namespace QuestNotesClientHtml.Command
{
    [ConsumerType(typeof(ImageControlCommand))]
    public class ImageHtmlControlCommandConsumer : HtmlControlCommandConsumerBase<ImageControlCommand>
    {
        public override ControlViewBase CreateControl()
        {
            return new ImageControlView();
        }

        protected override void SetControlProperties(ControlViewBase control, EventInvoker invoker)
        {
            base.SetControlProperties(control, invoker);

            var view = control as ImageControlView;
            if (view != null)
            {
                // The URL is resolved against the invoker on each call and converted by
                // UriUtility.CreateOrDefault. A control that isn't an ImageControlView keeps only
                // the base properties.
                var url = this.Command.ImageUrl.GetActualValue(invoker);
                view.ImageUrl = UriUtility.CreateOrDefault(url);
            }
        }
    }
}
