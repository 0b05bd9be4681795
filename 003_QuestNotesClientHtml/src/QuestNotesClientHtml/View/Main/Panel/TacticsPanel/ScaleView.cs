/*
 * Tactics-panel control that finds its container element when it is built.
 */
using QuestNotesClientHtml.Extend;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action.Plot;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using System.Collections.Generic;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.Model.Action;
using PhoneGapSharpCore.Json;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class ScaleView : HtmlControlBase
    {
        private HtmlElement container;
        public ScaleView()
        {
            InitializeComponent();
        }

        public void SetDelayed(IEnumerable<DelayOrderedActionFactory.DelayWithActionData> delayed, int maxSpeedDistinct)
        {
        }

        private void InitializeComponent()
        {
            container = FindElement("container");
        }
    }
}
