/*
 * Base for control commands shown as HTML views. It maps coordinates through ResolutionResolver
 * and places controls in the layout root's ControlLayout. It also forwards the controls' click and
 * enter events to the inherited OnClick and OnEnter handling.
 */
using System;
using PhoneGapSharpCore.Document;
using QuestNotesClientHtml.Manager;
using QuestNotesClientHtml.View.Main.Control;
using QuestNotesCommon.Command;

namespace QuestNotesClientHtml.Command
{
    public abstract class HtmlControlCommandConsumerBase<T> : ControlCommandConsumerBase<T, ControlViewBase> where T : ControlCommandBase
    {
        protected override double GetAdjustedX(double value)
        {
            return ResolutionResolver.GetX(value);
        }

        protected override double GetAdjustedY(double value)
        {
            return ResolutionResolver.GetY(value);
        }

        protected override void AddControl(ControlViewBase control)
        {
            UserDataManager.GetLayoutRootView().ControlLayout.Add(control);
            // Handlers are attached each time a control is added, so adding the same control twice
            // subscribes it twice.
            control.Clicked += control_MouseLeftButtonUp;
            control.Enter += control_MouseEnter;
        }

        protected override void DeleteControl(ControlViewBase control)
        {
            UserDataManager.GetLayoutRootView().ControlLayout.Remove(control);
        }

        protected void control_MouseEnter(object sender, EventArgs e)
        {
            this.OnEnter(sender);
        }

        protected void control_MouseLeftButtonUp(object sender, EventArgs e)
        {
            // The control that raised the event is passed to OnClick as the sender, and the
            // EventArgs are dropped.
            this.OnClick(sender);
        }
    }
}
