/*
 * Keeps track of which characters currently have a target line drawn and passes show, hide and
 * hideAll calls on to the control's script side through Invoke. The id set stops duplicate draws
 * and hides, and each method runs under a lock on the view, so the set and the script calls stay
 * in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Model.Board;
using QuestNotesCommon.Model.View;
using QuestNotesCommon.Model.Scenario;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesClientHtml.Utility;

namespace QuestNotesClientHtml.View.Main.Board
{
    public class TargetLineView : HtmlControlBase
    {
        HtmlElement container;
        HtmlElement canvas;

        HashSet<string> _showingIds;

        public TargetLineView()
        {
            InitializeComponent();

            Loaded += TargetLineView_Loaded;

            _showingIds = new HashSet<string>();
        }

        void TargetLineView_Loaded(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// A character that already has a line is skipped, so drawing a line to a new target needs
        /// Hide first. A target farther than 8 from the current location is neither drawn nor
        /// recorded; at distance 9, nothing happens and a later Hide for that id does nothing.
        /// </summary>
        public void Show(string characterId, Location currentLocation, Location target, Color color)
        {
            lock (this)
            {
                if (_showingIds.Contains(characterId))
                {
                    return;
                }

                if (currentLocation.GetDistance(target) > 8)
                {
                    return;
                }

                _showingIds.Add(characterId);

                Invoke("show", characterId, currentLocation, target, color.ToCssRgba());
            }
        }

        public void Hide(string characterId)
        {
            lock (this)
            {
                if (!_showingIds.Contains(characterId))
                {
                    return;
                }

                _showingIds.Remove(characterId);

                Invoke("hide", characterId);
            }
        }

        public void HideAll()
        {
            lock (this)
            {
                // The set is cleared along with the script side, so later Show calls for any id
                // draw again.
                _showingIds.Clear();

                Invoke("hideAll");
            }
        }

        private void InitializeComponent()
        {
            this.container = base.FindElement("container");
            this.canvas = base.FindElement("canvas");
        }
    }
}
