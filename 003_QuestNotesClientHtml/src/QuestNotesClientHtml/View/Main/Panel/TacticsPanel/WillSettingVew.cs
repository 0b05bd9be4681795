/*
 * Lets the player build a list of will types for an effectable item. The will button opens a menu
 * for EffectableData at the cursor, and each menu choice edits the list held in
 * WillSettingViewModel, which is bound as the DataContext. GetWills returns that list to callers.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Manager;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Model.Entity;
using System;
using System.Collections.Generic;

using System.Linq;


namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class WillSettingVew : HtmlControlBase
    {
        WillSettingViewModel _viewModel;

        HtmlElement container;
        HtmlElement divAddWill;
        private Button buttonWill;
        public IEffectableData EffectableData { get; set; }

        public bool IsEnable
        {
            get { return this.buttonWill.IsEnabled; }
            set { this.buttonWill.IsEnabled = value; }
        }

        public WillSettingVew()
        {
            this.InitializeComponent();

            this._viewModel = new WillSettingViewModel();
            this.DataContext = this._viewModel;
            this.buttonWill.Clicked += buttonWill_Clicked;
        }

        void buttonWill_Clicked(object sender, HtmlElementEventArgs e)
        {
            // A new menu is built on each click, so it uses whatever EffectableData is set at that
            // moment.
            var menu = new WillSettingViewMenu(EffectableData);
            
            menu.Selected += menu_Selected;
            menu.ShowAtCursorLocation();
        }

        void menu_Selected(object sender, QuestNotesCommon.Extend.EventArgs<QuestNotesCommon.Model.Action.WillType> e)
        {
            // ReJudge is not stored. Instead it removes the last chosen will, so [A, B] becomes
            // [A], and it does nothing when the list is empty.
            if(e.Value == WillType.ReJudge)
            {
                if (this._viewModel.Wills.Any())
                {
                    int index = this._viewModel.Wills.Count - 1;
                    this._viewModel.Wills.RemoveAt(index);
                }
                return;
            }
            this._viewModel.Wills.Add(e.Value);
        }

        public IEnumerable<WillType> GetWills()
        {
            // The live collection is returned, not a copy, so later menu choices appear in what
            // callers hold.
            return _viewModel.Wills;
        }

        #region IHtmlControl members

        void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.divAddWill = this.FindElement("divAddWill");
            this.buttonWill = this.FindElement<PhoneGapSharpCore.Document.Elements.Button>("buttonWill");
        }
        #endregion
    }
}
